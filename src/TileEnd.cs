/*
 * The level exit admits only a player, and only when the controller allows the level to end; a
 * player entering starts end music, ends the level and stops the door sparks.
 */
using UnityEngine;

public sealed class TileEnd : TileBasic 
{
	public int DiamondsToComplete = 0;
	public GameObject DoorSparks;

	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		// Only player can enter.
		if (mover != null)
		{
			if (mover as TilePlayer != null)
			{
				// And only if they have all the diamonds.
				return controller.CanEndLevel();
			}
		}
		return false;
	}
	
	public override void OnDynamicTileEnter(TileDynamic objectEntering) 
	{
		if (null != objectEntering && objectEntering.tileType == TileType.Player)
		{
			SoundManager.PlayMusic(SoundManager.Music.END_GAME);
			controller.EndLevel();
			if(DoorSparks != null){
				DoorSparks.GetComponent<ParticleSystem>().Stop();
			}
		}
	}
}
