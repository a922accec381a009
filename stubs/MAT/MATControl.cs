// Stand-in for the MobileAppTracking (MAT) plug-in's scene component: nothing is sent; a purchase event
// is printed.
using UnityEngine;

public sealed class MATControl : MonoBehaviour
{
	public void TrackPurchaseEvent( string sItem, string sPrice )
	{
		Debug.Log( "MAT: purchase " + sItem + " at " + sPrice );
	}
}
