using UnityEngine;

/// <summary>
/// One leaderboard entry. This is a value type, so Clear resets only the copy it is called on.
/// </summary>
public struct stGameCenterPlayer
{
	public int iScore;
	public string sScore;
	public int iRank;
	public string sName;
	public string sID;
	public bool bHasMugshot;
	public Texture2D tMugshot;
	public string sMugURL;
	public bool bIsMe;

	//**************************
	public void Clear()
	{
		iScore = 0;
		sScore = string.Empty;
		iRank = 0;
		sName = string.Empty;
		sID = string.Empty;
		bHasMugshot = false;
		tMugshot = null;
		sMugURL = string.Empty;
		bIsMe = false;
	}

}

/// <summary>
/// Empty types that only give these names a definition.
/// </summary>
public class GameCenterPlayer {}
public class GameCenterScore {}
public class GameCenterLeaderboard {}
public class GameCenterAchievement {}
public class GameCenterAchievementMetadata {}
public class GameCenterChallenge {}
