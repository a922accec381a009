/*
 * Options screen for the on-screen controls. It toggles settings on the GameController and redraws
 * after each change. RefreshDPad handles visibility and the side of the virtual pad, and
 * RefreshControls handles the D-pad or slide scheme. Both end by calling ResetControllerConfig, so
 * the game applies each change at once.
 */
using UnityEngine;

public sealed class ScreenControls : ScreenBase 
{
    public ButtonCheck        ConfigDPad;
    public ButtonCheck        ConfigSlide;
    public UILabel            Info;
    public UISprite           Scrim;
    
    public UILabel              lbShowHide;
    public GameObject   goOnScreenLeft;
    public GameObject   goOnScreenRight;
    public GameObject   goOnScreenSlide;
    public GameObject   goOnScreenControlsLf;
    public GameObject   goOnScreenControlsRt;
    public GameObject   goOnScreenSlideHand;
    public GameObject   goOnScreenDPadHandLf;
    public GameObject   goOnScreenDPadHandRt;
    
    public GameObject   goButtonFlip;  
    
    private void Start()
    {
        RefreshDPad();
        RefreshControls();
        // During a pause the scrim is shown and the flip button is hidden.
        Scrim.enabled = UIController.GetInstance().InPause();
        InputCtrl.backPressedEvent += ActionBack;
        goButtonFlip.SetActive(!UIController.GetInstance().InPause());
        scGameAnalytics.GAnaEventWithTimeElapsed("screen:opt:ctrl");
    }
              
    public override void OnNetworkError(string reason, System.Action callback)
    {
    }
    
    public void RefreshDPad()
    {
        // One visibility flag drives the slide area, both control clusters and the show/hide label
        // together.
        bool  bLocation = GetController().GetGameController().VirtualControlVisible;
        goOnScreenSlide.SetActive(bLocation);
        goOnScreenControlsLf.SetActive(bLocation);
        goOnScreenControlsRt.SetActive(bLocation);
        if(bLocation)
        {
            lbShowHide.text = Localization.Get("STR_CONTROLS_HIDE");
        }
        else
        {
            lbShowHide.text = Localization.Get("STR_CONTROLS_SHOW");
        }
        
        // Exactly one of the left and right pad objects ends up active.
        bLocation = GetController().GetGameController().DPadOnLeft;
        goOnScreenLeft.SetActive(bLocation);
        goOnScreenRight.SetActive(!bLocation);

        GameController gc = GetController().GetGameController();
        if(null != gc)
        {
            gc.ResetControllerConfig();
        }
    }
    
    public void RefreshControls()
    {
        GameController.ControlsConfiguration ctrlConfig = GetController().GetGameController().Controls;
        
        // The two checkboxes are always set opposite each other, and the hand hints match the
        // scheme: two D-pad hands or one slide hand. Any value other than DPAD takes the slide
        // branch.
        if(ctrlConfig == GameController.ControlsConfiguration.DPAD)
        {
            ConfigDPad.Check();
            ConfigSlide.Uncheck();

            goOnScreenSlideHand.SetActive(false);
            goOnScreenDPadHandLf.SetActive(true);
            goOnScreenDPadHandRt.SetActive(true);
            
            Info.text = Localization.Get("STR_CONTROLS_DPAD_DESCRIPTION");
        }
        else
        {
            ConfigDPad.Uncheck();
            ConfigSlide.Check();

            goOnScreenSlideHand.SetActive(true);
            goOnScreenDPadHandLf.SetActive(false);
            goOnScreenDPadHandRt.SetActive(false);            
            
            Info.text = Localization.Get("STR_CONTROLS_SLIDE_DESCRIPTION");
        }

        GameController gc = GetController().GetGameController();
        if(null != gc)
        {
            gc.ResetControllerConfig();
        }
    }

    void ActionBack()
    {
        MoveBackward();
    }
    
    void ActionDPad(GameObject source)
    {
        scGameAnalytics.GAnaEventWithTimeElapsed("opt:ctrl:dpad");
        // The setting is written first so that RefreshControls reads the new value.
        GetController().GetGameController().Controls = GameController.ControlsConfiguration.DPAD;
        RefreshControls();
    }
    
    void ActionSlide(GameObject source)
    {
        scGameAnalytics.GAnaEventWithTimeElapsed("opt:ctrl:slide");
        GetController().GetGameController().Controls = GameController.ControlsConfiguration.SLIDE;
        RefreshControls();
    }
    
    void ActionFlip(GameObject source)
    {
        // Toggles the side. The analytics event names the new side, so a move from right to left
        // logs "flip:left".
        bool  bLocation = GetController().GetGameController().DPadOnLeft;
        GetController().GetGameController().DPadOnLeft = !bLocation;
        if(!bLocation)
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("opt:ctrl:flip:left");
        }
        else
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("opt:ctrl:flip:right");
        }
        RefreshDPad();
    }
    
    void ActionHide(GameObject source)
    {
        // Toggles visibility. Which event is logged depends on the value before the toggle.
        bool  bVisible = GetController().GetGameController().VirtualControlVisible;
        GetController().GetGameController().VirtualControlVisible = !bVisible;

        if(!bVisible)
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("opt:ctrl:hide:off");
        }
        else
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("opt:ctrl:hide:vis");
        }

        RefreshDPad();
    }

    /// <summary>
    /// Unhooks the static back handler added in Start.
    /// </summary>
    private void OnDestroy()
    {
        InputCtrl.backPressedEvent -= ActionBack;
    }
}
