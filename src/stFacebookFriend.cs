/*
 * One ranked score entry: score, rank, name, ID, picture texture, and flags marking the player or
 * an AI.
 */
using UnityEngine;

public struct stFacebookFriend
{
	public int 	iScore;
	public int 	iRank;
	public string 	sName;
	public string 	sID;
	public Texture2D tMugshot;
	public bool bIsMe;
	public bool bIsAI;

	public void Clear()
	{
		iScore = 0;
		iRank = 0;
		sName = string.Empty;
		sID = string.Empty;
		tMugshot = null;
		bIsMe = false;
	}
}
