/*
 * UpdateTime raises the static onTimeAddOn event with timeToBeAdded; the Unity callbacks are
 * empty.
 */
using UnityEngine;

public class TimeAddOn : MonoBehaviour
{
	public static event System.Action<float> onTimeAddOn;
	public float timeToBeAdded = 0;

	void OnEnable ()
	{
	}

	void Start()
	{	
	}

	void Update()
	{

	}

	public void UpdateTime()
	{
		Debug.Log("UpdateTime");
		if (onTimeAddOn != null) {
			onTimeAddOn(timeToBeAdded);	
		}
	}
}
