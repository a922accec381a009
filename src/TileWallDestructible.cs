/*
 * When killed, spawns the DirtBurst prefab at a fixed rotation, then has the controller refine
 * neighbouring tiles.
 */
using UnityEngine;

public sealed class TileWallDestructible : TileWall
{
	public GameObject	DirtBurst;


	protected override float OnKilled ()
	{
		Instantiate(DirtBurst, transform.position, Quaternion.Euler (0, 180, -20));
		controller.RefineSurroundingTiles (tileGridPosition);
		return 0.0f;
	}

}
