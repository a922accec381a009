/// <summary>
/// One product of the store as StoreKitListener keeps it: a row of store_data, its billing id and
/// what the billing service said about it. A value type: StoreKitListener changes a copy and puts
/// it back in its list.
/// </summary>
public struct iapBDProduct
{
    /// <summary>
    /// The store_data id, e.g. "Currency_25" or a cave's name.
    /// </summary>
    public string sID;
    /// <summary>
    /// The billing service's product id: sID in lower case, with "Cave_" before a cave's name.
    /// </summary>
    public string sIAPID;
    public bool bInShop;
    public bool bIsCave;
    /// <summary>
    /// Bought with real money (otherwise with gold).
    /// </summary>
    public bool bIsRMT;
    public bool bBuyOnce;
    public float fPrice;
    /// <summary>
    /// The price as the billing service shows it, or fPrice as text until it answers.
    /// </summary>
    public string sActualPrice;
    public int iQuantity;
    public bool bAvailableInPremium;
    public bool bAlreadyPurchased;
}
