/*
 * Holds a kill-effect transform reference; Start and Update are empty.
 */
using UnityEngine;

public class TankAvatar : MonoBehaviour
{
	public Transform effectOnKill;

	void Start()
	{

	}

	void Update()
	{

	}
}
