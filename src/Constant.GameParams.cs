public partial class Constant {
#region Game params	
	/// <summary>
	/// Only the three OnFever lookups compare column 0 against this value; the other group lookups
	/// match one group id only.
	/// </summary>
	public const int allNpcGroups = 100;
	/// <summary>
	/// RandomStageReward returns values cast from this enum, so column i of a stageRewardChances
	/// row stands for the member at position i.
	/// </summary>
	public enum QuestReward {
		Coin,
		Diamond,
		Gear,
		DoubleBonusTime,
		DoubleScoreFever,
		DoubleCoinDrop,
		DoubleDamage,
		ExtraTime,
		Shield,
		FriendCall,
		Cheat1,
		Cheat2,
	}
	
	/// <summary>
	/// Filled by Recalculate: index is a suit, and the list holds every stage index whose
	/// stageSuits entry is that suit.
	/// </summary>
	public static System.Collections.ArrayList[] suitStages;
	/// <summary>
	/// Filled by Recalculate: keyed by element 0 of each spawnerPathChosen row, with the whole row
	/// as value. A later row with the same key replaces an earlier one.
	/// </summary>
	public static System.Collections.Hashtable pathChosen;
	
	public static int[] npcIdToGroup;
	/// <summary>
	/// Each per-suit row of the group tables down to suitNpcGroupCoinDropRatesOnFever keeps an npc
	/// group id as a float in element 0. Per-level values follow, so level L is read at index L+1.
	/// </summary>
	public static float[][] suitNpcGroupKillDoubleChance;
	public static float[][] suitNpcGroupKillDoubleChance2;
	public static float[][] suitNpcGroupCoinDropRates;
	public static float[][] suitNpcGroupDamageRates;
	public static float[][] suitNpcGroupDamageRates2;
	public static float[][] suitNpcGroupKillScoreMultipliesOnFever;
	public static float[][] suitNpcGroupDamageRatesOnFever;
	public static float[][] suitNpcGroupCoinDropRatesOnFever;
	/// <summary>
	/// These three running tables have no group column and are indexed by level directly.
	/// </summary>
	public static float[][] suitCoinDropRatesOnRunning;
	public static float[][] suitScoreMultipliesOnRunning;
	public static float[][] suitIgnoreComboBreakChance;
	/// <summary>
	/// Maps stage index to suit index. Every entry must be below costumeCount, or Recalculate
	/// throws on the suitStages lookup.
	/// </summary>
	public static int[] stageSuits;
	public static float[][] stageRewardChances;
	public static int[][] spawnerPathChosen;
	
	public static int costumeCount;
	
	public static bool calculated = false;	
	/// <summary>
	/// costumeCount, stageSuits and spawnerPathChosen must be set before the first call. The flag
	/// is set before the work, so a call that throws is not retried. Example: stageSuits {0,2,0}
	/// gives suitStages[0] = {0,2} and suitStages[2] = {1}.
	/// </summary>
	public static void Recalculate() {
		if (calculated) {
			return;
		}
		
		calculated = true;
		
		suitStages = new System.Collections.ArrayList[costumeCount];
		for (int i=0; i<suitStages.Length; ++i) {
			suitStages[i] = new System.Collections.ArrayList();
		}
		for (int i=0; i<stageSuits.Length; ++i) {
			suitStages[stageSuits[i]].Add(i);
		}
		pathChosen = new System.Collections.Hashtable();
		for (int i=0; i<spawnerPathChosen.Length; ++i) {
			pathChosen[spawnerPathChosen[i][0]] = spawnerPathChosen[i];
		}
	}
	
	/// <summary>
	/// The first table is tried before the second, each with its own roll. When both hold the same
	/// group and the first roll fails, the second table still gets a chance. Example: chances 0.3
	/// then 0.2 give 2 with probability 0.3 + 0.7×0.2 = 0.44.
	/// </summary>
	public static float ScoreMultiple(int _currentSuit, int _currentlevel, int _npcId) {
		int _doubleChanceNpcGroupId = (int)suitNpcGroupKillDoubleChance[_currentSuit][0];
		int _doubleChanceNpcGroupId2 = (int)suitNpcGroupKillDoubleChance2[_currentSuit][0];
		int _npcGroupId = npcIdToGroup[_npcId];
		if ( (_npcGroupId == _doubleChanceNpcGroupId) && 
			(UnityEngine.Random.value <= suitNpcGroupKillDoubleChance[_currentSuit][_currentlevel+1]) ) {
			return 2f;
		}
		else if ( (_npcGroupId == _doubleChanceNpcGroupId2) && 
			(UnityEngine.Random.value <= suitNpcGroupKillDoubleChance2[_currentSuit][_currentlevel+1]) ) {
			return 2f;
		}
		
		return 1f;
	}
	
	/// <summary>
	/// A non-matching npc gets 0. A match gets the level value plus 0.1, so 0.25 at level 0 becomes
	/// 0.35.
	/// </summary>
	public static float CoinDropRate(int _currentSuit, int _currentlevel, int _npcId) {
		int _specialNpcGroupId = (int)suitNpcGroupCoinDropRates[_currentSuit][0];
		int _npcGroupId = npcIdToGroup[_npcId];
		if (_npcGroupId == _specialNpcGroupId) {
			return suitNpcGroupCoinDropRates[_currentSuit][_currentlevel+1]+0.1f;
		}
		else {
			return 0;
		}
	}
	
	/// <summary>
	/// When both tables name the npc's group, the first table wins. Any other group gets the
	/// neutral 1.
	/// </summary>
	public static float DamageRate(int _currentSuit, int _currentlevel, int _npcId) {
		int _specialNpcGroupId = (int)suitNpcGroupDamageRates[_currentSuit][0];
		int _specialNpcGroupId2 = (int)suitNpcGroupDamageRates2[_currentSuit][0];
		int _npcGroupId = npcIdToGroup[_npcId];
		if (_npcGroupId == _specialNpcGroupId) {
			return suitNpcGroupDamageRates[_currentSuit][_currentlevel+1];
		}
		else if (_npcGroupId == _specialNpcGroupId2) {
			return suitNpcGroupDamageRates2[_currentSuit][_currentlevel+1];
		}
		else {
			return 1;
		}
	}
	
	public static float ScoreMultipleOnFever(int _currentSuit, int _currentlevel, int _npcId)
	{
		int _specialNpcGroupId = (int)suitNpcGroupKillScoreMultipliesOnFever[_currentSuit][0];
		int _npcGroupId = npcIdToGroup[_npcId];
		// A group id equal to allNpcGroups (100) applies the suit's value to every npc group.
		if ( (_npcGroupId == _specialNpcGroupId) || (_specialNpcGroupId == allNpcGroups) ) {
			return suitNpcGroupKillScoreMultipliesOnFever[_currentSuit][_currentlevel+1];
		}
		else {
			return 1;
		}
	}
	
	public static float DamageRateOnFever(int _currentSuit, int _currentlevel, int _npcId)
	{
		int _specialNpcGroupId = (int)suitNpcGroupDamageRatesOnFever[_currentSuit][0];
		int _npcGroupId = npcIdToGroup[_npcId];
		if ( (_npcGroupId == _specialNpcGroupId) || (_specialNpcGroupId == allNpcGroups) ) {
			return suitNpcGroupDamageRatesOnFever[_currentSuit][_currentlevel+1];
		}
		else {
			return 1;
		}
	}
	
	/// <summary>
	/// Same +0.1 bonus and 0 fallback as CoinDropRate, with the allNpcGroups wildcard added.
	/// </summary>
	public static float CoinDropRateOnFever(int _currentSuit, int _currentlevel, int _npcId)
	{
		int _specialNpcGroupId = (int)suitNpcGroupCoinDropRatesOnFever[_currentSuit][0];
		int _npcGroupId = npcIdToGroup[_npcId];
		if ( (_npcGroupId == _specialNpcGroupId) || (_specialNpcGroupId == allNpcGroups) ) {
			return suitNpcGroupCoinDropRatesOnFever[_currentSuit][_currentlevel+1]+0.1f;
		}
		else {
			return 0;
		}
	}
	
	/// <summary>
	/// Unlike the group tables, there is no +1 offset here.
	/// </summary>
	public static float ScoreMultipleOnRunning(int _currentSuit, int _currentlevel) {
		return suitScoreMultipliesOnRunning[_currentSuit][_currentlevel];
	}
	
	public static float SuitCoinDropRatesOnRunning(int _currentSuit, int _currentlevel) {
		return suitCoinDropRatesOnRunning[_currentSuit][_currentlevel];
	}
	
	public static int RandomStageReward(int _stageId) {
		// This early return ignores _stageId. While exactly stage 2 is unlocked and stageScores[2]
		// is not positive, every call yields DoubleCoinDrop.
		if ( SavedData.Instance.stageUnlocked == 2 && SavedData.Instance.stageScores[2] <= 0 ) {
			return (int)QuestReward.DoubleCoinDrop;
		}
		// Chances add up cumulatively: with {0.5, 0.3, 0.2}, a roll of 0.7 returns index 1. One
		// roll is drawn for the whole row, so each index comes with its listed chance.
		float _rewardRate = 0;
		float _roll = UnityEngine.Random.value;
		for (int i=0; i<stageRewardChances[_stageId].Length; ++i) {
			_rewardRate += stageRewardChances[_stageId][i];
			if (_roll <= _rewardRate) {
				return i;
			}
		}
		// Reached when the row sums below the roll, or when the row is empty. The result is 0,
		// which is QuestReward.Coin.
		return 0;
	}
	
	public static float SuitIgnoreComboBreakChance(int _currentSuit, int _currentlevel) {
		return suitIgnoreComboBreakChance[_currentSuit][_currentlevel];
	}
#endregion
}
