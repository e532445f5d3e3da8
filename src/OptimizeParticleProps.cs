using UnityEngine;

/// <summary>
/// Hides every child particle system on start; something else must reactivate them.
/// </summary>
public class OptimizeParticleProps : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{
		// unity always show particle system at the first frame
		// so we disable them
		var particleSystems = GetComponentsInChildren<ParticleSystem>();
		foreach( var particleSystem in particleSystems)
		{
			// Deactivates the particle system's whole GameObject, so any other components on it
			// are hidden too.
			particleSystem.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
