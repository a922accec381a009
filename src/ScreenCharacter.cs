/*
 * Runs the hero selection screen. Start builds one preview panel per non-dev character inside a
 * scrolling grid, links the panels for joystick navigation and shows the hero currently chosen.
 * ShowCharacter is the hub for every change of the shown hero, whether from a panel click,
 * ScrollLeft/ScrollRight or a purchase. It swaps the 3D model, refreshes labels and buttons
 * through ShowInfo and UpdateButton, and rewires the joystick links. _curIndex holds the shown
 * hero, and the _isLocked and _isBuyable flags set in ShowInfo decide what the click, select and
 * buy actions do. Update hides the model and scroll view while any popup is open.
 */
using UnityEngine;

public sealed class ScreenCharacter : ScreenBase
{
    private Character         _characterList;
	private GameObject    _prefab;
    /// <summary>
    /// Parallel to _characterList.characters: slot i holds the panel for character i, or null for a
    /// dev-only character, so every loop over it must skip those slots.
    /// </summary>
    private GameObject[]      _panels;

    public UIGrid             ScrollContent;
    public UIScrollView       ScrollView;
    public UIScrollBar        Scroller;
    public UILabel            NameLabel;
    public UILabel            DescriptionLabel;
    public GameObject          CharacterModel;
    public ButtonPopup         SelectButton;
    public UISprite            LockSprite;
    public UILabel            ButtonLabel;
    public UISprite            LeftArrow;
    public UISprite            RightArrow;
    
    public GameObject   goBlastFX;
    public AudioClip    sndBlast;
    public Material     mtBlackout;
    
    public GameObject   LimitedInfo;
    public UILabel      LimitedTime;
    public StatContainer Collection;
    public GameObject   goBuyNowButton;
    public UILabel      BonusLabel;
    public GameObject   goBonusHilite;     
    public GameObject   goBonusEffect;
    
    public JoystickNav  navBack;
    public JoystickNav  navPremium;
    public JoystickNav  navSpinner;
    public JoystickNav  navStore;
    public JoystickNav  navUnlock;
    public JoystickNav  navSelect;   
    
    public JoystickNav  navFacebook;
    public JoystickNav  navTwitter;
    public JoystickNav  navVideo;
    public JoystickNav  navLeader;

    public JoystickNav  navAchieve;
    public JoystickNav  navGoogle;
    public JoystickNav navApple;
    public JoystickNav navAmazon;

    public scSocialGrid SocialConnect;
    public GameServiceIcons         ServicesConnect;
    public SimplePopup              PopupConnect;
    
    public BuyGoldPopup scBuyConnect;
    /// <summary>
    /// Set while the buy-gold prompt is open so that Update keeps the model and scroll view hidden;
    /// OnBuyGoldPopupClosed clears it.
    /// </summary>
    private bool bBuyGoldActive = false;


    /// <summary>
    /// Index of the shown character, with -1 meaning none. Callers set it to -1 to make
    /// ShowCharacter rebuild the same index.
    /// </summary>
    private int           _curIndex = -1;
    private GameObject    _skin;
    
    
    private void Start()
    {
        _curIndex = -1;

	_prefab = Resources.Load("UI/Prefabs/Character Preview", typeof(GameObject)) as GameObject;
        _characterList    = CharacterManager.GetInstance().CharacterList;
        // Sized to every character, dev-only ones included, so that panel indices match character
        // indices; the skipped slots stay null.
        _panels           = new GameObject[_characterList.characters.Length];

        ScrollView.ResetPosition();

        // Ends as the index of the hero CharacterManager has chosen, or -1 if no non-dev character
        // matches.
        int index = -1;
        for(int i = 0; i < _panels.Length; i++)
        {
           if(Character.IsDevOnly(_characterList.characters[i].type)) continue;

           bool bSelected = IsCharacterSelected(_characterList.characters[i].ID);
           string curFile;
           int curRequired;
           int curCollected;
           bool isLocked = IsCharacterLocked(_characterList.characters[i].ID, out curFile, out curRequired, out curCollected);
           bool isLimited = IsCharacterLimitedTime(_characterList.characters[i].ID);
           
           // Each panel becomes a child of the grid, so the Reposition call below lays it out with
           // the others.
           _panels[i] = NGUITools.AddChild(ScrollContent.gameObject, _prefab);

           CharacterPreview cp = _panels[i].GetComponent<CharacterPreview>();
           cp.SetInfo(i, _characterList.characters[i].preview, bSelected, isLocked, isLimited);
           cp.SetParent(this);

           if(bSelected) index = i;
        }

        // Links each panel to its neighbours for joystick navigation; the null slots of dev-only
        // characters are skipped, so a panel links to the nearest panel on each side.
        JoystickNav prevNav = null;
        for(int i = 0; i < _panels.Length; i++)
        {
            if(null == _panels[i]) continue;
            JoystickNav panelNav = _panels[i].GetComponent<JoystickNav>();
            if(null != prevNav)
            {
                panelNav.Left = prevNav;
                prevNav.Right = panelNav;
            }
            prevNav = panelNav;
        }

        // The grid is laid out only once all panels exist; the scroll view is then reset to match
        // the new layout.
        ScrollContent.Reposition();
        ScrollView.ResetPosition();
        // _curIndex is still -1 here, so ShowCharacter always builds the model for the chosen
        // hero.
        ShowCharacter(index);
        
        // With direction 0 the index stays the same and already equals _curIndex, so this only
        // moves the scrollbar to the chosen panel.
        UpdateJoystickScroll(0);
        CharacterManager.GetInstance().NewCharacterAvailable = false;

        // This subscribes to a static event, and OnDestroy removes the handler so a destroyed
        // screen is not called back.
        InputCtrl.backPressedEvent += ActionBack;
        
        scGameAnalytics.GAnaEventWithTimeElapsed("screen:hero");
    }
    
    public override void OnNetworkError(string reason, System.Action callback)
    {
    }
    
    private void Update()
    {
        UpdateScrollButtons();
        ScrollView.UpdatePosition();

        // Keep model/scroll view from rendering when too.
	if ((SocialConnect.SocialPanelIsActive() || bBuyGoldActive || ServicesConnect.bServicePopupVisible || PopupConnect.bIsVisible) && !bWaitForTwitter)
        {
            // The activeInHierarchy checks make the hide and show calls run only when the state
            // changes, not on every frame.
            if(CharacterModel.activeInHierarchy)
            {
                CharacterModel.SetActive(false);
                ScrollView.gameObject.SetActive(false);
                SocialConnect.SocialPanelAddOverrides(CharacterModel, ScrollView.gameObject, null);
            }
        }
        else
        {
            if(!CharacterModel.activeInHierarchy)
            {
                CharacterModel.SetActive(true);
                ScrollView.gameObject.SetActive(true);
            }
        }
    }

    private bool IsCharacterSelected(string id)
    {
        Character.CharacterInfo charInfo = CharacterManager.GetInstance().CurCharacterInfo;
        
        return id == charInfo.ID;
    }
    
    private bool IsCharacterLocked(string id, out string file, out int required, out int collected)
    {
        // Locked is the inverse of GachaManager's unlocked check, and the out values are whatever
        // that check fills in.
        bool locked = !GachaManager.GetInstance().IsRewardUnlocked(id, out file, out required, out collected);

        return locked;
    }    

    private bool IsCharacterLimitedTime(string id)
    {
        return false;
    }    

	/// <summary>
	/// When true, Update keeps the model and scroll view shown even while a popup is open.
	/// </summary>
	public bool bWaitForTwitter;
    
    public void ActionBack()
    {
        // The model is instantiated at the scene root rather than under this screen, so it would
        // outlive the screen unless it is destroyed here.
        Destroy(CharacterModel);
        MoveBackward();
    }
    
    /// <summary>
    /// These describe the shown character and are recomputed by ShowInfo. ShowCharacter,
    /// UpdateButton, OnCharacterClick and ActionSelectCharacter read them.
    /// </summary>
    private bool _isLocked = false;
    private bool _isBuyable = false;
    private void ShowInfo()
    {
        // Needs _curIndex to be a valid index; ShowCharacter sets it before calling this.
        Character.CharacterInfo charInfo = _characterList.characters[_curIndex];
        NameLabel.text            = Localization.Get(charInfo.displayName) + Localization.Get("STR_TM");
        DescriptionLabel.text     = Localization.Get(charInfo.description);
        
        
        string           curFile;
        int              curRequired;
        int              curCollected;
        // ShowCharacter (blackout material and nav links) and UpdateButton both read the _isLocked
        // set here after this returns.
        _isLocked = IsCharacterLocked(charInfo.ID, out curFile, out curRequired, out curCollected);
        _isBuyable = false;
        LimitedInfo.SetActive(IsCharacterLimitedTime(charInfo.ID));
        goBuyNowButton.SetActive(false);       
        Collection.gameObject.SetActive(_isLocked);
        if(_isLocked)
        {
            // int.Parse throws on a non-integer goldPrice. A price of 0 or below leaves the buy
            // button hidden and _isBuyable false. A price of "50" shows the button labelled 50.
            int price = int.Parse(charInfo.goldPrice);
	        if(0 < price)
            {
                goBuyNowButton.SetActive(true);               
                goBuyNowButton.transform.FindChild("lbPrice").GetComponent<UILabel>().text = charInfo.goldPrice;
           		goBuyNowButton.GetComponent<UISprite>().alpha = 1.0f;
                goBuyNowButton.GetComponent<ButtonPopup>().enabled = true;
                
                _isBuyable = true;           	
            }
            
            // The collection panel appears only for locked characters and is refreshed for this
            // character's ID.
            Collection.SetCollection(0, charInfo.ID);
            Collection.RefreshLayout();
        }
        
        // The bonus visuals are turned off first so that a hero without a bonus does not keep the
        // previous hero's highlight.
        goBonusEffect.SetActive(false);
        goBonusHilite.SetActive(false);          
        // The select button is hidden for locked heroes, which is why UpdateButton's locked branch
        // leaves its label unchanged.
        SelectButton.gameObject.SetActive(!_isLocked);
        
        // Show character bonus info
        BonusLabel.text           = Character.BonusInfoString(charInfo);
        // A hero has a bonus when its bonus string differs from the localized "no bonus" text.
        if(Localization.Get("STR_BONUS_NONE") != BonusLabel.text)
        {
            goBonusHilite.SetActive(true);          
            goBonusEffect.GetComponent<UILabel>().text = BonusLabel.text;
            // Resetting the tweens before playing them restarts the pop-in animation each time a
            // hero with a bonus is shown.
            goBonusEffect.GetComponent<TweenAlpha>().ResetToBeginning();
            goBonusEffect.GetComponent<TweenScale>().ResetToBeginning();
            goBonusEffect.GetComponent<TweenAlpha>().PlayForward();
            goBonusEffect.GetComponent<TweenScale>().PlayForward();
            goBonusEffect.SetActive(true);    
            SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp01");
        }
        // Must come after _isLocked is set above, because UpdateButton reads it.
        UpdateButton();
    }
    
    private void UpdateButton()
    {
        // The button has three states: the active hero (red, "selected"), a locked hero (black
        // with the lock icon) and an unlocked hero (green, "select").
        Character.CharacterInfo charInfo = _characterList.characters[_curIndex];
        if(charInfo.ID == CharacterManager.GetInstance().CharacterID)
        {
            ButtonLabel.text      = Localization.Get("STR_SELECTED");
            SelectButton.SetType(ButtonPopup.ButtonType.RED);
            LockSprite.enabled = false;    
        }
        else
        {
            if(_isLocked)
            {
                SelectButton.SetType(ButtonPopup.ButtonType.BLACK);           
                LockSprite.enabled = true;
            }
            else
            {
                ButtonLabel.text      = Localization.Get("STR_SELECT");    
                SelectButton.SetType(ButtonPopup.ButtonType.GREEN);
                LockSprite.enabled = false;
            }
        }

        // Repaints every non-dev panel. "Selected" marks CharacterManager's active hero and
        // "current" marks the one on display; the two differ while browsing.
        for(int i = 0; i < _panels.Length; i++)
        {
           if(Character.IsDevOnly(_characterList.characters[i].type)) continue;
           
           bool isSelected = CharacterManager.GetInstance().CharacterID == _characterList.characters[i].ID;
           bool isCurrent = i == _curIndex;

           CharacterPreview cp = _panels[i].GetComponent<CharacterPreview>();
           cp.SetSelected(isSelected);
           cp.SetCurrent(isCurrent);
        }
    }

    public void ShowCharacter(int index)
    {
        // Does nothing when asked for the index already shown. Callers that must rebuild the same
        // hero, after a purchase or at a scroll end, set _curIndex to -1 first.
        if(_curIndex != index)
        {
            _curIndex = index;
            // CharacterModel still holds the old model, or the scene's placeholder on the first
            // call. Its position and rotation place the new model before the old one is destroyed.
            GameObject prevModel = CharacterModel;
            Character.CharacterInfo charInfo = _characterList.characters[index];
            
            _skin = (Resources.Load("DE_Default/Prefabs/"+charInfo.prefab) as GameObject);

            Vector3 pos = CharacterModel.transform.position;
            pos.z = 2.0f;
            
            CharacterModel = Instantiate(_skin, pos, CharacterModel.transform.rotation) as GameObject;
            CharacterModel.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            // Unity layers are not inherited by children, so the layer is set on the whole
            // hierarchy.
            MoveToLayer(CharacterModel.transform, LayerMask.NameToLayer("3D UI"));
            Animator animtr = CharacterModel.GetComponentInChildren(typeof(Animator)) as Animator;
            // GetComponentInChildren returns null when there is no Animator, so the prefab must
            // contain one.
            animtr.SetTrigger("CharacterSelect");

            if(null != prevModel)
            {
                Destroy(prevModel);
            }
           
            // Must follow the model swap and come before the blackout and nav code, which both
            // read the _isLocked it sets.
            ShowInfo();
            
            if (_isLocked)
            {
            	// Locked heroes are drawn as silhouettes by swapping the material of the first
            	// skinned mesh found.
            	SkinnedMeshRenderer smrMesh = FindSkinnedMesh(CharacterModel.transform);
				smrMesh.material = mtBlackout;
            }

            
            // The top bar buttons point down to this panel and the bottom social and service
            // buttons point up to it, so leaving any of them returns to the shown hero.
            JoystickNav panelNav = _panels[_curIndex].GetComponent<JoystickNav>();
            navBack.Down    = panelNav;
            navPremium.Down = panelNav;
            navSpinner.Down = panelNav;
            navStore.AltDown = panelNav;
            
            navFacebook.Up = panelNav;
            navTwitter.Up = panelNav;          
            navVideo.Up = panelNav;            
            navLeader.Up = panelNav;           

            navAchieve.Up = panelNav;            
            navGoogle.Up = panelNav;           
            navApple.Up = panelNav;            
            navAmazon.Up = panelNav;           

            // Moving up from the panel leads to the action that applies: buy for a locked hero
            // that can be bought, select for an unlocked one, and back otherwise.
            if(_isLocked)
            {
                if(_isBuyable)
                {
                    panelNav.Up = navUnlock;
                    navUnlock.Down = panelNav;                    
                }
                else
                {
                    panelNav.Up = navBack;                    
                }
            }
            else
            {
                panelNav.Up = navSelect;
                navSelect.Down = panelNav;
            }
            
            // Moving down goes to the first visible bottom button in this fixed order. If none is
            // visible, the panel's Down link is left as it was.
            if(navVideo.gameObject.activeInHierarchy)
            {
                panelNav.Down = navVideo;
            }
            else if(navTwitter.gameObject.activeInHierarchy)
            {
                panelNav.Down = navTwitter;
            }
            else if(navLeader.gameObject.activeInHierarchy)
            {
                panelNav.Down = navLeader;
            }
            else if(navAchieve.gameObject.activeInHierarchy)
            {
                panelNav.Down = navAchieve;
            }
            else if(navGoogle.gameObject.activeInHierarchy)
            {
                panelNav.Down = navGoogle;
            }
            else if(navFacebook.gameObject.activeInHierarchy)
            {
            	panelNav.Down = navFacebook;
            }
            else if(navApple.gameObject.activeInHierarchy)
            {
                panelNav.Down = navApple;
            }
            else if(navAmazon.gameObject.activeInHierarchy)
            {
                panelNav.Down = navAmazon;
            }
        }
    }

    /// <summary>
    /// Depth-first search. It returns the renderer on the node itself if there is one. Otherwise it
    /// returns the first renderer found under a child whose name lacks "env_", skipping those
    /// subtrees, or null. For example, with children "env_floor" and "body" and the mesh under
    /// "body", the search returns that mesh.
    /// </summary>
    private SkinnedMeshRenderer FindSkinnedMesh(Transform trObject)
    {
        SkinnedMeshRenderer smrMesh = null;
        
        if(null != trObject.GetComponent<SkinnedMeshRenderer>())
        {
            smrMesh = trObject.GetComponent<SkinnedMeshRenderer>();
        }
		else if(0 < trObject.childCount)
		{
		    for(int i=0; trObject.childCount > i; ++i)
		    {
		        if (0 > trObject.GetChild(i).name.IndexOf("env_"))
		        {
		            smrMesh = FindSkinnedMesh(trObject.GetChild(i));
		                
        		    if (null != smrMesh)
        		        break;
		        }
		    }
		}
		
	    return smrMesh;
    }

    public void ScrollLeft()
    {
        UpdateJoystickScroll(-1);
    }
    
    public void ScrollRight()
    {
        UpdateJoystickScroll(+1);
    }
    
    /// <summary>
    /// Moves to the next panel left or right, stepping over the null slots of dev-only characters
    /// and staying put at the ends, then sets the scrollbar to match.
    /// </summary>
    private void UpdateJoystickScroll(int iDir)
    {
       int i = _curIndex;
       
       if(0 < iDir)
       {
            ++i;
            while(_panels.Length-1 >= i && null == _panels[i]) ++i;
            if(_panels.Length-1 < i)
            {
                // At an end the index stays the same, and setting _curIndex to -1 below still
                // makes ShowCharacter rebuild that hero.
                i = _curIndex;
            }
		    _curIndex = -1;            
       }
       else if (0 > iDir)
       {
            --i;
            while(0 <= i && null == _panels[i]) --i;
            if(0 > i)
            {
                i = _curIndex;
            }
		    _curIndex = -1;            
       }
       
       ShowCharacter(i);
       
        // Maps the index to the range 0 to 1, then clamps it to 0.05–0.95, the same bounds
        // UpdateScrollButtons uses. With 5 slots, index 2 gives 0.25 × 2 = 0.5, index 0 becomes
        // 0.05, and index 4 gives 1.0, clamped to 0.95.
        float newVal = (1 / (float)(_panels.Length - 1)) * _curIndex;
		if(0.05f > newVal)
		{
			newVal = 0.05f;
		}
		else if(0.95f < newVal)
		{
			newVal = 0.95f;
		}
		Scroller.value = newVal;
    }
    
    /// <summary>
    /// A click on a locked hero that cannot be bought does nothing.
    /// </summary>
    private void OnCharacterClick()
    {
        if(!_isLocked)
        {
            ActionSelectCharacter();
        }
        else if(_isBuyable)
        {
            ActionBuy();
        }
    }

    
    private void MoveToLayer(Transform root, int layer)  {
       root.gameObject.layer = layer;
       for(int i = 0, imax = root.childCount; i < imax; ++i)
       {
           MoveToLayer(root.GetChild(i), layer);
       }
    }
    
    
    public void ActionSelectCharacter()
    {
        if(!_isLocked)
        {        
           scGameAnalytics.GAnaEventWithValue("hero:switch:screen", _curIndex);
           
           // Makes the shown hero the active one in CharacterManager, then repaints the button and
           // the panel marks.
           CharacterManager.GetInstance().CharacterID = _characterList.characters[_curIndex].ID;
           UpdateButton();
        }
    }
        
    /// <summary>
    /// Like ActionBack, each of these leaving actions destroys the root-level model before moving
    /// to the named screen.
    /// </summary>
    public void ActionStore()
    {
        Destroy(CharacterModel);
        MoveForward("store");
    }
    
    public void ActionVideo()
    {
        Destroy(CharacterModel);
        MoveForward("video");
    }
    
    public void ActionSpinner()
    {
        Destroy(CharacterModel);
        MoveForward("spinner");
    }
    
    public void ActionGacha()
    {
        Destroy(CharacterModel);
        MoveForward("gacha");
    }

    public void ActionStats()
    {
        Destroy(CharacterModel);
        MoveForward("stats");
    }

    public void ActionOptions()
    {
        Destroy(CharacterModel);		
		MoveForward("options");
    }

    public void ActionBuy()
    {
        // Premium currency is checked against goldPrice. For example, 300 owned against a price of
        // 500 goes to the buy-gold prompt.
        Character.CharacterInfo charInfo = _characterList.characters[_curIndex];

        // check premium
        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        int premiumCount = inventory.GetItemCount(TileId.Premium);
        if(premiumCount >= int.Parse(charInfo.goldPrice))
        {
            // The price is spent and the inventory saved immediately.
            inventory.ConsumeItem(TileId.Premium, int.Parse(charInfo.goldPrice));
            inventory.SaveInventory();
            
            PlayerPrefs.SetInt(charInfo.gatcha, int.Parse(charInfo.gatchaCount));
            PlayerPrefs.Save();
            
            goBuyNowButton.SetActive(false);
            Achievements.UnlockCharacter(charInfo.ID);
            UIRoot.Broadcast("OnUpdateInventory");
	        goBlastFX.GetComponent<ParticleSystem>().Stop();
	        goBlastFX.SetActive(true);  
            SoundManager.PlaySfx(sndBlast);
	        goBlastFX.GetComponent<ParticleSystem>().Play();
            
            // Repaints this panel as not selected, not locked and not limited.
            CharacterPreview cp = _panels[_curIndex].GetComponent<CharacterPreview>();

            cp.SetInfo(_curIndex, 
                _characterList.characters[_curIndex].preview,
                false, false, false);

            // Resetting _curIndex makes ShowCharacter rebuild the same hero, so the model, labels
            // and nav links are recomputed after the purchase.
            int curIndex = _curIndex;
            _curIndex = -1;
            ShowCharacter(curIndex);
            
            navSelect.Activate();
            
            scGameAnalytics.GAnaResourceSink("Hero", int.Parse(charInfo.goldPrice), "HeroSel");
        }
        else
        {
            // The model is hidden immediately, and bBuyGoldActive stops Update from showing it
            // again until OnBuyGoldPopupClosed clears the flag.
            CharacterModel.SetActive(false);
            bBuyGoldActive = true;
            UIController.GetInstance().LoadPopup("STR_PREMIUM_CURRENCY", "STR_GAME_BUYGOLD", "STR_OK", "STR_NO", ShowGoldPopup, true);
		}
    }

    /// <summary>
    /// Callback of the prompt: true opens the gold store popup, and false restores the model
    /// through OnBuyGoldPopupClosed.
    /// </summary>
    private void ShowGoldPopup(bool bState)
    {
        StoreKitListener.sCurrentTrackingScreen = "HeroSel";
		if ( bState )
		{
			scBuyConnect.ShowBuyGoldPopup();
		}
		else
		{
			OnBuyGoldPopupClosed();
		}
    }

    private void OnBuyGoldPopupClosed()
    {
        CharacterModel.SetActive(true);
        bBuyGoldActive = false;
    }
    /// <summary>
    /// Only logs the cancel with the shown index; the model is not restored here.
    /// </summary>
    private void OnBuyGoldPopupCancelled()
    {
        scGameAnalytics.GAnaEventWithValue("cancel:gold:hero", _curIndex);  
    }
    
    public void UpdateScrollButtons() 
    {
        // Each arrow shows only when the bar is away from its end. The thresholds match the clamp
        // in UpdateJoystickScroll, so the first and last panels hide their arrow.
        UIScrollBar bar = (UIScrollBar)ScrollView.horizontalScrollBar;
        LeftArrow.enabled  = bar.value > 0.05f;
        RightArrow.enabled = bar.value < 0.95f;
    }
    
    /// <summary>
    /// Removes the static back handler added in Start.
    /// </summary>
    private void OnDestroy()
    {
        InputCtrl.backPressedEvent -= ActionBack;
    }
}
