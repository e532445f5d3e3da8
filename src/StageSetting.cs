/*
 * Holds a stage's star score thresholds and its NPC hp and attack multipliers, and can load them
 * from Constant by stage number. It publishes the scores through the static currentStarScores and
 * pushes the multipliers to every child MultiSpawner. In the editor, ticking assignNow applies
 * them once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StageSetting : MonoBehaviour {

	public static int[] currentStarScores;
	
	public int stageNo;		//  just a note, but also used to auto assign
	public bool assignNow;
	public bool usePredefinedValuesInConstant = true;
	public int[] starScores = { 1000, 2000, 3000 };
	public float hpFactorForNpc = 1;
	public float attackFactorForNpc = 1;

	void Start () {
		currentStarScores = starScores;
		
		// stageNo is overwritten from saved data before UpdateHelper runs, so the lookup uses the
		// saved stage, not the inspector value.
		stageNo = SavedData.Instance.currentStage;
		UpdateHelper();
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.isPlaying) {
			return;
		}
		
		if (!assignNow) {
			return;
		}
		
		UpdateHelper();
	}
	
	public void UpdateHelper() {
		// setup from predefined values
		if (usePredefinedValuesInConstant) {
			starScores = new int[Constant.stageStarScores[stageNo].Length];
			for (int i=0; i<starScores.Length; i++) {
				starScores[i] = Constant.stageStarScores[stageNo][i];
			}
			
			hpFactorForNpc = Constant.stageHpFactor[stageNo];
			attackFactorForNpc = Constant.stageAttackFactor[stageNo];
		}
		currentStarScores = starScores;
		assignNow = false;
		
		MultiSpawner[] spawners = GetComponentsInChildren<MultiSpawner>();
		for (int i=0; i<spawners.Length; i++) {
			spawners[i].hpFactorForNpc = hpFactorForNpc;
			spawners[i].attackFactorForNpc = attackFactorForNpc;
		}
	}
}
