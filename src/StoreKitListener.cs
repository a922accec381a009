/*
 * Loads a product catalogue from the "store_data" CSV resource, hooks Google billing callbacks,
 * and passes price lookups, purchases and inventory restores on to listeners through static
 * events. Each catalogue row is kept in ProductData under its sID and store id sIAPID, with a
 * matching sID-to-price map in ProductList that store price replies overwrite. Purchase turns an
 * sID into its store id and keeps that id in sCurrentPurchase and the "pipro" pref. purchaseResult
 * later uses it to record ownership, add currency and send analytics. All state is static, so
 * setup runs once per process even if the component is created again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class StoreKitListener : MonoBehaviour
{
	public delegate void PurchaseSucceedsDelegate();
	/// <summary>
	/// In the code shown, the cancelled flag is always passed as false.
	/// </summary>
	public delegate void PurchaseFailsDelegate(bool cancelled, string error);
	/// <summary>
	/// Listeners receive ProductList itself, keyed by sID, with prices as display strings.
	/// </summary>
	public delegate void PriceListSucceedsDelegate(Dictionary<string, string> dictionary);
	public delegate void PriceListFailsDelegate();
	public delegate void InventoryRestoreDelegate();

	public static event PurchaseSucceedsDelegate purchaseSucceedsEvent;
	public static event PurchaseFailsDelegate    purchaseFailsEvent;
	public static event PriceListSucceedsDelegate priceListSucceedsEvent;
	public static event PriceListFailsDelegate priceListFailsEvent;
	public static event InventoryRestoreDelegate inventoryRestoreEvent;

    private const string GoogleLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private static scCrypt Crypto;
	/// <summary>
	/// Holds the CSV rows that have an ID, in file order. Updates read an entry, change it and
	/// write it back, so the list holds the change whatever the entry type is.
	/// </summary>
	private static List<iapBDProduct> ProductData = new List<iapBDProduct>();

	/// <summary>
	/// Starts with the CSV PRICE as text. IDs must be unique, because Dictionary.Add throws on a
	/// duplicate during setup.
	/// </summary>
	private static Dictionary<string, string> ProductList = new Dictionary<string, string>(); //<PriceItemName, price>

	/// <summary>
	/// Counts down in unscaled seconds. A price request sets it to 10 and a reply sets it to 0.
	/// </summary>
	private static float fPricesTimeout = 0f;
	/// <summary>
	/// Store id of the purchase in flight, or empty when none is.
	/// </summary>
	private static string sCurrentPurchase = string.Empty;
	private static bool bBillingSupported = false;
	/// <summary>
	/// Set only when a price reply arrives while a success listener is attached. After that,
	/// GetPrices answers from ProductList without going to the store.
	/// </summary>
	private static bool _InternetPricesLoaded = false;

	private static bool bStoreKitInitialized = false;

    //track state for mtx screen vs not
    public static string sCurrentTrackingScreen = string.Empty;

	public static bool IsImplemented()
	{
        return true;
	}

	void Start()
	{
		bStoreKitInit();
	}

	/// <summary>
	/// Number of REAL_MONEY rows, used to size the id arrays sent to the store.
	/// </summary>
	private static int iTotalRMTItems;

	/// <summary>
	/// Runs its body once because of the static flag. For a cave row with real money and ID
	/// "Forest", sIAPID becomes "Cave_Forest" and then "cave_forest". Any other row just lowercases
	/// its ID, so "RemoveAds" becomes "removeads".
	/// </summary>
	private bool bStoreKitInit()
	{
		if( !bStoreKitInitialized )
		{
			bStoreKitInitialized = true;

			GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;

			GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;

			GoogleIABManager.purchaseSucceededEvent += GooglePurchaseSucceed;

			GoogleIABManager.purchaseFailedEvent += GooglePurchaseFail;

			GoogleIABManager.consumePurchaseSucceededEvent += GoogleConsumeSucceed;

			GoogleIABManager.consumePurchaseFailedEvent += GoogleConsumeFail;


            IAP.init(GoogleLicenseKey);

			Crypto = new scCrypt();

			scCSV data = new scCSV();

            data.LoadCSVFromResource("store_data", true);

			for( int a = 0; a < data.Length(); a++)
			{
				if( data.Get( a, "ID" ) != null )
				{
					iapBDProduct store = new iapBDProduct();

					store.sID 					= data.Get( a, "ID" );
					store.bInShop 				= data.GetBool( a, "IN_SHOP" );
					store.bIsCave 				= data.GetBool( a, "IS_CAVE" );
					store.bIsRMT 				= data.GetBool( a, "REAL_MONEY" );
					store.bBuyOnce 				= data.GetBool( a, "BUY_ONCE" );
					store.fPrice 				= data.GetFloat( a, "PRICE" );
					store.sActualPrice 			= store.fPrice.ToString();
					store.iQuantity				= data.GetInt( a, "QUANTITY" );
					store.bAvailableInPremium	= data.GetBool( a, "PREMIUM" );
					// An item counts as owned if either the plain "<ID>.purchased" pref or the
					// encrypted "<ID>_PUR" key exists.
					store.bAlreadyPurchased 	= ( PlayerPrefs.HasKey( store.sID + ".purchased" ) || Crypto.PrefsHasKey( store.sID + "_PUR" ) );

					// A stored TurnOffAds flag of 1 is copied into the encrypted key, so later
					// checks need only that key.
					if( "RemoveAds" == store.sID
						&& PlayerPrefs.GetInt( "TurnOffAds" , 0 ) == 1 )
					{
						store.bAlreadyPurchased = true;
						Crypto.SaveToPrefs( store.sID + "_PUR", "1" );
					}

					store.sIAPID = store.sID;

					if( store.bIsCave
						&& store.bIsRMT )
					{
						store.sIAPID = "Cave_" + store.sIAPID;
                        
					}

					store.sIAPID = store.sIAPID.ToLowerInvariant();

					ProductData.Add( store );
					ProductList.Add( store.sID, store.sActualPrice );

					if( store.bIsRMT )
					{
						iTotalRMTItems++;
					}
				}
			}
		}

		return bStoreKitInitialized;
	}

	/// <summary>
	/// Billing support starts a price fetch at once.
	/// </summary>
	private static void BillingSupportedEvent()
	{
		bBillingSupported = true;

		GetPrices();
	}

	private void BillingNotSupportedEvent(string error)
	{
		bBillingSupported = false;
	}

	void Update()
	{
		// Ticks only while positive. The frame that reaches zero or below fires the fail event
		// once, because the next frame fails this check.
		if( 0 < fPricesTimeout )
		{
			fPricesTimeout -= Time.unscaledDeltaTime;

			if( 0 >= fPricesTimeout )
			{
				if( priceListFailsEvent != null )
				{
					priceListFailsEvent();
				}
			}
		}
	}

	void OnDestroy()
	{
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
		GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
		GoogleIABManager.purchaseSucceededEvent -= GooglePurchaseSucceed;
		GoogleIABManager.purchaseFailedEvent -= GooglePurchaseFail;
		GoogleIABManager.consumePurchaseSucceededEvent -= GoogleConsumeSucceed;
		GoogleIABManager.consumePurchaseFailedEvent -= GoogleConsumeFail;
	}

	/// <summary>
	/// Answers from the cache only when a listener exists and store prices have already loaded.
	/// When offline it fails at once. When online it sends the ids of every real-money item and
	/// starts the 10-second timeout.
	/// </summary>
	public static void GetPrices()
	{
		if( priceListSucceedsEvent != null
		   && _InternetPricesLoaded )
		{
			priceListSucceedsEvent( ProductList );
		}
		else
		{
			if( scNetConnetced.GetState() )
			{
				int i = 0;
				string[] itemList = new string[iTotalRMTItems];

				for(int k = 0; k < ProductData.Count; k++)
				{
					if(ProductData[k].bIsRMT)
					{
						itemList[i] = ProductData[k].sIAPID;
						i++;
					}
				}

                IAP.requestProductData(itemList, itemList, productListReceivedEvent);
				fPricesTimeout = 10.0f;
			}
			else
			{
				if( priceListFailsEvent != null )
				{
					priceListFailsEvent();
				}
			}
		}
	}

	/// <summary>
	/// Each returned product is matched to a catalogue row by sIAPID, and returned ids not found in
	/// the catalogue are ignored. A null list reports failure. In either case, a purchase id left
	/// in "pipro" is then cleared and passed to Purchase again.
	/// </summary>
	private static void productListReceivedEvent( List<IAPProduct> liPrices )
	{
		fPricesTimeout = 0f;

		if(null != liPrices)
		{
			for( int i = 0; i < liPrices.Count; i++ )
			{
				for( int j = 0; j < ProductData.Count; j++ )
				{
					if( ProductData[j].sIAPID == liPrices[i].productId )
					{
						iapBDProduct store		= ProductData[j];
						store.sActualPrice		= liPrices[i].price;
						ProductData[j]			= store;

						ProductList[ProductData[j].sID] = liPrices[i].price;

						break;
					}
				}
			}

			if( priceListSucceedsEvent != null )
			{
				_InternetPricesLoaded = true;
				priceListSucceedsEvent( ProductList );
			}
		}
		else
		{
			if( priceListFailsEvent != null )
			{
				priceListFailsEvent();
			}
		}

		if( PlayerPrefs.GetString( "pipro", string.Empty ) != string.Empty )
		{
			string sPopID = PlayerPrefs.GetString( "pipro" );

			PlayerPrefs.SetString( "pipro", string.Empty );

			PlayerPrefs.Save();

			Purchase( sPopID );
		}
	}

	/// <summary>
	/// A null item gives "0". Any other item must already be a key in ProductList.
	/// </summary>
	public static string GetItemPrice( string sItem )
	{
		string sPrice = "0";

        if(sItem != null)
		{
			sPrice = ProductList[sItem];
		}

		return sPrice;
	}

	private static bool CanMakePayments()
	{
		return bBillingSupported;
	}

	/// <summary>
	/// Accepts the item with or without a leading "Cave_", so "Cave_Forest" becomes "Forest" before
	/// it is matched against sID. Nothing happens when billing is unsupported, when the sID is
	/// unknown, or when a buy-once item is already owned. "pipro" is saved before the store call so
	/// an interrupted purchase can be retried after the next price reply.
	/// </summary>
	public static void Purchase( string sItem )
	{
		if(sItem.StartsWith("Cave_"))
		{
			sItem = sItem.Substring(5);
		}


		sCurrentPurchase = string.Empty;

		if( CanMakePayments() )
		{
			int iItem = -1;

			for( int i = 0; i < ProductData.Count; i++ )
			{
				if( sItem == ProductData[i].sID )
				{
					iItem				= i;
					sCurrentPurchase	= ProductData[i].sIAPID;

					break;
				}
			}

			if( -1 < iItem)
			{
				if( ( true == ProductData[iItem].bBuyOnce && false == ProductData[iItem].bAlreadyPurchased )
				  || ( false == ProductData[iItem].bBuyOnce ) )
				{
					PlayerPrefs.SetString( "pipro", sCurrentPurchase );
					PlayerPrefs.Save();

					IAP.purchaseNonconsumableProduct( sCurrentPurchase, purchaseResult );
				}
			}
		}
	}

	/// <summary>
	/// Forces the store's productId, so the result does not depend on sCurrentPurchase.
	/// </summary>
	private static void GooglePurchaseSucceed( GooglePurchase obPurchase )
	{
		purchaseResult( true, string.Empty, obPurchase.productId );
	}

	/// <summary>
	/// Codes 7 and 9999 count as success with no forced product, so purchaseResult falls back to
	/// sCurrentPurchase. Any other code reports failure and logs the error together with the
	/// current purchase id.
	/// </summary>
	private static void GooglePurchaseFail( string sError, int iCode )
	{
		if(iCode == 7 ) //BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED, but user downloaded the game again.
		{
			purchaseResult( true, string.Empty, string.Empty);
		}
		
		else if(iCode == 9999)
		{
			purchaseResult( true, string.Empty, string.Empty);
		}

		else
		{
			purchaseResult( false, sError, string.Empty);

			scGameAnalytics.GAnaError("Purchase Fail: " + sError + " " + sCurrentPurchase );
		}
	}

	private static void GoogleConsumeSucceed( GooglePurchase obConsume )
	{
			
	}

	private static void GoogleConsumeFail( string sError )
	{

		
	}

	/// <summary>
	/// Always clears "pipro" at the start and sCurrentPurchase at the end. A non-empty forced
	/// product overrides sCurrentPurchase, and "turnoffads" in any case is renamed to "RemoveAds".
	/// A failure raises the event only when some product id is known.
	/// </summary>
	private static void purchaseResult( bool bSuccessful, string sError, string sForceProduct = "" )
	{
		PlayerPrefs.SetString( "pipro", string.Empty );

		PlayerPrefs.Save();

		string sCurPurchase = sCurrentPurchase;

		if( string.Empty != sForceProduct )
		{
			sCurPurchase = sForceProduct;
		}

		if( "turnoffads" == sCurPurchase.ToLowerInvariant() )
		{
			sCurPurchase = "RemoveAds";
		}

		if( false == bSuccessful )
		{
			if( null != sCurPurchase
				&& string.Empty != sCurPurchase )
			{
				if( null != purchaseFailsEvent )
				{
					purchaseFailsEvent( false, sError );
				}
			}
		}
		else
		{
			if( null != sCurPurchase )
			{
				// Records once that a successful purchase has happened.
				if( false == PlayerPrefs.HasKey( "ISPD" ) )
				{
					PlayerPrefs.SetInt( "ISPD", 1 );
				}

				int iProduct = -1;

				// Looks the product up by store id, not by sID.
				for( int i = 0; i < ProductData.Count; i++ )
				{
					if( sCurPurchase == ProductData[i].sIAPID )
					{
						iProduct = i;

						break;
					}
				}

				GameObject.Find( "/Social" ).GetComponent<MATControl>().TrackPurchaseEvent( ProductData[iProduct].sID, ProductData[iProduct].sActualPrice );

				// Buy-once items get the encrypted ownership key, a world unlock if they are a
				// cave, and reminder tags.
				if( ProductData[iProduct].bBuyOnce )
				{
					Crypto.SaveToPrefs( ProductData[iProduct].sID + "_PUR", "1" );

					if( ProductData[iProduct].bIsCave )
					{
						WorldsInfo.Purchase( ProductData[iProduct].sID );
					}

					iapBDProduct store = ProductData[iProduct];
					store.bAlreadyPurchased = true;
					ProductData[iProduct] = store;

					if( "RemoveAds" == ProductData[iProduct].sID)
					{
						RemindersManager.UpdateTagBoughtNoAds();
					}
					else if( ProductData[iProduct].bIsCave)
					{
						RemindersManager.UpdateTagBoughtWorld(ProductData[iProduct].fPrice);
					}

					// Entitlement analytics are sent only when the product came from
					// sCurrentPurchase. Restores and direct store success callbacks always force a
					// product, so they skip this.
					if (string.IsNullOrEmpty(sForceProduct))
					{
						scGameAnalytics.GAnaPurchaseEntitlement( ProductData[iProduct].sID, ProductData[iProduct].sActualPrice, sCurrentTrackingScreen);
					}
				}

				// Items whose sID starts with "Currency_" add their QUANTITY of premium tiles and
				// are consumed at the store so they can be bought again.
				if( ProductData[iProduct].sID.StartsWith("Currency_") )
				{
					GameObject.Find( "/Inventory" ).GetComponent<Inventory>().AddItem( TileId.Premium, ProductData[iProduct].iQuantity );

					GoogleIAB.consumeProduct(ProductData[iProduct].sIAPID );

					RemindersManager.UpdateTagBoughtGold(ProductData[iProduct].fPrice);
					PlayerPrefs.Save();

					scGameAnalytics.GAnaPurchaseConsumable( ProductData[iProduct].sID, ProductData[iProduct].sActualPrice, sCurrentTrackingScreen);
				}

				if( null != purchaseSucceedsEvent )
				{
					purchaseSucceedsEvent();
				}
			}
		}

		sCurrentPurchase = string.Empty;
	}

	private void purchaseCancelled( string sError )
	{

	}

    private static bool bShowPopupOnRestoreComplete = true;

	/// <summary>
	/// Subscribes again on each call, and both handlers unsubscribe, so each query is handled once.
	/// An empty catalogue does nothing and shows no popup.
	/// </summary>
	public static void RestorePurchases(bool bShowPopup = true)
	{
        bShowPopupOnRestoreComplete = bShowPopup;
		if( 0 < ProductData.Count )
		{
			int i = 0;
			string[] itemList = new string[iTotalRMTItems];
			
			for(int j = 0; j < ProductData.Count; j++)
			{
				if(ProductData[j].bIsRMT)
				{
					itemList[i] = ProductData[j].sIAPID;
					i++;
				}
			}
			
			
			
			GoogleIABManager.queryInventorySucceededEvent += restoreTransactionsSuccededAndroid;

			GoogleIABManager.queryInventoryFailedEvent += restoreTransactionsFailedAndroid;

			GoogleIAB.queryInventory(itemList);

		}
	}

	private static void DummyIOSRestoreReceivedEvent(string sMsg)
	{

	}

	/// <summary>
	/// Currency items are skipped. Every other owned match is replayed through purchaseResult with
	/// its store id forced, which restores ownership without entitlement analytics.
	/// </summary>
	private static void restoreTransactionsSuccededAndroid( List<GooglePurchase> liPurchases, List<GoogleSkuInfo> liPrices )
	{
		GoogleIABManager.queryInventorySucceededEvent -= restoreTransactionsSuccededAndroid;

		GoogleIABManager.queryInventoryFailedEvent -= restoreTransactionsFailedAndroid;

		for( int i = 0; i < liPurchases.Count; i++ )
		{
			for(int j = 0; j < ProductData.Count; j++)
			{
				if( !ProductData[j].sID.StartsWith("Currency_"))
				{
					if( liPurchases[ i ].productId == ProductData[j].sIAPID )
					{
						sCurrentPurchase = ProductData[ j ].sIAPID;
						
						purchaseResult( true, string.Empty, ProductData[ j ].sIAPID );
						
						break;
					}
				}
			}
		}

		// Listeners are told before the completion popup appears.
		if(inventoryRestoreEvent != null)
		{
			inventoryRestoreEvent();
		}

		restoreTransactionsFinished();
	}

	private static void restoreTransactionsFailedAndroid( string sError )
	{
		GoogleIABManager.queryInventorySucceededEvent -= restoreTransactionsSuccededAndroid;

		GoogleIABManager.queryInventoryFailedEvent -= restoreTransactionsFailedAndroid;

		restoreTransactionsFailed( sError );
	}
	
	/// <summary>
	/// The error message depends on whether the device is currently connected.
	/// </summary>
	private static void restoreTransactionsFailed( string sError )
	{
		if( false == scNetConnetced.GetState() )
		{
			UIController.GetInstance().LoadPopup( "STR_TRANSACTION", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, DoneRestoreMTX, true );
		}
		else
		{
			UIController.GetInstance().LoadPopup( "STR_TRANSACTION", "STR_MTX_RESTORE_ERROR", "STR_OK", null, DoneRestoreMTX, true );
		}
	}
	
	/// <summary>
	/// When the popup is off, the completion callback is called directly with true.
	/// </summary>
	private static void restoreTransactionsFinished()
	{
        if (bShowPopupOnRestoreComplete)
        {
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_MTX_RESTORE_SUCCESSFUL", "STR_OK", null, DoneRestoreMTX, true);
        }
        else
        {
            DoneRestoreMTX(true);
        }
	}

	private static void DoneRestoreMTX( bool value )
	{

	}

	/// <summary>
	/// Scans the whole list, so the last "RemoveAds" row decides the result. Returns false when
	/// there is no such row.
	/// </summary>
	public static bool TurnOffAds
	{
		get
		{
			bool bRemoveAds = false;

			for( int i = 0; i < ProductData.Count; i++ )
			{
				if( "RemoveAds" ==  ProductData[i].sID  )
				{
					bRemoveAds = ProductData[i].bAlreadyPurchased;
				}
			}

			return bRemoveAds;
		}
	}

	public static void Reset()
	{

	}
}
