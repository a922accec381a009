/*
 * Plain data holder for one tile's id, symbol, prefab path and flag.
 */
using UnityEngine;

public class TileDefinition
{
   public TileId Id;
   public string Symbol;
   public string PrefabPath;
   public bool IsLibrary;	
}
