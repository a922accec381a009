using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LitJson;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The event dungeon (job 24), served by the game server's stand-in on a free port.</summary>
public class EventTests : IDisposable
{
    /// <summary>
    /// Picked once for the class, so every test instance shares this port; FreePort only shows it
    /// was free at the moment it checked.
    /// </summary>
    static readonly string Port = FreePort();
    /// <summary>
    /// A new GUID name for each test instance, so no test reads another's events file.
    /// </summary>
    readonly string _events = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + ".json");

    public EventTests()
    {
        Settings.Set("GAME_SERVER_PORT", Port);
        Settings.Set("GAME_EVENTS", _events);
        Settings.Set("GAME_ONLINE", "1");
        Directory.CreateDirectory(Path.GetDirectoryName(_events));
    }

    public void Dispose()
    {
        // An empty value stays in Settings and makes Get return the fallback without reading the
        // environment, so these names are masked from environment variables too.
        foreach (string name in new[] { "GAME_SERVER_PORT", "GAME_EVENTS", "GAME_ONLINE", "GAME_SERVER", "GAME_PARSE" })
            Settings.Set(name, "");
    }

    [Fact]
    public void TheEventTileLeadsToItsLevelsWhereALaunchSpendsEnergyGivenBackWhenOffline()
    {
        // Started an hour ago and ending in 24 hours, which is why the countdown text below begins
        // 00:23:59: a moment after boot.
        Serve(start: -1, end: 24, clean: 25);
        // The backend's tuning row shows the event tile.
        Settings.Set("GAME_PARSE", Directory.CreateDirectory(Path.ChangeExtension(_events, null)).FullName);
        ServiceTests.Table("tune", ServiceTests.Tune("A", 0, true) + "," + ServiceTests.Tune("B", 0, true));
        TestGame.Boot();
        string world = TestGame.Do("wait 3", "press Return", "wait 3", "show");
        Assert.Contains("\"Event ends in\"", world);
        Assert.Contains("Count \"00:23:59:", world);
        Assert.Contains("\"Play now\"", world);

        TestGame.Do("click Event - WorldInfo(Clone)/UnlockNow", "wait 1.5", "click Tutorial/Close", "click Event - Level Container(Clone)", "wait 0.5");
        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        Assert.Equal(UIController.State.InLevelSelect, UIController.GetInstance().currentState);
        // One below the maxEnergy of 5 that Serve sends, both in the inventory and in the saved
        // prefs.
        Assert.Equal(4, inventory.GetItemCount(TileId.Energy));
        Assert.Equal(4, PlayerPrefs.GetInt("Energy"));
        Assert.True(inventory.EnergyTimer.IsRunning);
        Assert.NotEqual("", PlayerPrefs.GetString("energy_timer", ""));

        Settings.Set("GAME_ONLINE", "0");
        Assert.Contains("Event Network Popup(Clone)", TestGame.Do("wait 1.5", "show"));
        Assert.Equal(5, inventory.GetItemCount(TileId.Energy));
        Settings.Set("GAME_ONLINE", "1");
        TestGame.Do("click Event Network Popup(Clone)/OK", "wait 1.5");
        Assert.Equal(UIController.State.InWorldSelect, UIController.GetInstance().currentState);

        // Offline again while a failed request's popup shows: the launch's energy still comes back.
        TestGame.Do("click Event - World Container(Clone)/Frame", "wait 0.5", "click Event - Level Container(Clone)");
        Assert.Equal(4, inventory.GetItemCount(TileId.Energy));
        Settings.Set("GAME_ONLINE", "0");
        // Raises the failed-request popup directly, so the energy return is checked while that
        // popup is open.
        UIController.GetInstance().OnNetworkError("network", null);
        TestGame.Do("wait 1.5");
        Assert.Equal(5, inventory.GetItemCount(TileId.Energy));

        // An event that needs more stars than the player has is locked: its tile opens the info popup.
        Serve(start: -1, end: 24, clean: 25, stars: 1);
        Settings.Set("GAME_ONLINE", "1");
        TestGame.Do("click Gen Popup(Clone)/Yes", "wait 1.5", "click Event - World Container(Clone)/Frame", "wait 0.5");
        Assert.Equal(UIController.State.InWorldSelect, UIController.GetInstance().currentState);
        Assert.NotNull(GameObject.Find("Event - WorldInfo(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEventsPhaseFollowsItsTimesAndIsToldOnlyWhenItChanges()
    {
        TestGame.Boot();
        TestGame.Do("wait 1");
        EventManager events = EventManager.GetInstance();
        var told = new List<EventManager.EventState>();
        events.StateChange += told.Add;

        // Start two hours ahead: Waiting and locked, and the timer counts to the start, between
        // 119 and 120 minutes since a little time passes before the check.
        Refresh(start: 2, end: 3, clean: 4);
        Assert.Equal(EventManager.EventState.Waiting, events.State);
        Assert.True(events.IsEventLocked);
        Assert.InRange(events.EventTimer.TimeLeft.TotalMinutes, 119, 120);
        // The same times served twice; the told list below holds Started once, so an unchanged
        // phase raises no StateChange.
        Refresh(start: -1, end: 3, clean: 4);
        Refresh(start: -1, end: 3, clean: 4);
        Assert.Equal(EventManager.EventState.Started, events.State);
        Assert.False(events.IsEventLocked);
        Assert.True(events.IsEventActive);
        Assert.InRange(events.EventTimer.TimeLeft.TotalMinutes, 179, 180);
        Refresh(start: -2, end: -1, clean: 1);
        Assert.Equal(EventManager.EventState.Finished, events.State);
        Assert.False(events.IsEventLocked);
        // Mastered before the cleanup, so the check after Cleaned shows that the phase change
        // drops it.
        events.Master("EV_01");
        Refresh(start: -3, end: -2, clean: -1);
        Assert.Equal(EventManager.EventState.Cleaned, events.State);
        Assert.True(events.IsEventLocked);
        Assert.False(events.IsEventActive);
        Assert.False(events.HasMastered("EV_01"));
        Assert.Equal(new[] { EventManager.EventState.Waiting, EventManager.EventState.Started,
            EventManager.EventState.Finished, EventManager.EventState.Cleaned }, told);

        // Started an hour ago but displayed only an hour from now, so the event is not active.
        Refresh(start: -1, end: 3, clean: 4, display: 1);
        Assert.False(events.IsEventActive);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EnergyRefillsOneAFiveMinutesOfServerTimeUpToTheEventsMaximum()
    {
        TestGame.Boot();
        TestGame.Do("wait 1");
        long now = Refresh(start: -1, end: 3, clean: 4);
        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        // Times are milliseconds: one minute is 60000, and the served energyRefreshTime of 300000
        // is five minutes.
        const long minutes = 60000;

        inventory.ConsumeItem(TileId.Energy, 3);
        inventory.EnergyTimer.Stop();
        PlayerPrefs.SetString("energy_timer", (now - 12 * minutes).ToString());
        // From 5, consuming 3 leaves 2; a timer saved 12 minutes ago holds two five-minute
        // refills, giving 4, and the saved time moves ahead 10 minutes to now minus 2, leaving 3
        // minutes to the next refill.
        inventory.LoadEnergyTimer(now);
        Assert.Equal(4, inventory.GetItemCount(TileId.Energy));
        Assert.Equal((now - 2 * minutes).ToString(), PlayerPrefs.GetString("energy_timer"));
        Assert.InRange(inventory.EnergyTimer.TimeLeft.TotalMinutes, 2.9, 3);

        inventory.OnTimeComplete();
        Assert.Equal(5, inventory.GetItemCount(TileId.Energy));

        inventory.ConsumeItem(TileId.Energy, 2);
        inventory.EnergyTimer.Stop();
        // A saved time one minute in the future gives no refill; it is pulled back to now and the
        // next refill is a full five minutes away.
        PlayerPrefs.SetString("energy_timer", (now + minutes).ToString());
        inventory.LoadEnergyTimer(now);
        Assert.Equal(3, inventory.GetItemCount(TileId.Energy));
        Assert.Equal(now.ToString(), PlayerPrefs.GetString("energy_timer"));
        Assert.InRange(inventory.EnergyTimer.TimeLeft.TotalMinutes, 4.9, 5);

        inventory.EnergyTimer.Stop();
        // An hour later would give 12 refills; the count stops at maxEnergy 5 and the saved timer
        // is deleted.
        inventory.LoadEnergyTimer(now + 60 * minutes);
        Assert.Equal(5, inventory.GetItemCount(TileId.Energy));
        Assert.False(PlayerPrefs.HasKey("energy_timer"));

        // Two energy a refill: two refills from 2 stop at the maximum.
        EventManager.GetInstance().Event.energyRefreshCount = 2;
        inventory.ConsumeItem(TileId.Energy, 3);
        inventory.EnergyTimer.Stop();
        PlayerPrefs.SetString("energy_timer", (now - 12 * minutes).ToString());
        // From 5 - 3 = 2, two refills of 2 would make 6, held at 5.
        inventory.LoadEnergyTimer(now);
        Assert.Equal(5, inventory.GetItemCount(TileId.Energy));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MasteryGivesALevelsOwnPrizeOnceAnEventAndItsChestOpensOnTheServer()
    {
        TestGame.Boot();
        TestGame.Do("wait 1");
        Refresh(start: -1, end: 3, clean: 4);
        EventManager events = EventManager.GetInstance();

        Assert.False(events.HasMastered("EV_02"));
        // EV_02 has its own row in Serve's levelTable, giving ev_master2; EV_01 has none, so it
        // gets the @default row's ev_mastery.
        Assert.Equal("ev_master2", events.Master("EV_02"));
        Assert.Equal("ev_mastery", events.Master("EV_01"));
        Assert.True(events.HasMastered("EV_02"));
        // A refresh of the same event id keeps mastery; a different id ("next") starts it over.
        Refresh(start: -1, end: 3, clean: 4);
        Assert.True(events.HasMastered("EV_02"));
        Refresh(start: -1, end: 3, clean: 4, id: "next");
        Assert.False(events.HasMastered("EV_02"));

        MysteryBox.CharmInfo[] prizes = null;
        // The loop waits in 0.1 steps, at most 50 times, for the callback; Serve's box ev_master2
        // lists Charm_TreasureMap with amount 2, matching the two entries expected.
        GachaManager.GetInstance().OpenEventBox("ev_master2", p => prizes = p);
        for (int i = 0; i < 50 && prizes == null; i++)
            TestGame.Do("wait 0.1");
        Assert.Equal(new[] { "Charm_TreasureMap", "Charm_TreasureMap" }, Array.ConvertAll(prizes, p => p.ID));
        Assert.Equal(2, GachaManager.GetInstance().GetCharmsCollected("Charm_TreasureMap"));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>Serves an event whose times are the given hours from now and has the game refresh it (waiting for
    /// the answer); the server's time.</summary>
    long Refresh(double start, double end, double clean, double display = -1, string id = "dig")
    {
        Serve(start, end, clean, display, id);
        long time = 0;
        EventManager.GetInstance().Refresh(t => time = t);
        for (int i = 0; i < 50 && time == 0; i++)
            TestGame.Do("wait 0.1");
        Assert.NotEqual(0, time);
        return time;
    }

    void Serve(double start, double end, double clean, double display = -1, string id = "dig", int stars = 0)
    {
        // Each time is UTC now plus the given hours in round-trip ISO 8601 form; negative hours
        // lie in the past.
        Func<double, string> at = hours => DateTime.UtcNow.AddHours(hours).ToString("o");
        Func<string, Dictionary<string, object>> level = mastery => new Dictionary<string, object> {
            { "grindChance", 1.0 }, { "prizeChance", 0.0 }, { "prizeMastery", mastery }, { "prizeTable", new object[0] },
            { "grindTable", new[] { new Dictionary<string, object> { { "id", "ev_chest" }, { "weight", 1 } } } } };
        var item = new Dictionary<string, object> {
            { "id", id }, { "enabled", true }, { "name", "Dig" }, { "displayTime", at(display) }, { "startTime", at(start) },
            { "endTime", at(end) }, { "cleanTime", at(clean) }, { "starsRequired", stars }, { "restartEnergyRequired", 1 },
            { "refillGoldRequired", 10 }, { "continueGoldRequired", 5 }, { "maxEnergy", 5 }, { "energyRefreshTime", 300000 },
            { "energyRefreshCount", 1 }, { "items", new Dictionary<string, object> { { "Charm_TreasureMap", 3 } } },
            { "levelTable", new Dictionary<string, object> { { "@default", level("ev_mastery") }, { "EV_02", level("ev_master2") } } } };
        var boxes = new Dictionary<string, object> { { "ev_master2", new Dictionary<string, object> {
            { "items", new[] { new Dictionary<string, object> { { "item", "Charm_TreasureMap" }, { "amount", 2 } } } } } } };
        File.WriteAllText(_events, JsonMapper.ToJson(new Dictionary<string, object> { { "event", item }, { "boxes", boxes } }));
    }

    static string FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port.ToString();
    }
}
