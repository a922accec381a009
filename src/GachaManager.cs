/*
 * Opens mystery boxes. On Start it fills per-box-type percentage tables from a comma-separated
 * config string and loads the charm catalogue through MysteryBox.Load. OpenBox rolls a rarity
 * whose payout sets the number of prizes, draws each prize from a weight table built over the
 * catalogue, and credits charms to PlayerPrefs counters or power-ups and currency to the
 * Inventory. OpenEventBox instead sends the player's event collection to the server and credits
 * whatever the server returns. Charm progress is stored only as PlayerPrefs integers keyed by
 * charm ID, and every catalogue method needs Start to have run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

[System.SerializableAttribute]
public class GachaManager : MonoBehaviour
{
	[System.Flags]
	public enum Rarity : uint
	{
		COMMON = 0u,
		SPECIAL = 1u,
		RARE = 2u,
		LEGENDARY = 4u,
	};
	/// <summary>
	/// The payout is the number of prizes a box of that rarity contains; OpenBox reads it through
	/// _rarityPayout.
	/// </summary>
	public const int COMMON_PAYOUT = 1;
	public const int SPECIAL_PAYOUT = 2;
	public const int RARE_PAYOUT = 3;
	public const int LEGENDARY_PAYOUT = 10;
	
	/// <summary>
	/// Each table has three columns picked by box type: 1 for Token_Reward, 2 for Token_Purchase,
	/// and 0 for any other token. DetermineRarity and DeterminePrize use the same mapping. Start
	/// overwrites every column.
	/// </summary>
	float[] COMMON_PERCENTAGE = {62f, 85f, 47f};
	float[] SPECIAL_PERCENTAGE = {23f, 10f, 30f};
	float[] RARE_PERCENTAGE = {10f, 4f, 15f};
	float[] LEGENDARY_PERCENTAGE = {5f, 1f, 8f};
	/// <summary>
	/// These columns give the chance, out of a roll from 1 to 99, that a single prize is forced to
	/// be a power-up or currency instead of a charm.
	/// </summary>
	float[] POWERUP_PERCENTAGE = {13f, 0f, 18f};
	float[] CURRENCY_PERCENTAGE = {22f, 0f, 28f};

	MysteryBox _mysteryBox;
	Dictionary<Rarity, int> _rarityPayout;

	static GachaManager _instance;
	
	protected GachaManager() {}

	public static GachaManager GetInstance()
	{
		return _instance;
	}
	
	protected void Awake()
	{
		if((_instance != null)&&(_instance != this))
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		_instance = this;
	}

	// Use this for initialization
	void Start () {
		//parse food chance from string from the gatcha comma separated list
		string[] gachaRewards = scVars.sGatchaRewards.Split(',');
		
		//COMMON REWARDS
		COMMON_PERCENTAGE[0] = float.Parse (gachaRewards[0]);
		// The config string must hold at least 18 numbers, three per table, in the order common,
		// special, rare, legendary, power-up, currency, each triple following the column order.
		// Fewer entries or non-numeric text throw here, leaving the payout map and catalogue
		// unset.
		COMMON_PERCENTAGE[1] = float.Parse (gachaRewards[1]);
		COMMON_PERCENTAGE[2] = float.Parse (gachaRewards[2]);
		
		//SPECIAL REWARDS
		SPECIAL_PERCENTAGE[0] = float.Parse (gachaRewards[3]);
		SPECIAL_PERCENTAGE[1] = float.Parse (gachaRewards[4]);
		SPECIAL_PERCENTAGE[2] = float.Parse (gachaRewards[5]);
		
		//RARE REWARDS
		RARE_PERCENTAGE[0] = float.Parse (gachaRewards[6]);
		RARE_PERCENTAGE[1] = float.Parse (gachaRewards[7]);
		RARE_PERCENTAGE[2] = float.Parse (gachaRewards[8]);
		
		//EPIC/LENGENDARY REWARDS
		LEGENDARY_PERCENTAGE[0] = float.Parse (gachaRewards[9]);
		LEGENDARY_PERCENTAGE[1] = float.Parse (gachaRewards[10]);
		LEGENDARY_PERCENTAGE[2] = float.Parse (gachaRewards[11]);
		
		//POWERUP SPECIFIC
		POWERUP_PERCENTAGE[0] = float.Parse (gachaRewards[12]);
		POWERUP_PERCENTAGE[1] = float.Parse (gachaRewards[13]);
		POWERUP_PERCENTAGE[2] = float.Parse (gachaRewards[14]);
		
		//CURRENCY BOX
		CURRENCY_PERCENTAGE[0] = float.Parse (gachaRewards[15]);
		CURRENCY_PERCENTAGE[1] = float.Parse (gachaRewards[16]);
		CURRENCY_PERCENTAGE[2] = float.Parse (gachaRewards[17]);

		_rarityPayout = new Dictionary<Rarity, int>();
		_rarityPayout[Rarity.COMMON] = COMMON_PAYOUT;
		_rarityPayout[Rarity.SPECIAL] = SPECIAL_PAYOUT;
		_rarityPayout[Rarity.RARE] = RARE_PAYOUT;
		_rarityPayout[Rarity.LEGENDARY] = LEGENDARY_PAYOUT;
		
		// The catalogue is needed by every lookup below, so none of them work before Start.
		_mysteryBox = MysteryBox.Load();
	}

	/// <summary>
	/// Event tokens count only while connected, matching the rule TokenToConsume uses.
	/// </summary>
	public int TotalTokens ()
	{
		int total = 0;
		Inventory inventory = GameObject.Find ("/Inventory").GetComponent<Inventory> ();
		total += inventory.GetItemCount (TileId.Token);
		total += inventory.GetItemCount (TileId.Token_Reward);
		total += inventory.GetItemCount (TileId.Token_Purchase);
		if (scNetConnetced.GetState())
		{
			total += inventory.GetItemCount (TileId.Token_Event);
		}
		return total;
	}

	/// <summary>
	/// Falls back to plain Token even when its count is zero, so callers must check TotalTokens
	/// before consuming.
	/// </summary>
	public TileId TokenToConsume ()
	{
		// Event token -> purchased token -> rewarded token.
		Inventory inventory = GameObject.Find ("/Inventory").GetComponent<Inventory> ();
		if ((inventory.GetItemCount (TileId.Token_Event) > 0) && scNetConnetced.GetState ()) {
			return TileId.Token_Event;
		} else if (inventory.GetItemCount (TileId.Token_Purchase) > 0) {
			return TileId.Token_Purchase;
		} else if (inventory.GetItemCount (TileId.Token_Reward) > 0) {
			return TileId.Token_Reward;
		} else {
			return TileId.Token;
		}
	}

    /// <summary>
    /// Returns the first key the dictionary enumerates, or an empty string when there are no event
    /// tokens.
    /// </summary>
    public string EventTokenToConsume ()
    {
        string eventTokenId = string.Empty;
        Dictionary<string, int> eventTokens = GameObject.Find("/Inventory").GetComponent<Inventory>().GetEventTokens();
        foreach (string key in eventTokens.Keys) {
            eventTokenId = key;
            // Just handle 1.
            break;
        }
        return eventTokenId;
    }

    /// <summary>
    /// Walks cumulative thresholds. With column 0 at 62, 23, 10, 5: r from 0 to 62 gives COMMON, up
    /// to 85 SPECIAL, up to 95 RARE, and anything higher LEGENDARY; r = 90 gives RARE. LEGENDARY
    /// takes the whole remainder regardless of its own percentage.
    /// </summary>
    public Rarity DetermineRarity(TileId boxType)
	{
		int boxIndex = (boxType == TileId.Token_Purchase) ? 2 : ((boxType == TileId.Token_Reward) ? 1 : 0);
		float r = UnityEngine.Random.Range (0f, 100f);

		float seg = COMMON_PERCENTAGE[boxIndex];
		if (r <= seg) {
			return Rarity.COMMON;
		}
		seg += SPECIAL_PERCENTAGE[boxIndex];
		if (r <= seg) {
			return Rarity.SPECIAL;
		}
		seg += RARE_PERCENTAGE[boxIndex];
		if (r <= seg) {
			return Rarity.RARE;
		}
		seg += LEGENDARY_PERCENTAGE[boxIndex];

		return Rarity.LEGENDARY;
	}

	/// <summary>
	/// Sums the copies still obtainable for each non-dev, non-power-up entry, counting only entries
	/// whose collected count is below totalAvailable. DeterminePrize forces a power-up when this
	/// reaches zero.
	/// </summary>
	public int CharmInventoryAvailable()
	{
		int totalAvailable = 0;
		for (int i = 0; i < _mysteryBox.charms.Length; ++i)
		{
			MysteryBox.CharmInfo charmInfo = _mysteryBox.charms [i];

            if (MysteryBox.IsDevOnly((int)charmInfo.type) == true)
            {
                // Skip all dev-only charms.
                continue;
            }

            if (((charmInfo.type) & MysteryBox.BoxAttribute.POWERUP) == 0 && 
			    charmInfo.totalAvailable > GetCharmsCollected(charmInfo.ID))
			{
				totalAvailable += charmInfo.totalAvailable - GetCharmsCollected(charmInfo.ID);
			}			
		}
		return totalAvailable;
	}

	/// <summary>
	/// Each prize is routed by the first attribute it has, in the order CHARM, POWERUP, CURRENCY.
	/// For the last two, the reward string must name a TileId or Enum.Parse throws. Every currency
	/// prize counts as one unit of "Gold" for analytics, and the callback runs synchronously.
	/// </summary>
	public void OpenBox(TileId boxType, Action<MysteryBox.CharmInfo[]> callback)
	{
		int totalGoldEarned = 0;
		Rarity rarity = DetermineRarity(boxType);
		int rarityCount = _rarityPayout [rarity];
		MysteryBox.CharmInfo[] prizes = new MysteryBox.CharmInfo[rarityCount];
		Inventory inventory = GameObject.Find ("/Inventory").GetComponent<Inventory> ();
		for (int i = 0; i < rarityCount; ++i) {

			prizes [i] = DeterminePrize(rarity, boxType);

			// Check if the prize is a charm...
			if ((prizes [i].type & MysteryBox.BoxAttribute.CHARM) != 0) {
				CollectCharm (prizes [i].ID);
                // If it's not a charm, check if it's a power up...
            } else if ((prizes[i].type & MysteryBox.BoxAttribute.POWERUP) != 0) {
                TileId tileId = (TileId)Enum.Parse(typeof(TileId), prizes[i].reward);

				inventory.AddItem ( tileId, 1);
                // If it's not a power up, check if it's currency...
            }
            else if ((prizes[i].type & MysteryBox.BoxAttribute.CURRENCY) != 0) {
                TileId tileId = (TileId)Enum.Parse(typeof(TileId), prizes[i].reward);

                inventory.AddItem( tileId, 1);
                totalGoldEarned++;
            }
		}
        if (totalGoldEarned > 0)
        {
            scGameAnalytics.GAnaResourceAdd("Gold", totalGoldEarned, "Gatcha");
        }

		callback(prizes);
	}

	// Detailed accounting in order to debit the player fairly on Rest/Cloud.

	public class PlayerEventInfo {
		public Dictionary<string,int> items;
		public List<string> sets;
	}

	public class ItemData
	{
		public string item;
		public int amount;
	}

	public class ConsumableData
	{
		public string consumable;
		public int amount;
	}

	public class CurrencyData
	{
		public string currency;
		public int amount;
	}

	/// <summary>
	/// Example: event items {"a": 3} with 3 collected gives items a=3 and sets [a]; with 0
	/// collected, "a" is left out entirely. Needs EventManager's Event to be non-null.
	/// </summary>
	public PlayerEventInfo BuildPlayerEventInfo() 
	{
		PlayerEventInfo info = new PlayerEventInfo ();
		info.items = new Dictionary<string, int>();
		info.sets = new List<string> ();

		EventManager.EventItem eventItem = EventManager.GetInstance ().Event;
		foreach (KeyValuePair<string,int> kvp in eventItem.items) {
			int qty = GetCharmsCollected (kvp.Key);
			if (qty > 0)
			{
				info.items [kvp.Key] = qty;
				if (qty >= kvp.Value) {
					info.sets.Add (kvp.Key);
				}
			}
		}

		return info;
	}

    /// <summary>
    /// Does nothing when offline, and the callback is never called in that case. On success, charms
    /// are credited one unit at a time through CollectCharm, while consumables and currencies go to
    /// the inventory in one AddItem call with the full amount. The prize list always gets one entry
    /// per unit, and a non-success result yields callback(null).
    /// </summary>
    public void OpenEventBox(string bundleName, Action<MysteryBox.CharmInfo[]> callback)
	{
		if (scNetConnetced.GetState ()) {

			// Method: open box per server and process results.
			var requestData = new Dictionary<string, object> ();
			requestData.Add ("game", "box");
			requestData.Add ("tags", new List<string> {bundleName});

			// Provide cached event state to the arcade.
			PlayerEventInfo info = BuildPlayerEventInfo();
			requestData.Add ("items", info.items);
			requestData.Add ("sets", info.sets);

			Rest.Request ("/events/run", requestData, (payload) => {
				JsonData response = JsonMapper.ToObject (payload);
				List<MysteryBox.CharmInfo> prizes = new List<MysteryBox.CharmInfo> ();
                if ((string)response ["results"] == "success") {
					// Utilize json because cache has complete event data.
					List<ItemData> itemData = JsonMapper.ToObject<List<ItemData>> (response ["system"] ["items"].ToJson ());
					List<ConsumableData> consumableData = JsonMapper.ToObject<List<ConsumableData>> (response ["system"] ["consumables"].ToJson ());
					List<CurrencyData> currencyData = JsonMapper.ToObject<List<CurrencyData>> (response ["system"] ["currencies"].ToJson ());

					// Send charm rewards to inventory.				
					for (int i = 0; i < itemData.Count; ++i) {
						// Item, consumable and currency ids from the server must match catalogue
						// IDs, because GetInfo returns null for unknown ids.
						MysteryBox.CharmInfo charmData = GetInfo (itemData [i].item);
						for (int j = 0; j < itemData [i].amount; ++j) {
							CollectCharm (charmData.ID);
							prizes.Add (charmData);
						}
					}
                    
					// Send consumable rewards to inventory.
					Inventory inventory = GameObject.Find ("/Inventory").GetComponent<Inventory> ();
					for (int i = 0; i < consumableData.Count; ++i) {
						MysteryBox.CharmInfo prizeData = GetInfo (consumableData[i].consumable);
						TileId tileId = (TileId)Enum.Parse(typeof(TileId), prizeData.reward);
						for (int j = 0; j < consumableData [i].amount; ++j) {
							prizes.Add (prizeData);
						}
						inventory.AddItem (tileId, consumableData [i].amount);
					}
                    
					// Send currency rewards to inventory.
					for (int i = 0; i < currencyData.Count; ++i) {
						MysteryBox.CharmInfo prizeData = GetInfo (currencyData [i].currency);
						TileId tileId = (TileId)Enum.Parse (typeof(TileId), prizeData.reward);
						for (int j = 0; j < currencyData [i].amount; ++j) {
							prizes.Add (prizeData);
						}
						inventory.AddItem (tileId, currencyData [i].amount);
					}
				
					callback (prizes.ToArray ());

				} else {
					callback (null);
				}
			});
        }
    }

	/// <summary>
	/// Works in two passes: the first sums the weights of eligible entries, and the second fills a
	/// table where each entry's index is repeated weight times, then a uniform pick is made.
	/// Example: eligible weights 3 and 1 give a table of four slots, so the first entry wins 75% of
	/// the time. Both passes must apply the same filters so the table size matches the count.
	/// </summary>
	MysteryBox.CharmInfo DeterminePrize(Rarity rarity, TileId boxType)
	{
		int boxIndex = (boxType == TileId.Token_Purchase) ? 2 : ((boxType == TileId.Token_Reward) ? 1 : 0);
		// The integer Range excludes its upper bound, so rng runs from 1 to 99. With the default
		// column 0, 1 to 13 forces a power-up, 14 to 35 forces currency, and anything higher draws
		// a charm.
		int rng = UnityEngine.Random.Range (1, 100);
		bool forcePowerUp = false;
		bool forceCurrency = false;

		if (rng <= POWERUP_PERCENTAGE[boxIndex])
		{
			forcePowerUp = true;
		}
		else if (rng <= POWERUP_PERCENTAGE[boxIndex] + CURRENCY_PERCENTAGE[boxIndex])
		{
			forceCurrency = true;
		}

		// Make sure nobody gets a box with all available charms
		if ( !forcePowerUp && !forceCurrency && 0 >= CharmInventoryAvailable() )
		{
			forcePowerUp = true;
		}

		int weightTally = 0;
		for (int i = 0; i < _mysteryBox.charms.Length; ++i)
		{
            // Skip any charms that are dev-only...
            if (MysteryBox.IsDevOnly((int)_mysteryBox.charms[i].type) == true)
            {
                continue;
            }

			// If we are forcing a power up skip any checks against non powerup items
			if (forcePowerUp && (( _mysteryBox.charms[i].type & MysteryBox.BoxAttribute.POWERUP) == 0))
			{
				continue;
			}
			else if (forceCurrency && ((_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.CURRENCY) == 0))
				{
				continue;
				}
			// Else if we are not forcing a power up skip any powerup items that are found
			else if (!forcePowerUp && !forceCurrency && ((_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.CHARM) == 0))
			{
				continue;
			}

			// Limited entries add their weight only while collected is below totalAvailable;
			// NOLIMIT entries always add theirs.
			if( (_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.NOLIMIT) == 0 )
			{
				if( GetCharmsCollected( _mysteryBox.charms[i].ID ) < _mysteryBox.charms[i].totalAvailable )
				{
					weightTally += _mysteryBox.charms[i].weight;
				}
			}
			else
			{
				weightTally += _mysteryBox.charms[i].weight;
			}

		}

		int[] weightTable = new int[weightTally];
		int prizeCounter = 0;
		for (int i = 0; i < _mysteryBox.charms.Length; ++i) 
		{
            // Skip any charms that are dev-only...
            if (MysteryBox.IsDevOnly((int)_mysteryBox.charms[i].type) == true)
            {
                continue;
            }

			// If we are forcing a power up skip any checks against non powerup items
			if (forcePowerUp && (( _mysteryBox.charms[i].type & MysteryBox.BoxAttribute.POWERUP) == 0))
			{
				continue;
			}
			else if (forceCurrency && ((_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.CURRENCY) == 0))
			{
				continue;
			}
			// Else if we are not forcing a power up skip any powerup items that are found
			else if (!forcePowerUp &&!forceCurrency && ((_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.CHARM) == 0))
			{
				continue;
			}

			// The same eligibility test as the first pass, written as a single condition.
			if(( GetCharmsCollected( _mysteryBox.charms[i].ID ) < _mysteryBox.charms[i].totalAvailable )||
			   ((_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.NOLIMIT) != 0))
			{
				
				for( int j = 0; j < _mysteryBox.charms[i].weight; ++j )
				{
					weightTable[prizeCounter] = i;
					++prizeCounter;
				}
			}
		}
		
		// Returns null when no entry was eligible or all eligible weights were zero.
		if (weightTable.Length > 0) 
		{
			int index = UnityEngine.Random.Range( 0, weightTable.Length );
			return _mysteryBox.charms[weightTable[index]];
		} 
		else 
		{
			return null;
		}
	}
	

	public void CollectCharm(string charmName)
	{
		int charmCount = GetCharmsCollected(charmName);

		SetCharmsCollected( charmName, charmCount + 1 );
	}

	public void SetCharmsCollected( string charmName, int numCollected )
	{
		PlayerPrefs.SetInt( charmName, numCollected );
		PlayerPrefs.Save();

	}

	/// <summary>
	/// A missing key counts as 0. Charm IDs are used directly as PlayerPrefs keys, so they share
	/// that namespace with every other key.
	/// </summary>
	public int GetCharmsCollected(string charmName)
	{
		int charmCount = 0;

		if (PlayerPrefs.HasKey (charmName)) 
		{
			charmCount = PlayerPrefs.GetInt (charmName);
		}

		return charmCount;
	}

	/// <summary>
	/// Marks the charm as fully collected; for UNLOCKCAVE charms it also unlocks the world named by
	/// the reward field. Unknown ids are ignored.
	/// </summary>
	public void CompleteCollection( string charmName )
	{
		MysteryBox.CharmInfo charmInfo = GetInfo (charmName);
		
		if (charmInfo != null) 
		{
			SetCharmsCollected( charmName, charmInfo.totalAvailable );

			if ((charmInfo.type & MysteryBox.BoxAttribute.UNLOCKCAVE) != 0)
			{
				WorldsInfo.Unlock( charmInfo.reward );
			}
		}

	}

	public MysteryBox.CharmInfo GetInfo(string charmId)
	{
		for (int i=0; i<_mysteryBox.charms.Length; i++) {
			MysteryBox.CharmInfo charm = _mysteryBox.charms[i];
			if (charmId == charm.ID) {
				return charm;
			}
		}
		
		return null;
	}

	/// <summary>
	/// IsReward and GetInfoForReward match on the reward field rather than ID and stop at the first
	/// match.
	/// </summary>
	public bool IsReward(string rewardID)
	{
		for (int i=0; i<_mysteryBox.charms.Length; i++) {
			MysteryBox.CharmInfo charm = _mysteryBox.charms[i];
			if (rewardID == charm.reward) {
				return true;
			}
		}
		
		return false;
	}

	public MysteryBox.CharmInfo GetInfoForReward(string rewardID)
	{
		for (int i=0; i<_mysteryBox.charms.Length; i++) {
			MysteryBox.CharmInfo charm = _mysteryBox.charms[i];
			if (rewardID == charm.reward) {
				return charm;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Falls back to "UNKNOWN" when no name is found. The rewardID must belong to some catalogue
	/// entry, because its type is read without a null check.
	/// </summary>
	public string GetRewardName( string rewardID )
	{
		MysteryBox.CharmInfo charmInfo = GetInfoForReward( rewardID );
		
		if ((charmInfo.type & MysteryBox.BoxAttribute.UNLOCKSKIN) != 0)
		{
			Character.CharacterInfo info = CharacterManager.GetInstance().GetInfo( rewardID );
			return info.displayName;
		}
		else if ((charmInfo.type & MysteryBox.BoxAttribute.UNLOCKCAVE) != 0)
		{
			WorldsInfo worldsInfo = WorldsInfo.Load();
			
			for( int i=0; i < worldsInfo.caves.Length; ++i )
			{
				if(worldsInfo.caves[i].name == rewardID)
				{
					return worldsInfo.caves[i].displayName;
				}
			}
			
			return "UNKNOWN";
		}
		else if ((charmInfo.type & MysteryBox.BoxAttribute.UNLOCKBUNDLE) != 0)
		{
			BundlesInfo bundlesInfo = BundlesInfo.Load();
			BundlesInfo.BundleInfo bundle = bundlesInfo.GetBundle(rewardID);
			if (bundle != null) {
				return bundle.displayName;
			}
			else
			{
				return "UNKNOWN";
			}
		}
		
		return "UNKNOWN";
	}

	/// <summary>
	/// Ids that are not rewards count as unlocked, with an empty file and zero counts, and a
	/// totalAvailable of 0 also counts as unlocked.
	/// </summary>
	public bool IsRewardUnlocked( string id, out string file, out int required, out int collected ) 
	{
		if (IsReward (id)) {
			MysteryBox.CharmInfo charm = GetInfoForReward (id);
			file = charm.iconname;
			collected = GetCharmsCollected (charm.ID);
			required = charm.totalAvailable;
			return (required == 0) || (collected >= required);
		} else {
			file = string.Empty;
			required = 0;
			collected = 0;
			return true;
		}
	}

	/// <summary>
	/// Returns the catalogue array itself, so any change a caller makes to it affects the manager.
	/// </summary>
	public MysteryBox.CharmInfo[] GetCharms()
	{
		return _mysteryBox.charms;
	}
}
