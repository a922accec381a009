/*
 * Drives the event world's tile on the world select screen. Start listens to the event timer and
 * state changes, and OnDestroy stops listening and unloads the preview. SetWorld sets the lock,
 * preview and labels, and locks the tile when the event needs more stars than collected. Selecting
 * a locked tile opens the world info popup with this panel as its target. Selecting an unlocked
 * one asks the parent screen to select the world. Once the event has started and has not been
 * advertised, a tile with enough stars unlocks itself, scrolls into view and opens the popup.
 */
using System;
using UnityEngine;

public sealed class EventWorldPanel : MonoBehaviour, IWorldPanel
{
	// SPRITES
	public UISprite EventTimeContainer;
	public UISprite EventCompleteContainer;
	public UISprite Frame;
	public UISprite NewIndicator;
	public UISprite Locked;
	public UISprite LockedStar;
	public UISprite UnlockNowButton;

	// LABELS
	public UILabel EventTimeDescriptionLabel;
	public UILabel EventTimeLabel;
	public UILabel UnlockNowText;
	public UILabel StarsRequired;
	public UILabel Stars;

	// TEXTURES
	public UITexture Preview;

	// CONTAINERS
	public GameObject Stats;
	public GameObject TryBuy;

	// EXTRA
	public UILabel LimitedTime;

    // OBJECTS

    public GameObject goLockStar;
    public UILabel lbLockStarCount;

    
    public UILabel WorldName;

    public AudioClip AudioClipLocked;
    public AudioClip AudioClipSelect;


    /// <summary>
    /// Preview texture loaded in SetWorld and unloaded in OnDestroy.
    /// </summary>
    private Texture2D _texture;

    // INTERNAL
    private CaveInfo _info;
    private ScreenWorldSelect _parent;
    /// <summary>
    /// Set by SetWorld, including the star lock, and cleared only by Unlock.
    /// </summary>
    private bool _locked;
    /// <summary>
    /// These values, together with _charmToUnlock, are passed on by OnShowInfo to LoadWorldInfo.
    /// </summary>
    private int _required = 0;
    private int _collected = 0;
    private int _starsTotal = 0;
    private string _charmToUnlock = string.Empty;


	// Event related
	public void Start()
	{
		// The state is applied before subscribing. That call may run Unlock, use _parent and open
		// the popup with _info, so SetParent and SetWorld need to have run first.
		this._texture = null;

		// Register time event
		EventManager.GetInstance().EventTimer.TimeUpdate += this.OnEventTimerUpdated;

		// Register event change state
		OnEventStateChanged(EventManager.GetInstance().State);
		EventManager.GetInstance().StateChange += this.OnEventStateChanged;
	}

	/// <summary>
	/// Removes both handlers added in Start, so the manager stops calling into a destroyed panel.
	/// </summary>
	public void OnDestroy()
	{
		if (null != this._texture)
		{
			Resources.UnloadAsset(this._texture);
		}

		// Unregister time event
		EventManager.GetInstance().EventTimer.TimeUpdate -= this.OnEventTimerUpdated;

		// Unregister event change state
		EventManager.GetInstance().StateChange -= this.OnEventStateChanged;
	}
    public void SetParent(ScreenWorldSelect parent)
    {
        _parent = parent;
    }
    public void SetWorld(CaveInfo info, bool locked, bool purchased, int starsWon, int starsTotal)
    {
        // Store information
        _info = info;
        _locked = locked;
        _starsTotal = starsTotal;

        //lock event if dont have enough stars
        if (_locked == false && EventManager.GetInstance().Event.starsRequired > Controller.GetInstance().StarsCollected)
        {
            // The star lock shows only on an unlocked world whose event needs more stars than
            // collected, and locks the tile. With 40 required and 25 collected it shows "40".
            _locked = true;
            goLockStar.SetActive(true);
            lbLockStarCount.text = EventManager.GetInstance().Event.starsRequired.ToString();
        }

        // Load texture
        this._texture = (Texture2D)Resources.Load("Caves/UD/" + _info.preview, typeof(Texture2D));
        this.Preview.mainTexture = this._texture;

        // Localize texts
        this.WorldName.text = Localization.Get(_info.displayName);

        // The unlocked branch shows starsWon/starsTotal, for example "3/12". The new indicator
        // shows only when starsWon is 0.
        if (_locked)
        {
            // Show lock screen
            this.Frame.spriteName = "btn_level_locked";
            this.Locked.gameObject.SetActive(true);
            LockedStar.enabled = true;
            this.Stats.SetActive(false);
            this.TryBuy.SetActive(false);
            this.NewIndicator.gameObject.SetActive(false);

            _charmToUnlock = string.Empty;
        }
        else
        {
            // Show unlocked screen
            this.Frame.spriteName = "btn_level_gold";
            this.Locked.gameObject.SetActive(false);

            this.Stats.SetActive(true);
            this.TryBuy.SetActive(false);

            // Stars
            this.Stars.text = starsWon + "/" + starsTotal;
            // Indicator
            this.NewIndicator.gameObject.SetActive(starsWon == 0);
        }

        // Replaces the displayName text set earlier, so the tile ends up showing the localized
        // event name.
        this.WorldName.text = Localization.Get(EventManager.GetInstance().Event.name);
    }

	#region ACTION HANDLERS

	/// <summary>
	/// Both branches play AudioClipSelect. Only an unlocked tile asks the parent to select the
	/// world by name and world.
	/// </summary>
	public void ActionSelectWorld()
	{
		if (this._locked)
		{
            NGUITools.PlaySound(AudioClipSelect, 1f, 1f);

		    OnShowInfo();
		}
		else
		{
            NGUITools.PlaySound(AudioClipSelect, 1f, 1f);

				this._parent.ActionWorldSelect(this._info.name, this._info.world);
		}
	}

    #endregion

    public void OnShowInfo()
    {
        // Passes this panel as the target, so the popup's ActionEnterEvent can call back into
        // ActionSelectWorld.
        UIController.GetInstance().LoadWorldInfo(this._info, this._locked, _charmToUnlock, _required, _collected, this);
    }

    /// <summary>
    /// Matches the unlocked layout from SetWorld, but the count is "0/" plus the total (for example
    /// "0/12"). It also turns the new indicator on and hides LockedStar and StarsRequired.
    /// </summary>
    public void Unlock()
    {
        this._locked = false;

        Frame.spriteName = "btn_level_gold";
        Locked.gameObject.SetActive(false);
        LockedStar.enabled = false;

        StarsRequired.enabled = false;
        Stats.SetActive(true);
        TryBuy.SetActive(false);
        Stars.text = "0/" + _starsTotal;

        NewIndicator.gameObject.SetActive(true);
    }

	#region EVENT HANDLERS

	/// <summary>
	/// On event updated handler
	/// </summary>
	private void OnEventTimerUpdated(TimeSpan span)
	{
		// Update time
		string time = String.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", span.Days, span.Hours, span.Minutes, span.Seconds);
		// D2 pads each part to two digits, so 1 day, 2 h, 3 min and 4 s shows "01:02:03:04". 123
		// days prints as "123".
		EventTimeLabel.text = time;
	}

	/// <summary>
	/// On event state changed handler
	/// </summary>
	private void OnEventStateChanged(EventManager.EventState state)
	{
		// Relies on the enum order. States before Finished show the timer. States before Started
		// show the waiting text without the limited-time label.
		if (state < EventManager.EventState.Finished)
		{
			NGUITools.SetActive(this.EventTimeContainer.gameObject, true);
			NGUITools.SetActive(this.EventCompleteContainer.gameObject, false);

			if (state < EventManager.EventState.Started)
			{
				this.EventTimeDescriptionLabel.text = Localization.Get("STR_EVENT_TIME_DESCRIPTION_WAITING");
				NGUITools.SetActive(this.LimitedTime.gameObject, false);
			}
			else
			{
				this.EventTimeDescriptionLabel.text = Localization.Get("STR_EVENT_TIME_DESCRIPTION_START");
				NGUITools.SetActive(this.LimitedTime.gameObject, true);

				// Before the first advertise, a tile whose stars meet the requirement unlocks,
				// scrolls to 0 and opens the info popup. Advertise is called whether or not it
				// unlocked.
				if (false == EventManager.GetInstance().HasAdvertise())
                {
					if (state < EventManager.EventState.Finished)
					{
                       
                        if (EventManager.GetInstance().Event.starsRequired <= Controller.GetInstance().StarsCollected)
                        {
                            Unlock();
                            _parent.SetScrollPosition(0.0f);
                            OnShowInfo();
                        }
					}

					EventManager.GetInstance().Advertise();
				}
			}
		}
		else
		{
			// From Finished on, the complete container replaces the timer and timer updates stop.
			// Removing the handler again in OnDestroy is a no-op.
			NGUITools.SetActive(this.EventTimeContainer.gameObject, false);
			NGUITools.SetActive(this.EventCompleteContainer.gameObject, true);

			// Unregister time event
			EventManager.GetInstance().EventTimer.TimeUpdate -= this.OnEventTimerUpdated;
		}
	}

	#endregion
}
