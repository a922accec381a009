/*
 * Shows a signed energy change at a world position, for example 3 as "+3" and -2 as "-2"; a change
 * of zero destroys the bubble at once.
 */
using UnityEngine;

public sealed class EventEnergyBubble : MonoBehaviour
{
    public UILabel Energy;

    public void StartAnim( int energy, Vector3 pos )
    {
        if ( energy == 0 )
        {
            FinishAnimation();
            return;
        }

        Energy.text = string.Format("{0}{1}", energy < 0 ? string.Empty : "+", energy );
        transform.position = pos;
    }

    public void FinishAnimation()
    {
        Destroy(gameObject);
    }
}
