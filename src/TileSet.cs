/*
 * Holds one static tile plus a list of dynamic tiles, which the constructor starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileSet
{
   public TileBasic staticTile;
   public List<TileDynamic> dynamicTiles;

   public TileSet()
   {
      this.dynamicTiles = new List<TileDynamic>();
   }

   public bool HasDynamic<T>() where T : TileDynamic
   {
      bool found = false;
      if (this.dynamicTiles != null)
      {
         for (int i = 0; i < this.dynamicTiles.Count; ++i)
         {
            TileDynamic tile = this.dynamicTiles[i];
            // Matches T or any subclass; a null or empty list yields false.
            if (tile is T)
            {
               found = true;
               break;
            }
         }
      }
      return found;
   }
}
