/*
 * Each time it is enabled, it picks one add-on amount at random, doubles it if doubleBonusTime is
 * set and shows it as "+N". After 1.8 seconds it spawns the effect from the pool at the followed
 * target and hands the amount to it.
 */
using UnityEngine;

public class UITimeAddOn : MonoBehaviour {

	public UILabel labelTimeAddOn;
	public Transform timeAddOnEffect;
	public string spawnPoolName = "SpawnedEnemy";

	public float[] addOns = {1.0f, 2.0f, 3.0f};
	float probability = 0.333f;
	float timeToBeAdded;
	
	void OnEnable () {
		Debug.Log("UITimeAddOn");
		probability = ( 1.0f / addOns.Length);

		float random = Random.value;
		for(int i = 0; i < addOns.Length; i++) {
			// The range [0,1] is split into equal slices: with three entries, 0.5 falls in the
			// second slice and gives 2.0.
			if(random <= probability * (i+1)) {
				Debug.Log("Time addon double bonus time?"+ SavedData.Instance.doubleBonusTime);

				timeToBeAdded = addOns[i] * ( SavedData.Instance.doubleBonusTime ? 2 : 1);

				labelTimeAddOn.text = string.Format("+{0}", timeToBeAdded);
				break;
			}
		}

		Invoke("CreateEffect", 1.8f);
	}

	void CreateEffect() {
		UIFollowObject followObject = GetComponent<UIFollowObject>();

		Transform effect = CorruptedSmileStudio.Spawner.InstanceManager.Spawn(timeAddOnEffect, followObject.target.position, Quaternion.identity, spawnPoolName);
		TimeAddOn timeAddOn = effect.GetComponent<TimeAddOn>();
		timeAddOn.timeToBeAdded = timeToBeAdded;

		
	}

	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
