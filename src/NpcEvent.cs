/*
 * Keeps the npc reference glued to this object's position every frame and relays run, color and
 * stop messages to it, ignoring missing receivers. Both stop calls first move the npc to the last
 * point of a Curve under this object's parent, then drop the reference.
 */
using UnityEngine;

public class NpcEvent : MonoBehaviour
{
	public Transform npc;
	
	void Start ()
	{				

	}
	void LateUpdate ()
	{
		if(npc==null){return;}

		npc.position = transform.position;
	}

	public void StartRun ()
	{
		if(npc==null){return;}

		npc.SendMessage("StartRun", SendMessageOptions.DontRequireReceiver);
	}
	public void StopRunNAttack ()
	{
		if(npc==null){return;}
		
		if(transform.parent!=null){
			Curve curve = transform.parent.GetComponentInChildren<Curve>();
			if(curve!=null){
				npc.transform.position = curve.points[curve.points.Length-1].position;
			}
		}
		
		npc.SendMessage("StopRun", SendMessageOptions.DontRequireReceiver);
		// After this, LateUpdate and every relay call return early.
		npc=null;
	}
	public void ChangeColor ()
	{
		if(npc==null){return;}
		
		npc.SendMessage("ChangeColor", SendMessageOptions.DontRequireReceiver);
	}
	public void StopRunNDespawn ()
	{
		if(npc==null){return;}
		
		if(transform.parent!=null){
			Curve curve = transform.parent.GetComponentInChildren<Curve>();
			if(curve!=null){
				npc.transform.position = curve.points[curve.points.Length-1].position;
			}
		}
		
		npc.SendMessage("StopRunAndDespawn", SendMessageOptions.DontRequireReceiver);
		npc=null;
	}
}
