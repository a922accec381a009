using UnityEngine;

/// <summary>
/// World select screen: one tile a cave in a scrolling strip, the event's tile first while an
/// event is shown. A tile enters its cave through ActionWorldSelect. The scroll position is kept in
/// PlayerPrefs ("WorldSelectOffset", 0 = the start of the strip) for the next visit.
/// </summary>
public sealed class ScreenWorldSelect : ScreenBase
{
    private const string PrefKey_Offset = "WorldSelectOffset";
    private const string EventCave = "EventDungeon";

    public UIGrid ScrollContent;
    public UIScrollView ScrollView;
    public UIScrollBar Scroller;
    /// <summary>
    /// The game's own popup for a reminder that came due since the last start; its yes button goes to
    /// a screen through this screen's actions.
    /// </summary>
    public scNotification Notification;

    private bool bLockInput = false;

    void Start()
    {
        WorldsInfo worlds = WorldsInfo.Load();
        GameObject prefab = (GameObject)Resources.Load("UI/Prefabs/World Container", typeof(GameObject));
        JoystickNav lastNav = null;

        EventManager events = EventManager.GetInstance();
        if (scVars.bShowEvents && events != null)
        {
            // The event and its phase come from the server, so its tile is added once they are in.
            events.Refresh(time => AddEventPanel(worlds, events));
        }

        for (int i = 0; i < worlds.caves.Length; i++)
        {
            CaveInfo cave = worlds.caves[i];
            if (cave.name == EventCave || CaveInfo.IsDevOnly(cave.type))
            {
                continue;
            }

            GameObject panel = NGUITools.AddChild(ScrollContent.gameObject, prefab);
            WorldPanel worldPanel = panel.GetComponent<WorldPanel>();
            worldPanel.SetParent(this);
            // A paid cave not bought yet shows its try/buy tile.
            bool purchased = !CaveInfo.IsPaidUnlock(cave.type) || WorldsInfo.IsPurchased(cave.name);
            int starsWon;
            int starsTotal;
            CountStars(cave.name, out starsWon, out starsTotal);
            worldPanel.SetWorld(cave, worlds.IsLocked(cave.name), purchased, starsWon, starsTotal);
            lastNav = LinkNav(panel, lastNav);
        }

        ScrollContent.Reposition();
        ScrollView.ResetPosition();
        Scroller.value = PlayerPrefs.GetFloat(PrefKey_Offset, 0.0f);

        // The title asks for a fade in once it moves on to this screen.
        if (scVars.bFadeInOnWorldSelect)
        {
            scVars.bFadeInOnWorldSelect = false;
            UIController.GetInstance().FadeFromBlack();
        }

        InputCtrl.backPressedEvent += ActionBack;

        // Shows only when a reminder is due.
        Notification.ShowNotification(true);
    }

    /// <summary>
    /// The event's tile, first in the strip, while the event is shown.
    /// </summary>
    private void AddEventPanel(WorldsInfo worlds, EventManager events)
    {
        CaveInfo eventCave = worlds.GetCaveInfo(EventCave);
        if (!this || eventCave == null || events.Event == null || !events.IsEventActive)
        {
            return;
        }
        GameObject eventPrefab = (GameObject)Resources.Load("UI/Prefabs/Event - World Container", typeof(GameObject));
        GameObject panel = NGUITools.AddChild(ScrollContent.gameObject, eventPrefab);
        panel.transform.SetAsFirstSibling();
        EventWorldPanel eventPanel = panel.GetComponent<EventWorldPanel>();
        eventPanel.SetParent(this);
        int starsWon;
        int starsTotal;
        CountStars(EventCave, out starsWon, out starsTotal);
        eventPanel.SetWorld(eventCave, events.IsEventLocked, true, starsWon, starsTotal);
        ScrollContent.Reposition();
    }

    /// <summary>
    /// Links the tile's focus node to the one before it; the first tile gets the focus.
    /// </summary>
    private JoystickNav LinkNav(GameObject panel, JoystickNav previous)
    {
        JoystickNav nav = panel.GetComponent<JoystickNav>();
        if (nav == null)
        {
            return previous;
        }
        if (previous == null)
        {
            nav.Activate();
        }
        else
        {
            nav.Left = previous;
            previous.Right = nav;
        }
        return nav;
    }

    /// <summary>
    /// Stars won in the cave's levels, and 3 a level in all.
    /// </summary>
    private void CountStars(string cave, out int starsWon, out int starsTotal)
    {
        starsWon = 0;
        starsTotal = 0;
        LevelFlow flow = LevelFlow.Load(cave);
        if (flow == null)
        {
            return;
        }
        for (int i = 0; i < flow.GetNumLevels(); i++)
        {
            starsWon += flow.GetNumStars(i);
        }
        starsTotal = flow.GetNumLevels() * 3;
    }

    /// <summary>
    /// Enters the cave: its levels become the current level flow and the level select follows.
    /// </summary>
    public void ActionWorldSelect(string cave, string world)
    {
        if (!bLockInput)
        {
            bLockInput = true;
            PlayerPrefs.SetFloat(PrefKey_Offset, Scroller.value);
            GetController().SetLevelFlow(cave, world);
            CleanupAndMoveForward(string.Empty);
        }
    }

    /// <param name="offset">0 is the start of the strip, 1 its end.</param>
    public void SetScrollPosition(float offset)
    {
        Scroller.value = offset;
        PlayerPrefs.SetFloat(PrefKey_Offset, offset);
    }

    public void ActionBack()
    {
        if (!bLockInput)
        {
            bLockInput = true;
            InputCtrl.backPressedEvent -= ActionBack;
            MoveBackward();
        }
    }

    public void ActionOptions()
    {
        ActionMenu("options");
    }

    public void ActionCharacter()
    {
        ActionMenu("character");
    }

    public void ActionGacha()
    {
        ActionMenu("gacha");
    }

    public void ActionStore()
    {
        ActionMenu("store");
    }

    public void ActionStats()
    {
        ActionMenu("stats");
    }

    public void ActionVideo()
    {
        ActionMenu("video");
    }

    public void ActionSpinner()
    {
        ActionMenu("spinner");
    }

    /// <summary>
    /// The side screens come back here, so the scroll position is kept for that return.
    /// </summary>
    private void ActionMenu(string whereTo)
    {
        if (!bLockInput)
        {
            bLockInput = true;
            PlayerPrefs.SetFloat(PrefKey_Offset, Scroller.value);
            CleanupAndMoveForward(whereTo);
        }
    }

    private void CleanupAndMoveForward(string whereTo)
    {
        InputCtrl.backPressedEvent -= ActionBack;
        MoveForward(whereTo);
    }

    void OnDestroy()
    {
        InputCtrl.backPressedEvent -= ActionBack;
    }
}
