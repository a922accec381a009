/*
 * Keeps an event info panel current: the event name, the event countdown, the energy regeneration
 * countdown and the energy count. Start caches the Inventory and subscribes to the event timer,
 * the energy timer and event state changes; OnDestroy removes those same handlers. The static
 * Instance points to the live panel between Start and OnDestroy. Populate fills the charm grid
 * from the event's items. Update shows the timer container only while energy is below the event's
 * maximum.
 */
using UnityEngine;
using System.Linq;

public sealed class EventInfo : MonoBehaviour
{
    public UILabel EventNameLabel;
    public UILabel EventTimeLabel;
    public UILabel EnergyTimeLabel;
    public UILabel EnergyCountLabel;

    public UIGrid EventCharmGrid;

    public GameObject goTimerContainer;

    /// <summary>
    /// Set in Start; Update and the timer handlers use it, so they rely on Start having run.
    /// </summary>
    private Inventory InventoryConnect = null;
    public static EventInfo Instance = null;

    public System.Action HelpCallback { get ; set ; }

    public void Start()
    {
        InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();

        EventManager.GetInstance().EventTimer.TimeUpdate += OnEventTimerUpdated;
        InventoryConnect.EnergyTimer.TimeUpdate += OnEnergyTimerUpdated;
        InventoryConnect.EnergyTimer.TimeComplete += OnEnergyTimerCompleted;
        // The current state is applied right after the countdown handler is added, so a panel
        // opened after the event finished drops that handler straight away.
        OnEventStateChanged(EventManager.GetInstance().State);
        EventManager.GetInstance().StateChange += OnEventStateChanged;

        EventNameLabel.text = Localization.Get(EventManager.GetInstance().Event.name);

        EnergyCountLabel.text = InventoryConnect.GetItemCount(TileId.Energy).ToString();
        Instance = this;
    }

    void Update()
    {
      goTimerContainer.SetActive(EventManager.GetInstance().Event.maxEnergy > InventoryConnect.GetItemCount(TileId.Energy));

      EnergyCountLabel.text = InventoryConnect.GetItemCount(TileId.Energy).ToString();
    }

    public void Populate()
    {
        GameObject prefab = (GameObject)Resources.Load("UI/Prefabs/Event - Collection", typeof(GameObject));
        EventManager.EventItem eventItem = EventManager.GetInstance().Event;

        string[] keys = eventItem.items.Keys.ToArray();
        // Keys are ordered ascending by their item value; values a=3 and b=1 give the order b, a.
        // Each key's position becomes the index passed to SetCollection.
        System.Array.Sort( keys, delegate(string key1, string key2)
        {                                    
            return eventItem.items[key1] - eventItem .items[key2];
        });

        int nAmount = keys.Length;
        for ( int i = 0; i < nAmount; i++ )
        {
            MysteryBox.CharmInfo charmInfo = GachaManager.GetInstance().GetInfo( keys[i] );

            GameObject objPanel = NGUITools.AddChild( EventCharmGrid.gameObject, prefab );
            objPanel.GetComponent<StatContainer>().SetCollection( i, charmInfo.reward );
        }
        EventCharmGrid.Reposition();
    }

    public void OnShowHelp()
    {
        if ( HelpCallback != null)
            HelpCallback( );
    }

    private void OnEventStateChanged(EventManager.EventState state)
    {
        // Relies on enum order: Finished and every later state stop the countdown updates.
        if (state >= EventManager.EventState.Finished)
        {
            EventManager.GetInstance().EventTimer.TimeUpdate -= OnEventTimerUpdated;
        }
    }

    private void OnEventTimerUpdated(System.TimeSpan span)
    {
        // Each part is two digits: 1 day, 2 h, 3 min, 4 s shows as "01:02:03:04".
        string time = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", span.Days, span.Hours, span.Minutes, span.Seconds);
        EventTimeLabel.text = time;
    }

    private void OnEnergyTimerUpdated(System.TimeSpan span)
    {
        // Hours are not shown, so 1h05m30s displays as "05:30".
        string time = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);
        EnergyTimeLabel.text = time;
    }

    private void OnEnergyTimerCompleted()
    {
        EnergyCountLabel.text = InventoryConnect.GetItemCount(TileId.Energy).ToString();
    }

    private void OnRefillEnergy()
    {
      InventoryConnect.RefillEnergy();

      EnergyCountLabel.text = InventoryConnect.GetItemCount(TileId.Energy).ToString();
      // A zero span shows "00:00" right after the refill, without waiting for the timer's next
      // update.
      System.TimeSpan span = System.TimeSpan.Zero;
      string time = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);
      EnergyTimeLabel.text = time;
    }

    /// <summary>
    /// Receives the OnUpdateInventory message sent by name, for example after a refill purchase in
    /// EventContinue.
    /// </summary>
    private void OnUpdateInventory()
    {
        EnergyCountLabel.text = InventoryConnect.GetItemCount(TileId.Energy).ToString();
    }

    private void OnDestroy()
    {
      EventManager.GetInstance().StateChange -= OnEventStateChanged;
      // Removing the event timer handler a second time, after OnEventStateChanged already removed
      // it, has no effect.
      EventManager.GetInstance().EventTimer.TimeUpdate -= OnEventTimerUpdated;
      InventoryConnect.EnergyTimer.TimeUpdate -= OnEnergyTimerUpdated;
      InventoryConnect.EnergyTimer.TimeComplete -= OnEnergyTimerCompleted;

      Instance = null;
    }
}
