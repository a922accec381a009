/*
 * Keeps a single server-defined timed event, caches its JSON in PlayerPrefs, and drives a Waiting,
 * Started, Finished, Cleaned state machine from the event's start, end and clean times. Refresh
 * fetches the event, wipes stored per-event progress when the event id changes, caches the new
 * JSON and calls RestartTimer. RestartTimer picks the current state, arms the child CoroutineTimer
 * for the next boundary, and raises StateChange only when the state differs from the one saved
 * under "EventState". Timer completion calls RestartTimer again, so the cycle repeats until
 * Cleaned, where no countdown is armed. Start must run before RestartTimer, because Start creates
 * the timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class EventManager : MonoBehaviour
{
	/// <summary>
	/// States follow the timeline: Waiting before startTime, Started until endTime, Finished until
	/// cleanTime, then Cleaned.
	/// </summary>
	public enum EventState { Waiting, Started, Finished, Cleaned };

	public class RewardItem
	{
		public string id;
		public int weight;
	}

	public class LevelItem
	{
		public float grindChance;
		public float prizeChance;
		public List<RewardItem> grindTable;
		public List<RewardItem> prizeTable;
		public string prizeMastery;
	}

	/// <summary>
	/// Filled by JsonMapper from the server's "event" object or from the cached copy, matching
	/// fields by name. The time fields stay strings and are parsed with DateTime.Parse and
	/// converted to UTC whenever they are used.
	/// </summary>
	public class EventItem
	{
		public string id;
		public bool enabled;
		public string name;
		public string displayTime;
		public string startTime;
		public string endTime;
		public string cleanTime;
		public int starsRequired;
		public int restartEnergyRequired;
		public int refillGoldRequired;
		public int continueGoldRequired;
		public int maxEnergy;
		public int energyRefreshTime;
		public int energyRefreshCount;
		public Dictionary<string, int> items;
		public Dictionary<string, LevelItem> levelTable;
	}

	/// <summary>
	/// Null until the Event getter loads the cache or Refresh succeeds.
	/// </summary>
	EventItem _event;
	static EventManager _instance;


	protected EventManager () { }

	public event Action<EventState> StateChange;

	/// <summary>
	/// Lazily loads the cached event on first access and returns null while the cache is empty.
	/// Once loaded, it is replaced only when Refresh assigns a new event.
	/// </summary>
	public EventItem Event {
		get {
			if (_event == null) {
                // Load cached event.
                string cache = PlayerPrefs.GetString ("EventCache", string.Empty);
                if (cache != string.Empty) {
                    _event = JsonMapper.ToObject<EventItem> (cache);
                }
            }
            return _event;
        }
    }

	/// <summary>
	/// Reads the field directly rather than the Event getter, so this is false until Event or
	/// Refresh has filled it in. It also requires displayTime to be in the past.
	/// </summary>
	public bool IsEventActive {
		get {
			return _event != null					// Server should be able to disable event.
				&& _event.enabled
				&& (State != EventState.Cleaned)	// If cleaned, then should not be Active.
				&& (DateTime.Parse (_event.displayTime).ToUniversalTime () < DateTime.UtcNow);
		}
	}

	/// <summary>
	/// State holds its default of Waiting until RestartTimer first runs, so the event reads as
	/// locked before then.
	/// </summary>
	public bool IsEventLocked {
		get {
			return (State == EventState.Waiting) || (State == EventState.Cleaned);
		}
	}

	public EventState State{
		get;
		private set;
	}

	public CoroutineTimer EventTimer {
		get;
		private set;
	}

	public static EventManager GetInstance ()
	{
		return _instance;
	}

	/// <summary>
	/// The first instance becomes the singleton, and any later duplicate destroys its own
	/// GameObject.
	/// </summary>
	protected void Awake ()
	{
		if ((_instance != null) && (_instance != this)) {
			GameObject.Destroy (gameObject);
			return;
		}

		_instance = this;
	}

	/// <summary>
	/// The timer lives on a child object, so it is destroyed along with the manager. Subscribing to
	/// TimeComplete here closes the RestartTimer loop.
	/// </summary>
	public void Start ()
	{
		// Create timer child.
		GameObject timerChild = new GameObject ("EventTimer");
		timerChild.transform.parent = transform;
		EventTimer = timerChild.AddComponent<CoroutineTimer> ();
		EventTimer.TimeComplete += OnTimeComplete;		
	}

    /// <summary>
    /// Writes "{}" for the mastery table so Master and HasMastered still parse it as an empty
    /// dictionary. "EventState" is not cleared here; Refresh clears it separately when the event
    /// changes.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.SetString("EventCache", string.Empty);
        PlayerPrefs.SetString("EventAdvertise", string.Empty);
        PlayerPrefs.SetString("EventTutorial", string.Empty);
        PlayerPrefs.SetString("EventMaster", "{}");

        PlayerPrefs.Save();
    }

    /// <summary>
    /// When connected, the callback receives the server time on success, or 0 when results is not
    /// "success" or anything inside the try throws. When offline, the callback is never invoked and
    /// the network popup path runs instead.
    /// </summary>
    public void Refresh(Action<long> callback)
	{
        // Request event data from server.
        var requestData = new Dictionary<string, object>();
		requestData.Add("tags",new List<string>());

        if (scNetConnetced.GetState())
        {
            Rest.Request("/events/events_all", requestData, (payload) =>
            {
                long time = 0;

                JsonData response = JsonMapper.ToObject(payload);
                try
                {
                    if ((string)response["results"] == "success")
                    {
                        time = (long)response["time"];
                        string serverEventItem = response["event"].ToJson();
                        _event = JsonMapper.ToObject<EventItem>(serverEventItem);

                        //set up our energy max levels for event
                        GameObject.Find("/Inventory").GetComponent<Inventory>().SetEventStartEnergy(_event.maxEnergy);

                        // Check for a new event.
                        string cacheEventItem = PlayerPrefs.GetString("EventCache", string.Empty);
                        if (cacheEventItem != string.Empty)
                        {
                            EventItem cache = JsonMapper.ToObject<EventItem>(cacheEventItem);
                            // A different id means a new event. Clearing "EventState" makes the
                            // next RestartTimer see a change and raise StateChange. Reset also
                            // clears "EventCache", which is rewritten just below.
                            if (cache.id != _event.id)
                            {
                                GameObject.Find("/Inventory").GetComponent<Inventory>().SetEnergyMax();
                                PlayerPrefs.SetString("EventState", string.Empty);
                                Reset();
                            }
                        }
                        else // no cache found
                        {
                            GameObject.Find("/Inventory").GetComponent<Inventory>().SetEnergyMax();
                        }

                        // Cache the event.
                        PlayerPrefs.SetString("EventCache", serverEventItem);
                        PlayerPrefs.Save();

                        // Needs EventTimer, so Start must already have run.
                        RestartTimer();
                    }
                }
                catch
                {

                }

                callback(time);

            });
        }
        else
        {
            // Shows the popup only once. While it is visible, further calls go to
            // ExitOnNetError(true), which does nothing.
            if(!scVars.bNetworkErrorPopupVisible)
            {
                scVars.bNetworkErrorPopupVisible = true;
                UIController.GetInstance().LoadNetworkPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, ExitOnNetError, true);
            }
            else
            {
                ExitOnNetError(true);
            }
        }
        
	}

    /// <summary>
    /// Acts only on false: clears the popup flag and returns to the title screen unless the world
    /// select screen is current.
    /// </summary>
    private void ExitOnNetError(bool bResult)
    {
        if (!bResult)
        {
            scVars.bNetworkErrorPopupVisible = false;

            if (UIController.GetInstance().currentState != UIController.State.InWorldSelect)
            {
                UIController.GetInstance().MoveForward("title");
            }
            
        }
    }

	/// <summary>
	/// Stores the current event id, so HasAdvertise becomes false again once an event with a
	/// different id arrives. Tutorial works the same way.
	/// </summary>
	public void Advertise ()
	{
		PlayerPrefs.SetString ("EventAdvertise", Event.id);
		PlayerPrefs.Save ();
	}

	public void Tutorial ()
	{
		PlayerPrefs.SetString ("EventTutorial", Event.id);
		PlayerPrefs.Save ();
	}

	public string Master (string levelName)
	{
		// Flag level name in master table.

		string cacheMaster = PlayerPrefs.GetString ("EventMaster", "{}");

		Dictionary<string, bool> master = JsonMapper.ToObject<Dictionary<string, bool>> (cacheMaster);
		if (master.ContainsKey (levelName)) {
			master [levelName] = true;
		} else {
			master.Add (levelName, true);
		}

		PlayerPrefs.SetString ("EventMaster", JsonMapper.ToJson (master));
		PlayerPrefs.Save ();

		// Return the prize id.
		return Event.levelTable.ContainsKey (levelName) ? Event.levelTable [levelName].prizeMastery : Event.levelTable ["@default"].prizeMastery;
	}

	public bool HasAdvertise ()
	{
		string cached = PlayerPrefs.GetString ("EventAdvertise", string.Empty);
		return Event.id == cached;
	}

	public bool HasTutorial ()
	{
		string cached = PlayerPrefs.GetString ("EventTutorial", string.Empty);
		return Event.id == cached;
	}
		
	/// <summary>
	/// Levels never passed to Master count as not mastered.
	/// </summary>
	public bool HasMastered (string levelName)
	{
		string cacheMaster = PlayerPrefs.GetString ("EventMaster", "{}");
		Dictionary<string, bool> master = JsonMapper.ToObject<Dictionary<string, bool>> (cacheMaster);
		return master.ContainsKey (levelName) ? master [levelName] : false;
	}

    /// <summary>
    /// Checks clean time first, then end time, then start time, and otherwise treats the event as
    /// Started. Example: start 10:00, end 12:00, clean 13:00, now 12:30 gives Finished with a
    /// countdown of 1,800,000 ms to the clean time. Cleaned leaves the countdown at 0, so no timer
    /// is armed.
    /// </summary>
    public void RestartTimer ()
	{
		// Stops any running countdown first so an earlier one cannot fire after rearming.
		EventTimer.Stop ();

		// Method: compute time of the next cycle.
		Func<DateTime, double> toMillis = time => time.Subtract (new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		DateTime startTime = DateTime.Parse (Event.startTime).ToUniversalTime ();
		DateTime endTime = DateTime.Parse (Event.endTime).ToUniversalTime ();
		DateTime cleanTime = DateTime.Parse (Event.cleanTime).ToUniversalTime ();
		DateTime now = DateTime.UtcNow;

		double startTimestamp = toMillis (startTime);
		double endTimestamp = toMillis (endTime);
		double cleanTimestamp = toMillis (cleanTime);
		double nowTimestamp = toMillis (now);

		double countdownMillis = 0;
		if (nowTimestamp > cleanTimestamp) {
			State = EventState.Cleaned;
		} else if (nowTimestamp > endTimestamp) {
			State = EventState.Finished;
			countdownMillis = cleanTimestamp - nowTimestamp;
		} else if (nowTimestamp < startTimestamp) {
			State = EventState.Waiting;
			countdownMillis = startTimestamp - nowTimestamp;
		} else {
			State = EventState.Started;
			countdownMillis = endTimestamp - nowTimestamp;
		}

		// Issue: timer is wrong by the time it takes to retrieve the server time.
		// Handled: must be handled by caller.

		// Start timer.
		if (countdownMillis > 0) {
			EventTimer.Run (countdownMillis);
		}

		// Comparing with the persisted state makes StateChange fire once per transition, even
		// across sessions. Relaunching the game in an unchanged state raises nothing.
		string cache = PlayerPrefs.GetString ("EventState", string.Empty);
		if (cache != State.ToString ()) {
			PlayerPrefs.SetString ("EventState", State.ToString ());
			PlayerPrefs.Save ();
			OnStateChange ();
		}
	}

	/// <summary>
	/// Entering Cleaned wipes the cache and flags through Reset, but the event already held in
	/// memory remains in use.
	/// </summary>
	void OnStateChange ()
	{
		if ((State == EventState.Started) || (State == EventState.Finished)) {
			// No-op.
		} else if (State == EventState.Cleaned) {
			Reset ();
		}

		if (StateChange != null) {
			StateChange (State);
		}
	}

	void OnTimeComplete ()
	{
		RestartTimer ();
	}

}
