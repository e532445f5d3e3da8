using UnityEngine;

/// <summary>
/// Like UIButtonMessage, but a click sends functionName with commandParamString, or commandParam when that is empty.
/// The target defaults to the GameController object, since buttons in prefabs cannot point into the scene.
/// </summary>
public class UIButtonMessageProp : MonoBehaviour {

	public GameObject target;
	public string functionName;
	public int commandParam;
	public string commandParamString;

	void OnClick() {
		if (!enabled || string.IsNullOrEmpty(functionName))
			return;
		if (target == null)
			target = GameObject.FindWithTag("GameController");
		if (!string.IsNullOrEmpty(commandParamString))
			target.SendMessage(functionName, commandParamString, SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(functionName, commandParam, SendMessageOptions.DontRequireReceiver);
	}
}
