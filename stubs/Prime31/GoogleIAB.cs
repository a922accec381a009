// Stand-in for the Prime31 Google In-App Billing plug-in (Android): no store here. Nothing is paid, so
// the player owns only what a test made succeed (IAP.TestSetNextPurchaseSucceeds) in this run; prices
// come from the file the setting GAME_PRICES names (StorePrices). Answers come on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using StandIn;

public sealed class GooglePurchase
{
	public string productId;
}

public sealed class GoogleSkuInfo
{
	public string productId;
	public string price;
}

public static class GoogleIABManager
{
	public static event Action<string> billingNotSupportedEvent;
	public static event Action billingSupportedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;

	internal static void BillingSupported()
	{
		billingSupportedEvent?.Invoke();
	}

	internal static void ConsumeSucceeded( GooglePurchase oPurchase )
	{
		consumePurchaseSucceededEvent?.Invoke( oPurchase );
	}

	internal static void ConsumeFailed( string sError )
	{
		consumePurchaseFailedEvent?.Invoke( sError );
	}

	internal static void QueryInventorySucceeded( List<GooglePurchase> liPurchases, List<GoogleSkuInfo> liSkus )
	{
		queryInventorySucceededEvent?.Invoke( liPurchases, liSkus );
	}
}

public static class GoogleIAB
{
	// products bought (by a test's own call) and not consumed, in this run
	internal static readonly List<string> liOwned = new List<string>();

	public static void consumeProduct( string sku )
	{
		PluginCallbacks.Later( () =>
		{
			if( liOwned.Remove( sku ) )
			{
				GooglePurchase oPurchase = new GooglePurchase();
				oPurchase.productId = sku;
				GoogleIABManager.ConsumeSucceeded( oPurchase );
			}
			else
			{
				GoogleIABManager.ConsumeFailed( "not owned: " + sku );
			}
		} );
	}

	// answers the owned products and the prices known for the SKUs asked
	public static void queryInventory( string[] skus )
	{
		PluginCallbacks.Later( () =>
		{
			List<GooglePurchase> liPurchases = new List<GooglePurchase>();
			List<GoogleSkuInfo> liSkus = new List<GoogleSkuInfo>();
			Dictionary<string, string> dPrices = StorePrices.Load();

			foreach( string sSku in skus )
			{
				if( liOwned.Contains( sSku ) )
				{
					GooglePurchase oPurchase = new GooglePurchase();
					oPurchase.productId = sSku;
					liPurchases.Add( oPurchase );
				}
				if( null != dPrices && dPrices.ContainsKey( sSku ) )
				{
					GoogleSkuInfo oSku = new GoogleSkuInfo();
					oSku.productId = sSku;
					oSku.price = dPrices[sSku];
					liSkus.Add( oSku );
				}
			}

			GoogleIABManager.QueryInventorySucceeded( liPurchases, liSkus );
		} );
	}
}

// The price list of the store stand-in: the file the setting GAME_PRICES names, either JSON
// { "sku": "price", ... } (.json) or CSV lines "sku,price" (a first line "sku,price" is a header).
// The price is the text shown, e.g. "$0.99". Unset: no prices (null).
internal static class StorePrices
{
	public static Dictionary<string, string> Load()
	{
		string sFile = Settings.Get( "GAME_PRICES", null );
		if( null == sFile )
		{
			return null;
		}

		Dictionary<string, string> dPrices = new Dictionary<string, string>();
		try
		{
			if( sFile.EndsWith( ".json", StringComparison.OrdinalIgnoreCase ) )
			{
				JsonData jdPrices = JsonMapper.ToObject( File.ReadAllText( sFile ) );
				foreach( string sSku in jdPrices.Keys )
				{
					dPrices[sSku] = jdPrices[sSku].ToString();
				}
			}
			else
			{
				foreach( string sLine in File.ReadAllLines( sFile ) )
				{
					string[] aFields = sLine.Split( ',' );
					if( 2 > aFields.Length || "sku" == aFields[0].Trim().ToLowerInvariant() )
					{
						continue;
					}
					dPrices[aFields[0].Trim()] = aFields[1].Trim();
				}
			}
		}
		catch( Exception e )
		{
			Debug.Log( "Store: can't read GAME_PRICES file " + sFile + ": " + e.Message );
			return null;
		}

		return dPrices;
	}
}
