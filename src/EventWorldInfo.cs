/*
 * Runs the popup that describes the current event and offers to enter it or close it. SetWorld
 * keeps the panel that opened it, takes back-button and window focus, loads the character picture
 * and the localized texts, and then follows EventManager state changes. The button's action
 * depends on the state. ActionEnterEvent is wired only while the event has started, and
 * ActionClosePopup is wired otherwise and to the back button. Both actions release focus, drop the
 * back handler and ask UIController to unload the popup. Entering then either selects the world on
 * the panel or warns that stars are missing.
 */
using System;
using UnityEngine;

public sealed class EventWorldInfo : MonoBehaviour, IWorldInfo
{
    // LABELS
    public UILabel MessageWithButton;
    public UILabel Title;
    public UILabel UnlockNowText;

    // IMAGES
    public UITexture Character;
    public UISprite UnlockNow;

    // BUTTONS
    public ButtonPopup UnlockNowButton;
    
    // REFERENCES
    private CaveInfo _info;
    /// <summary>
    /// The panel that opened this popup. ActionEnterEvent calls its ActionSelectWorld when enough
    /// stars are collected.
    /// </summary>
    private IWorldPanel _target;

    public void SetWorld(CaveInfo info, bool locked, string charmToUnlock, int required, int collected, IWorldPanel target)
    {
        // SetWorld has to run before any button action, because both actions rely on the handlers
        // and the _target set here.
        _target = target;

        // Store information
        _info = info;

        EventManager manager = EventManager.GetInstance();
        if (null != manager && manager.Event != null)
        {
			// Cancel back button
			InputCtrl.backPressedEvent += this.ActionClosePopup;
			// The focus push and the back-button subscription are paired with the pop and
			// unsubscribe done in ActionEnterEvent and ActionClosePopup.
			InputCtrl.PushWindowFocus(transform);

			// Character image
			if (_info.charImage != null)
			{
				// The path is built from charImage, so charImage "Hero" loads
				// "DE_Default/Tutorial/UD/Hero".
				string location = "DE_Default/Tutorial/UD/" + _info.charImage;
				Texture2D texture = (Texture2D)Resources.Load(location, typeof(Texture2D));
				this.Character.mainTexture = texture;
			}

			// Localize texts
			this.Title.text = Localization.Get(manager.Event.name);
			// The localized event name fills the placeholder in the localized message format.
			this.MessageWithButton.text = String.Format(Localization.Get("STR_EVENT_WORLD_INFO"), Localization.Get(manager.Event.name));

			// Event state
			OnEventStateChanged(manager.State);
			manager.StateChange += OnEventStateChanged;
        }
        else
        {
            // With no manager or no event, the popup removes itself without registering focus or
            // the back handler.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Unloads whatever texture the Character widget holds, which is the one SetWorld loaded.
    /// </summary>
    void OnDestroy()
    {
        if(null != Character.mainTexture)
        {
            Resources.UnloadAsset(Character.mainTexture);
        }
    }

    public void ActionEnterEvent()
    {
		InputCtrl.PopWindowFocus(transform);
		InputCtrl.backPressedEvent -= this.ActionClosePopup;
        UIController.GetInstance().UnloadWorldInfo();

        if (null != EventManager.GetInstance())
        {
            EventManager.GetInstance().StateChange -= OnEventStateChanged;
            // With 30 stars required and 30 collected, the world is selected. With 25 collected,
            // the warning gets 25 as {0} and 30 as {1}.
            if(EventManager.GetInstance().Event.starsRequired <= Controller.GetInstance().StarsCollected)
            {
                _target.ActionSelectWorld();
            }
            else
            {
                // Show popup screen
                string message = String.Format(Localization.Get("STR_EVENT_STARS_WARNING_MESSAGE"), Controller.GetInstance().StarsCollected, EventManager.GetInstance().Event.starsRequired);
                UIController.GetInstance().LoadNetworkPopup(Localization.Get("STR_EVENT_STARS_WARNING_TITLE"), message, Localization.Get("STR_OK"), null, null, false);
            }
        }
    }

    /// <summary>
    /// Removes the StateChange handler only when a manager exists. Focus and the back handler are
    /// always released.
    /// </summary>
    public void ActionClosePopup()
    {
        if (null != EventManager.GetInstance())
        {
            EventManager.GetInstance().StateChange -= OnEventStateChanged;
        }
        InputCtrl.PopWindowFocus(transform);
        InputCtrl.backPressedEvent -= this.ActionClosePopup;
        UIController.GetInstance().UnloadWorldInfo();
    }

	private void OnEventStateChanged(EventManager.EventState state)
	{
		// Switches on the manager's current State. Each case sets the label, the button colour and
		// the method name for both the button and JoystickNav, so touch and joystick call the same
		// action.
		switch (EventManager.GetInstance().State)
		{
			case EventManager.EventState.Waiting:
                UnlockNowText.text = Localization.Get("STR_COMING_SOON");
				UnlockNowButton.SetType(ButtonPopup.ButtonType.BLACK);
				UnlockNowButton.SetFunctionName("ActionClosePopup");
				UnlockNowButton.GetComponent<JoystickNav>().ParentMethod = "ActionClosePopup";
				break;
			case EventManager.EventState.Started:
                UnlockNowText.text = Localization.Get("STR_PLAY_NOW");
				UnlockNowButton.SetType(ButtonPopup.ButtonType.GOLD);
				UnlockNowButton.SetFunctionName("ActionEnterEvent");
                UnlockNowButton.GetComponent<JoystickNav>().ParentMethod = "ActionEnterEvent";
				break;
			case EventManager.EventState.Finished:
                UnlockNowText.text = Localization.Get("STR_EVENT_COMPLETE");
				UnlockNowButton.SetType(ButtonPopup.ButtonType.BLACK);
				UnlockNowButton.SetFunctionName("ActionClosePopup");
				UnlockNowButton.GetComponent<JoystickNav>().ParentMethod = "ActionClosePopup";
				break;
			case EventManager.EventState.Cleaned:
                UnlockNowText.text = Localization.Get("STR_EVENT_COMPLETE");
				UnlockNowButton.SetType(ButtonPopup.ButtonType.BLACK);
				UnlockNowButton.SetFunctionName("ActionClosePopup");
                UnlockNowButton.GetComponent<JoystickNav>().ParentMethod = "ActionClosePopup";
				break;
		}
	}
}
