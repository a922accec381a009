/*
 * Passable dynamic tile that fires the UI tutorial and then calls Suicide when a player's collider
 * enters it; its debug visual is hidden outside the editor.
 */
using UnityEngine;

public sealed class TileTutorialTrigger : TileDynamic
{
   public GameObject DebugVisual;

   protected override void Start()
   {
      base.Start();
      
      if (DebugVisual != null && !Controller.GetInstance().InEditor())
         DebugVisual.SetActive(false);
   }

   public override bool CanOtherMoveIntoSelf(TileDynamic mover)
   {
      return true;
   }

   /// <summary>
   /// Lets other code route a collider through the same player check.
   /// </summary>
   public void TriggerEnter(Collider other)
   {
      OnTriggerEnter(other);
   }

   void OnTriggerEnter(Collider other)
   {
      TilePlayer player = other.gameObject.GetComponent<TilePlayer>();
      if (player != null)
      {
         UIController.GetInstance().TriggerTutorial();
         Suicide();
      }
     
   }
}
