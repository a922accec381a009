/*
 * Scrolling credits screen. StartCredits loads the text and sets the scroll range, and Update then
 * moves the label upward once a delay has passed. Touch drags move the text by hand and postpone
 * the auto-scroll. Reaching the end, or pressing back, frees the loaded assets and returns to the
 * previous screen.
 */
using UnityEngine;

public sealed class ScreenCredits : ScreenBase 
{
    private TextAsset           _file;
    public UILabel            Text;
    public UILabel            UserID;
    public UILabel            Version;
    public UITexture          Logo;
    private Texture2D           _logo;
    private bool                _isPressed;
    private float               _startY;
    private float               _finishY;
    private float               _autoScrollStart;
    private const float         _scrolldelay   = 1.0f;
    private const float         _scrollspeed   = 40.0f;
    
    public GameObject goWatermark;
    
    private void Start()
    {
        if(null != goWatermark)
        {
        }
        _isPressed = false;
        StartCredits();
        InputCtrl.backPressedEvent += ActionBack;
        scGameAnalytics.GAnaEventWithTimeElapsed("screen:opt:credits");
    }
    
    private void Update()
    {
        // Auto-scroll runs at 40 units per second, but only while the text is not held and once
        // _autoScrollStart has passed.
        if(!_isPressed && Time.time >= _autoScrollStart)
        {
            AdjustY(_scrollspeed * Time.deltaTime);        

            if(Text.transform.localPosition.y >= _finishY)
            {
                FinishedCredits();
            }
        }
    }
    
    public void StartCredits()
    {
        string credFile = "English";
        _file = (TextAsset)Resources.Load("UI/Credits/" + credFile, typeof(TextAsset));
        Text.text   = _file.text;
        UserID.text = SystemInfo.deviceUniqueIdentifier;
        string modelstring = string.Empty;
           // The version suffix is always " FREE (ANDROID)".
           modelstring = " FREE";

        modelstring += " (ANDROID)";
        Version.text = Controller.GetInstance().Version + modelstring;
        // With a screen 720 high, text 3000 high and font size 20, the text starts at -360 and
        // finishes at 3000 + 360 + 80 = 3440. That is 3800 units, about 95 seconds at 40 per
        // second.
        _startY        = -Screen.height / 2f;
        _finishY       = Text.height;
        _finishY      += Screen.height / 2f;
        _finishY      += Text.fontSize * 4;
        _autoScrollStart = Time.time;
        // Starting from a y of 0, this puts the text half a screen below centre.
        AdjustY(_startY);
        _logo = Resources.Load<Texture2D>("UI/Preview/UD/BD_Logo");
        Logo.mainTexture = _logo;
    }
        
    public override void OnNetworkError(string reason, System.Action callback)
    {

    }
    
    void ActionBack()
    {
        FinishedCredits();
    }
    
    void ActionPrivacy()
    {
        Application.OpenURL("http://www.studio.example/");
    }

    void ActionEULA()
    {
        Application.OpenURL("http://www.studio.example/");
    }
    
    void ActionSupport()
    {
        Application.OpenURL("mailto:support@studio.example");
    }
    
    public void FinishedCredits()
    {
        // References are cleared before UnloadUnusedAssets runs so it can free them; the back
        // button takes this same path.
        Logo.mainTexture = null;
        Resources.UnloadAsset(_logo);
        _logo = null;
        Resources.UnloadAsset(_file);
        Text.text = string.Empty;
        _file = null;
        Resources.UnloadUnusedAssets();
        MoveBackward();
    }
    
    void OnPress(bool isPressed)
    {
        if(isPressed) 
        {
            _isPressed = true;
        }
        else 
        {
            _isPressed = false;
        }
    }
    
    void OnDrag(Vector2 delta)
    {
        if(_isPressed)
        {
            AdjustY(delta.y);
            // Each drag pushes the auto-scroll restart to one second after the latest drag.
            _autoScrollStart = Time.time + _scrolldelay;
        }
    }

    void AdjustY(float delta)
    {
        Vector3 pos = Text.transform.localPosition;
        pos.y += delta;
        // Only the lower bound is clamped. A text dragged past _finishY ends the credits once
        // auto-scroll resumes.
        if(pos.y < _startY)
        {
            pos.y = _startY;
        }
        Text.transform.localPosition = pos;
    }

    private void OnDestroy()
    {
        InputCtrl.backPressedEvent -= ActionBack;
    }
}
