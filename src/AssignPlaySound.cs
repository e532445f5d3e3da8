/*
 * Edit-mode component holding an assignNow flag; its Start does nothing.
 */
using UnityEngine;

//  Update Level data
[UnityEngine.ExecuteInEditMode]
public class AssignPlaySound : GameObjectPro
{
    public bool assignNow = false;
	
	void Start ()
    {
	
	}
}
