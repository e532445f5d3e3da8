using UnityEngine;

// assign tag to all child objects in hierachy.
public class AssignTag : MonoBehaviour {

	/// <summary>
	/// Points every child PassMessage at this object and gives it the same tag.
	/// </summary>
	void  Start (){
		PassMessage[] passMessage = GetComponentsInChildren<PassMessage>();
		for (int i = 0; i < passMessage.Length; i ++) {
			passMessage[i].gameObject.tag = gameObject.tag;
			passMessage[i].messageReceiver = gameObject;
		}
	}

	/// <summary>
	/// Removes itself after the first frame; the work in Start is done once.
	/// </summary>
	void  Update (){
		Destroy (this);
	}
}
