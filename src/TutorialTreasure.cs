/// <summary>
/// When time is running, the first Trigger call hides one token next to the player, but only if the
/// player holds no tokens. It tries the tiles to the right, left, below and above, in that order.
/// TryHideTokenAtPosition accepts a tile only if its static tile is dirt. It hides a token there
/// only if no TileToken is already present.
/// </summary>
public sealed class TutorialTreasure : TutorialOverlay
{
	public override void Trigger()
	{
		if(GameController.GetInstance().StopTime == false)
		{
			if( step == 0 && GameController.GetInstance().GetTokens() == 0 )
			{
				TilePlayer player = GameController.GetInstance().GetPlayer();
				bool result = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.right);
				if( !result )
				{
					result = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.left);
				}
				if( !result )
				{
					result = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.down);
				}
				if( !result )
				{
					result = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.up);
				}
			}
		}
		
		step++;
	}
	
	private bool TryHideTokenAtPosition(IntVector2 position)
	{
		TileSet tileSet = GameController.GetInstance().GetTile(position);
		if(tileSet.staticTile is TileDirt)
		{
			bool hasToken = false;
            for(int i = 0; i < tileSet.dynamicTiles.Count; i++)
            {
                TileDynamic dt = tileSet.dynamicTiles[i];
                if( dt is TileToken ) {
					hasToken = true;
					break;
				}
            }
            if( !hasToken )
            {
				GameController.GetInstance().HideToken(position, true);
			}
			// Any dirt tile returns true, even one that already has a token, so the search stops
			// at the first dirt tile.
			return true;
		}
		return false;
	}
}
