/*
 * Keeps item counts keyed by TileId and per-name event-token counts, and persists both to
 * PlayerPrefs (one int per item, one JSON string for tokens). Start seeds counts from scVars and
 * then overwrites them with saved values. If nothing was saved, Update waits for the tuning data
 * and applies its defaults once. Energy regenerates through a child CoroutineTimer whose
 * OnTimeComplete adds energy, together with an "energy_timer" timestamp that LoadEnergyTimer uses
 * to catch up on time that passed. A small serializable key/value struct follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public sealed class Inventory : MonoBehaviour
{
    /// <summary>
    /// Items loaded in Start and zeroed in ResetAll. Each PlayerPrefs key is the enum member's name
    /// via ToString, so renaming a TileId member orphans its saved count.
    /// </summary>
    private TileId[] _inventoryItems = {TileId.StopTime, TileId.Score2x, TileId.Dynamite, TileId.Token,TileId.FreeFloat,
    TileId.Token_Purchase,TileId.Token_Reward,TileId.Token_Event,TileId.Premium,TileId.Energy,TileId.Life};

    private Dictionary<TileId, int> _inventory;
    private Dictionary<string, int> _eventTokens;
    /// <summary>
    /// Energy cap used for refills, clamping and timer decisions. It comes from scVars.init_energy
    /// or from SetEventStartEnergy.
    /// </summary>
    private int iStartEnergyAmount;
    /// <summary>
    /// True only when no saved item was found; it keeps Update enabled until the tuning data has
    /// loaded.
    /// </summary>
    private bool bWaitForParse;

    private void Start()
    {
        var go = new GameObject("EnergyTimer");
        go.transform.parent = transform;
        EnergyTimer = go.AddComponent<CoroutineTimer>();
        EnergyTimer.TimeComplete += OnTimeComplete;

        // A missing key falls back to "{}", which yields an empty dictionary.
        _eventTokens = JsonMapper.ToObject<Dictionary<string, int>>(PlayerPrefs.GetString("EventTokens", "{}"));

        _inventory = new Dictionary<TileId, int>();
        iStartEnergyAmount   = scVars.init_energy;
        _inventory.Add(TileId.Premium,   scVars.init_gold);
        _inventory.Add(TileId.Energy,    scVars.init_energy);
        _inventory.Add(TileId.Life,      scVars.init_life);
        _inventory.Add(TileId.Dynamite,  scVars.init_dynamite);
        _inventory.Add(TileId.StopTime,  scVars.init_freeze);
        _inventory.Add(TileId.Score2x,   scVars.init_score);
        _inventory.Add(TileId.FreeFloat, scVars.init_spyglass);

        //ungenau in preview, da Tuning noch nicht eingelesen!
        bWaitForParse=true;

        // Finding even one saved key clears the wait, so players with saved data never get tuning
        // defaults reapplied. Saved items not seeded above are added by the indexer.
        for (var i = 0; i < _inventoryItems.Length; i++)
        {
            var key = _inventoryItems[i].ToString();
            if(PlayerPrefs.HasKey(key))
            {
      				_inventory[_inventoryItems[i]] = PlayerPrefs.GetInt(key);
        			bWaitForParse=false;
	      	}
        }

        // Turns Unity's Update calls on only while waiting for the tuning data.
        enabled=bWaitForParse;
    }

    public CoroutineTimer EnergyTimer { get; private set; }

	public void SetEventStartEnergy (int iOverride)
	{
		// Also writes the global scVars value, so a later tuning pass in Update uses the override
		// as well.
		scVars.init_energy = iOverride;
		iStartEnergyAmount = iOverride;
	}

	public int GetEventStartEnergy ()
	{
		return iStartEnergyAmount;
	}

	public int GetItemCount(TileId item)
    {
        return _inventory.ContainsKey(item) ? _inventory[item] : 0;
    }

    public Dictionary<string, int> GetEventTokens()
    {
        // Returns a copy, so callers' edits do not reach the stored tokens.
        return new Dictionary<string, int>(_eventTokens);
    }

   /// <summary>
   /// Runs once, after scVars.bParseTuningLoaded is set. Energy and life always take the tuned
   /// values; the other items are reset only when current gold is below the tuned gold. The result
   /// is saved and Update is disabled.
   /// </summary>
   void Update()
   {
     //update _inventory[Token_Purchase] when tuning is loaded
     if(bWaitForParse && scVars.bParseTuningLoaded)
     {
       bWaitForParse=false;
			 // reset energy max
			 iStartEnergyAmount   = scVars.init_energy;
			 _inventory[TileId.Energy] = scVars.init_energy;
       _inventory[TileId.Life]   = scVars.init_life;
       if (_inventory[TileId.Premium]<scVars.init_gold)
       {
 			_inventory[TileId.Premium]   = scVars.init_gold;
 			_inventory[TileId.Dynamite]  = scVars.init_dynamite;
 			_inventory[TileId.StopTime]  = scVars.init_freeze;
 			_inventory[TileId.Score2x]   = scVars.init_score;
 			_inventory[TileId.FreeFloat] = scVars.init_spyglass;
			}
       SaveInventory();
       enabled=false;
     }
   }

   public void AddItem (TileId item, int numToAdd)
    {
        // Unknown items are created. numToAdd is added without any clamp, and every call saves at
        // once.
        if (_inventory.ContainsKey(item))
        {
            _inventory[item] += numToAdd;
        } 
        else
        {
            _inventory.Add(item, numToAdd);
        }
      SaveInventory();
    }

    public void AddEventToken (string eventToken, int numToAdd)
    {
        if (_eventTokens.ContainsKey(eventToken))
        {
            _eventTokens[eventToken] += numToAdd;
        }
        else
        {
            _eventTokens.Add(eventToken, numToAdd);
        }

        // Token_Event holds the total of all per-name counts; the AddItem call also saves the
        // token JSON.
        AddItem(TileId.Token_Event, numToAdd);
    }

    /// <summary>
    /// time must be in the same units as energyRefreshTime. Nothing happens while the timer runs;
    /// below the cap, the regeneration missed since the stored timestamp is caught up.
    /// </summary>
    public void LoadEnergyTimer(long time)
    {
        if (!EnergyTimer.IsRunning)
        {
            if (_inventory[TileId.Energy] < iStartEnergyAmount)
            {
                var timeString = PlayerPrefs.GetString("energy_timer", string.Empty);

                if (string.Empty != timeString)
                {
                    var savedTime = Convert.ToInt64(timeString);
                    // A stored timestamp later than now is replaced with now and a full interval
                    // starts.
                    if (savedTime > time)
                    {
                        PlayerPrefs.SetString("energy_timer", time.ToString()); //ungültige Lade/Saveposition! (evtl war Zeiger auf true gestellt!),daher aktuelle Zeit
                        EnergyTimer.Run(EventManager.GetInstance().Event.energyRefreshTime);
                    }
                    else
                    {
                        var diffTime = time - savedTime;
                        if (diffTime <= EventManager.GetInstance().Event.energyRefreshTime)
                        {
                            EnergyTimer.Run(EventManager.GetInstance().Event.energyRefreshTime - diffTime);
                        }
                        else
                        {
                            // Example: refreshTime 300, refreshCount 1, saved 1000, time 1750
                            // gives diff 750 and fillCounter 2. With energy 3 of 5, 3+2 reaches
                            // the cap, so energy fills and the timestamp is deleted. With energy
                            // 1, remain is 150, the stored time becomes 1600, energy becomes 3,
                            // and the timer runs for 150.
                            var fillCounter = diffTime / EventManager.GetInstance().Event.energyRefreshTime;
                            if (_inventory[TileId.Energy] + fillCounter * EventManager.GetInstance().Event.energyRefreshCount >= iStartEnergyAmount)
                            {// max Energy
                                _inventory[TileId.Energy] = iStartEnergyAmount;
                                PlayerPrefs.DeleteKey("energy_timer");
                                SaveInventory();
                            }
                            else
                            {
                                var remainTime = diffTime % EventManager.GetInstance().Event.energyRefreshTime;
                                savedTime += fillCounter * EventManager.GetInstance().Event.energyRefreshTime;

                                AddItem(TileId.Energy, (int)fillCounter * EventManager.GetInstance().Event.energyRefreshCount);

                                EnergyTimer.Run(EventManager.GetInstance().Event.energyRefreshTime - remainTime);
                                PlayerPrefs.SetString("energy_timer", savedTime.ToString());
                            }
                        }
                    }
                }
                else
                {
                    PlayerPrefs.SetString("energy_timer", time.ToString());
                    EnergyTimer.Run(EventManager.GetInstance().Event.energyRefreshTime);
                }
            }
            else
            {
                // At or above the cap no timer is needed, so any stale timestamp is removed.
                PlayerPrefs.DeleteKey("energy_timer");
            }
        }
    }

    public void ConsumeItem (TileId item, int quantity)
    {
        // The item must already be in the dictionary, because -= reads it first. The count is
        // clamped at zero and is not saved here.
        _inventory[item] -= quantity;
        if (0 > _inventory[item]) { _inventory[item] = 0; }

        // Starts the countdown on any energy spend but does not write "energy_timer".
        if (TileId.Energy == item &&
            !EnergyTimer.IsRunning)
        {
            EnergyTimer.Run(EventManager.GetInstance().Event.energyRefreshTime);
        }
  }

    public void ConsumeEventToken (string eventToken, int quantity)
    {
        ConsumeItem(TileId.Token_Event, quantity);
		// eventToken must exist in the dictionary. Token_Event is reduced first in every case, and
		// the name is dropped once its count reaches zero or below.
		if (0 < _eventTokens[eventToken])
		{
        	_eventTokens[eventToken] -= quantity;
			if (0 >= _eventTokens[eventToken]) { _eventTokens.Remove(eventToken); }
		}
    }

    //! Replace all event tokens by SH Tokens
    public void ConvertEventTokens ()
    {
        // count up
        int iConvertedEventTokens = 0;
        // Totals are summed before clearing. Example: {a:3, b:2} zeroes Token_Event and adds 5 to
        // Token.
        foreach (var eventToken in _eventTokens.Keys)
        {
            iConvertedEventTokens += _eventTokens[eventToken];
        }
        // empty containers
        _eventTokens.Clear();
        _inventory[TileId.Token_Event] = 0;

        // add SH tokens
        AddItem (TileId.Token, iConvertedEventTokens);

        SaveInventory();
    }

    public void OnTimeComplete()
    {
        // Each completion adds refreshCount. Below the cap, the timer restarts and the stored
        // timestamp moves forward one interval, so LoadEnergyTimer measures from the latest
        // refill. At or above the cap, energy is clamped to it.
        _inventory[TileId.Energy] += EventManager.GetInstance().Event.energyRefreshCount;

        if (_inventory[TileId.Energy] < iStartEnergyAmount)
        {
            //timer starten, wenn nicht aktiv und max. Energie noch nicht erreicht ist!
            if (!EnergyTimer.IsRunning)
            {
                // With a null default, the timestamp is advanced only when one is stored.
                var timeString = PlayerPrefs.GetString("energy_timer",null);

                if (timeString != null) { 
                    var time = long.Parse(timeString) + EventManager.GetInstance().Event.energyRefreshTime;
                    PlayerPrefs.SetString("energy_timer", time.ToString());
                }

                EnergyTimer.Run(EventManager.GetInstance().Event.energyRefreshTime);
            }
        }
        else
        {  
			_inventory[TileId.Energy] = iStartEnergyAmount;
        }
        //save inventory
        SaveInventory();
    }

	/// <summary>
	/// Sets energy to the cap without saving and without touching the timer.
	/// </summary>
	public void SetEnergyMax()
	{
		//refill Energy (during Lampada)
		_inventory[TileId.Energy] = iStartEnergyAmount;
	}

	public void RefillEnergy()
	{
		// Stops the timer and deletes the timestamp so that LoadEnergyTimer does not replay old
		// regeneration.
		EnergyTimer.Stop();
		_inventory[TileId.Energy] = iStartEnergyAmount;
		PlayerPrefs.DeleteKey("energy_timer");
		SaveInventory();
	}

	/// <summary>
	/// Writes the token JSON and every key in _inventory, then flushes PlayerPrefs to storage.
	/// </summary>
	public void SaveInventory()
	{
		//save tokens
		PlayerPrefs.SetString("EventTokens", JsonMapper.ToJson(_eventTokens));
		//save inventory
		foreach (var item in _inventory.Keys)
		{
			var key = item.ToString();
			PlayerPrefs.SetInt(key, _inventory[item]);
		}
		PlayerPrefs.Save();
	}

    public void ResetAll()
    {
        // Zeroes the listed items and re-seeds seven of them; energy gets the current cap. It does
        // not save or delete "energy_timer".
        EnergyTimer.Stop();
        _eventTokens.Clear();
        for (int i = 0; i < _inventoryItems.Length; i++) { 
            _inventory[_inventoryItems[i]] = 0;
        }

        //factory reset, but keep Etie !
        _inventory[TileId.Premium] = scVars.init_gold;
        _inventory[TileId.Energy]    = iStartEnergyAmount;
        _inventory[TileId.Life]      = scVars.init_life;
        _inventory[TileId.Dynamite]  = scVars.init_dynamite;
        _inventory[TileId.StopTime]  = scVars.init_freeze;
        _inventory[TileId.Score2x]   = scVars.init_score;
        _inventory[TileId.FreeFloat] = scVars.init_spyglass;
    }
}

/// <summary>
/// Serializable pair with an implicit conversion from KeyValuePair, so dictionary entries can be
/// assigned to it directly.
/// </summary>
[Serializable]
public struct sKeyValuePair<K, V>
{
    public K Key;
    public V Value;

    public static implicit operator sKeyValuePair<K, V>(KeyValuePair<K, V> kvp)
    {
        return new sKeyValuePair<K, V>
        {
            Key = kvp.Key,
            Value = kvp.Value
        };
    }
}
