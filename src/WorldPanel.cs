/*
 * Shows one world tile on the world select screen. SetWorld loads the preview and picks one of
 * three looks: not purchased (gold frame with buy prompt), locked (stars or charms required) or
 * unlocked (stars won). Selecting a locked tile asks UIController to load the info popup with the
 * stored requirement, and selecting any other tile passes the world to the parent screen. Unlock
 * is called back through IWorldPanel after a purchase in that popup.
 */
using UnityEngine;

public sealed class WorldPanel : MonoBehaviour, IWorldPanel
{
	public UISprite Frame;
	public UISprite NewIndicator;
	
	public UISprite Locked;
	public UISprite LockedStar;
	public UISprite UnlockNowButton;
	public UILabel UnlockNowText;
	public UISprite Charm;
	public UILabel StarsRequired;
	
	public UITexture Preview;
	public GameObject Stats;
	public UILabel Stars;
	public GameObject TryBuy;
	
	public UILabel WorldName;
	
	public AudioClip AudioClipLocked;
	public AudioClip AudioClipSelect;
	
	/// <summary>
	/// Loaded by SetWorld, owned here and unloaded in OnDestroy.
	/// </summary>
	Texture2D _texture;
	
	CaveInfo _info;
	ScreenWorldSelect _parent;
	/// <summary>
	/// Charm ID that gates the world, or empty when stars gate it; passed on to the info popup.
	/// </summary>
	string _charmToUnlock = string.Empty;
	bool _locked;
	bool _purchased;
	
	/// <summary>
	/// Requirement and progress shown on the tile and sent to the popup, counted in stars or in
	/// charms.
	/// </summary>
	int _required;
	int _collected;
	int _starsTotal;
	
	void Awake()
	{
		_texture = null;
	}

	void OnDestroy()	
	{
		if(_texture != null)
		{
			// The texture is detached from the widget before it is unloaded.
			Preview.mainTexture = null;
			Resources.UnloadAsset(_texture);
			_texture = null;
		}
		
		_parent = null;
	}
	
	/// <summary>
	/// Must be called before a tile that is not locked is selected, since ActionSelectWorld then
	/// uses _parent.
	/// </summary>
	public void SetParent(ScreenWorldSelect parent)
	{
		_parent = parent;
	}
	
	public void SetWorld(CaveInfo info, bool locked, bool purchased, int starsWon, int starsTotal)
	{
		_info = info;
		_locked = locked;
		_purchased = purchased;
		_starsTotal = starsTotal;
		
		// Load the preview
		_texture = (Texture2D) Resources.Load("Caves/UD/" + _info.preview, typeof (Texture2D));
		Preview.mainTexture = _texture;
		
		// Set name
		WorldName.text = Localization.Get(_info.displayName);
		
		// Switch on world status LOCKED/UNLOCKED/BUYABLE(premium)
		if(!_purchased)	
		{
			// Not purchased takes precedence over locked, so such a tile shows only the buy
			// prompt.
			Frame.spriteName = "btn_level_gold";
			Locked.gameObject.SetActive(false);
			Stats.SetActive(false);
			TryBuy.SetActive(true);
			NewIndicator.gameObject.SetActive(false);
		}
		else
		{
			if(_locked)	// Locked by user levels
			{
				Frame.spriteName = "btn_level_locked";
				Locked.gameObject.SetActive(true);
				// Default requirement: stars needed for this world against stars collected
				// overall.
				_required = _info.GetStarsRequired();
				_collected = Controller.GetInstance().StarsCollected;
				StarsRequired.text = _required.ToString();
				Stats.SetActive(false);
				TryBuy.SetActive(false);
				NewIndicator.gameObject.SetActive(false);
				
				// if acquireable by reward, show charm.
				GachaManager _gacha = GachaManager.GetInstance();
				// Reward worlds count charms instead of stars; with 2 of 5 charms collected,
				// _collected is 2 and _required is 5.
				if(_gacha.IsReward(info.name))
				{
					MysteryBox.CharmInfo charm = _gacha.GetInfoForReward(info.name);
					_collected = _gacha.GetCharmsCollected(charm.ID);
					_required = charm.totalAvailable;
					StarsRequired.text = _required.ToString();
					Charm.spriteName = charm.iconname;
					LockedStar.enabled = false;
					Charm.enabled = true;
					
					_charmToUnlock = charm.ID;
				}
				else
				{
					LockedStar.enabled = true;
					Charm.enabled = false;
					_charmToUnlock = string.Empty;
				}
			}
			else		// Unlocked
			{
				Frame.spriteName = "btn_level";
				Locked.gameObject.SetActive(false);
				Stats.SetActive(true);
				TryBuy.SetActive(false);
				Stars.text = starsWon + "/" + starsTotal;
				// The new badge shows only while no stars have been won in this world.
				NewIndicator.gameObject.SetActive(starsWon == 0);
			}
		}
	}
	
	public void ActionSelectWorld()
	{
		// Locked tiles open the info popup instead of entering the world.
		if(_locked)
		{
			NGUITools.PlaySound( AudioClipSelect, 1.0f, 1.0f );
			OnShowInfo();
		}
		else
		{
			//play select sfx
			NGUITools.PlaySound( AudioClipSelect, 1.0f, 1.0f );
			_parent.ActionWorldSelect(_info.name, _info.world);
		}
	}
	
	private void OnShowInfo()
	{
		UIController.GetInstance().LoadWorldInfo(_info, _locked, _charmToUnlock, _required, _collected, this);
	}
	
	/// <summary>
	/// Marks the tile purchased and unlocked, then switches it to the unlocked look with zero stars
	/// won.
	/// </summary>
	public void Unlock()
	{
		_locked = false;
		_purchased = true;
		
		// Unlock visual
		Frame.spriteName = "btn_level";
		Locked.gameObject.SetActive(false);
		LockedStar.enabled = false;
		StarsRequired.enabled = false;
		Stats.SetActive(true);
		TryBuy.SetActive(false);
		// For a 15-star world this shows 0/15.
		Stars.text = "0/" + _starsTotal;
		NewIndicator.gameObject.SetActive(true);
	}
}
