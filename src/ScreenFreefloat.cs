/*
 * Start hides the HUD, copies the level's current figures into the labels and turns on the camera
 * vignette; ActionBack undoes the vignette and HUD change before returning. Update feeds joystick
 * axes into the same OnDrag path that touch drags use.
 */
using UnityEngine;

/// <summary>
/// The spyglass view during a level: shows the level's score, diamonds, time and stars so far and
/// lets the player pan the camera over the level; back or OK returns to play.
/// </summary>
public sealed class ScreenFreefloat : ScreenBase 
{
    public UILabel         Score;
    public UILabel         Diamonds;
    public UILabel         Clock;
    public UISprite        Star1;
    public UISprite        Star2;
    public UISprite        Star3;
    public UILabel         TreasureChests;
    public GameObject      goJoypadGreen;
    private const float    _panSpeed = 15.0f;
    
    public GameObject   goBonusMessage;
    public UILabel      lbBonusText;
    public TweenScale   twBonusTweenScale;
    public TweenAlpha   twBonusTweenAlpha;    
    
	private void Start()
    {
        GameController gameController = GetController().GetGameController();
        gameController.HideHUD();
        TreasureChests.text = gameController.GetTokens().ToString();
        Score.text   = gameController.GetScore().ToString();
        Clock.text   = gameController.GetTimeLeft().ToString();
        Diamonds.text = gameController.GetDiamonds().ToString() + "/" + gameController.GetDiamondsToComplete().ToString();
        int starcount = gameController.GetStars();
        // Each earned star swaps one sprite, so 2 stars light Star1 and Star2.
        if(0 < starcount)
        {
            Star1.spriteName = "hud_icn_star";
        }
        if(1 < starcount)
        {
            Star2.spriteName = "hud_icn_star";
        }
        if(2 < starcount)
        {
            Star3.spriteName = "hud_icn_star";
        }
        InputCtrl.backPressedEvent += ActionBack;
        // The joypad hint shows only when a joystick is connected.
        goJoypadGreen.SetActive(InputCtrl.IsJoystickConnected());
        GameObject.Find("/PIV/TitleRoot/Main Camera").GetComponent<CameraController>().SetSpyglassVignette(true);
        
        // Restarting both tweens replays the extra-time message each time the view opens.
        lbBonusText.text = string.Format(Localization.Get("STR_MISC_EXTRATIME"), Spyglass.ExtraTime);
        
        goBonusMessage.SetActive(true);
        twBonusTweenScale.ResetToBeginning();
        twBonusTweenAlpha.ResetToBeginning();
        twBonusTweenScale.PlayForward();
        twBonusTweenAlpha.PlayForward();
    }    
    
    private void Update()
    {
        if(InputCtrl.GetButtonDown("OK"))
        {
            InputCtrl.Consume("Back");
            ActionBack();
            return;
        }
        Vector2 drag = new Vector2();
        // Axis values are scaled by -15 here and by -0.01 in OnDrag, so a full right stick moves
        // the camera +0.15 on x each frame. A touch drag moves the camera opposite to the finger.
        drag.x += InputCtrl.GetAxis("Horizontal") * -_panSpeed;
        drag.y += InputCtrl.GetAxis("Vertical")   * -_panSpeed;
        OnDrag(drag);
    }
    
    private void ActionBack()
    {
        GameObject.Find("/PIV/TitleRoot/Main Camera").GetComponent<CameraController>().SetSpyglassVignette(false);
        
        GetController().GetGameController().ShowHUD();
        MoveBackward();
    }
    
    void OnDrag(Vector2 delta) 
    {
        CameraController cc = GetController().GetGameController().mainCamera.GetComponent<CameraController>();
        Vector3 pos = cc.transform.localPosition;
        pos.x += delta.x * -0.01f;
        pos.y += delta.y * -0.01f;
        // Limits on the panned position are left to CameraController.ClampCameraTargetPos.
        cc.transform.localPosition = cc.ClampCameraTargetPos(pos);
    }

    private void OnDestroy()
    {
        // Unhooks the static back handler added in Start.
        InputCtrl.backPressedEvent -= ActionBack;
    }
    
}
