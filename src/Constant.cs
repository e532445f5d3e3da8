/*
 * Groups compile-time constants for shop limits, development switches, scoring, versioning, daily
 * rewards and unlock stages in one class.
 */
using System.Collections;

public partial class Constant
{
	#region shop constants
	public const int suitLevelMax = 5;
	#endregion
	
	#region get
	//inapp for dev
	public const bool superPlayer = false;
	/// <summary>
	/// Both switches are const false, so enabling them means editing these values and recompiling.
	/// </summary>
	public const bool superGun = false;

	public const int reviveSuperAdd = 5;
	#endregion
	
	public const int stagesPerTheme = 15;
	
	#region score constants
	public const int scoreHit = 5;
	public const int scoreBullet = 10;
	public const int scoreStyle = 10;
	#endregion
	
	public const int version = 2;
	
	public const int cheatTypes = 5;
	
	public const int dailyRewardBonusDiamond = 1;
	public const int stageToUnlockQuest = 0;
	public const int stageToUnlockCostume = 2;
	
}
