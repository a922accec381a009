/*
 * Power-up tile that dynamic collectors may enter only while it is still; touching a dynamic tile
 * passes it to the power-up manager, then calls Suicide.
 */
using UnityEngine;

public class TilePowerup : TileDynamic
{
    public PowerupDef def;
    public AudioClip pickupSound;
    public float duration = 5.0f;
    
    override public bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        //can only be picked up when standing still
        return isMoving == false && mover.isPowerUpCollector;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        // A missing TileBasic gives null, which fails the type test, so only dynamic tiles trigger
        // collection.
        if (other.gameObject.GetComponent<TileBasic>() is TileDynamic)
        {
            controller.GetPowerUpManager().Collect(other.gameObject, this);
            Suicide();
        }
    }
}
