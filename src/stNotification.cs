/// <summary>
/// A notification the game offers in its own popup (scNotification). An empty alternate text
/// keeps the base one; an empty no button hides it; sNavigate names a screen to go to, otherwise
/// sURL is opened.
/// </summary>
public struct stNotification
{
    public string sTitle;
    public string sAltTitle;
    public string sMessage;
    public string sAltMessage;
    public string sButtonYes;
    public string sButtonNo;
    public string sNavigate;
    public string sURL;
}
