// Stand-in for the Prime31 IAP combo plug-in (Android side): no store here. Billing answers as
// supported, a purchase answers unpaid (failed) unless a test's own call made it succeed
// (TestSetNextPurchaseSucceeds); prices are answered for the SKUs asked from the file the setting
// GAME_PRICES names, and no prices at all (null) when it is unset. Answers come on the next frame.
using System;
using System.Collections.Generic;
using StandIn;

public sealed class IAPProduct
{
	public string productId;
	public string price;
}

public static class IAP
{
	// products whose next purchase succeeds (set by a test, used once)
	static readonly List<string> _liNextSucceeds = new List<string>();

	// tests only: the next purchase of this product is paid
	public static void TestSetNextPurchaseSucceeds( string productId )
	{
		_liNextSucceeds.Add( productId );
	}

	public static void init( string androidPublicKey )
	{
		PluginCallbacks.Later( GoogleIABManager.BillingSupported );
	}

	public static void requestProductData( string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			Dictionary<string, string> dPrices = StorePrices.Load();
			if( null == dPrices )
			{
				completionHandler( null );
				return;
			}

			List<IAPProduct> liProducts = new List<IAPProduct>();
			foreach( string sSku in androidSkus )
			{
				if( dPrices.ContainsKey( sSku ) )
				{
					IAPProduct oProduct = new IAPProduct();
					oProduct.productId = sSku;
					oProduct.price = dPrices[sSku];
					liProducts.Add( oProduct );
				}
			}
			completionHandler( liProducts );
		} );
	}

	// the handler gets (paid, error, product)
	public static void purchaseNonconsumableProduct( string productId, Action<bool, string, string> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			if( _liNextSucceeds.Remove( productId ) )
			{
				GoogleIAB.liOwned.Add( productId );
				completionHandler( true, string.Empty, string.Empty );
			}
			else
			{
				completionHandler( false, "purchase not paid (no store here)", string.Empty );
			}
		} );
	}
}
