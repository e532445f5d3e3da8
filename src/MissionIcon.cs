/*
 * Picks the particle icon's material from the type of the PlayerUpdate on the same object, and
 * does nothing when that component is missing.
 */
using UnityEngine;



public class MissionIcon : MonoBehaviour {

	public Material[] iconMaterials;
	public ParticleSystem icon;
		
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void AssignIcon () {

		PlayerUpdate playerUpdate = GetComponent<PlayerUpdate>();
		if (playerUpdate != null)
		{
			if ((int)playerUpdate.type == 0)
			{		
				icon.renderer.material = iconMaterials[0];
			}
			else if (playerUpdate.type == PlayerData.Coin)
			{		
				icon.renderer.material = iconMaterials[9];
			}
			else if ((int)playerUpdate.type >= 1 && (int)playerUpdate.type <= 53)
			{
				int index = Constant.npcIdToGroup[(int)playerUpdate.type];
				icon.renderer.material = iconMaterials[index+1];
			}
			else
			{
				icon.renderer.material = iconMaterials[0];
			}
		}
	}
}
