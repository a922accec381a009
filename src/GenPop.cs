using UnityEngine;

/// <summary>
/// General popup: a title, a message and a yes button, with an optional no button. Its buttons
/// send ActionYes (answers true) or ActionNo (answers false); the popup closes itself and then
/// gives the answer to the callback. The back key answers false. A popup whose one button only
/// dismisses it (the network error popups, whose callbacks act on false) sends ActionNo from it.
/// </summary>
public sealed class GenPop : MonoBehaviour
{
    public delegate void GenPopCallback(bool value);

    public UILabel Title;
    public UILabel Message;
    public ButtonPopup ButtonYes;
    public ButtonPopup ButtonNo;

    /// <summary>
    /// Controller focus node of the yes button.
    /// </summary>
    public JoystickNav scNavYes;

    private GenPopCallback _callback;
    private bool _closed = false;

    void Awake()
    {
        // Pushed before anything else reaches the popup, so only its own nodes take the joystick.
        InputCtrl.PushWindowFocus(transform);
    }

    void Start()
    {
        // The newest subscriber handles back, so back closes this popup and not the screen below.
        InputCtrl.backPressedEvent += ActionBack;
    }

    /// <summary>
    /// With bLocalize the four texts are localisation keys. A null no hides the no button.
    /// </summary>
    public void SetPopup(string title, string message, string yes, string no, bool bLocalize)
    {
        Title.text = Text(title, bLocalize);
        Message.text = Text(message, bLocalize);
        ButtonYes.SetLabel(Text(yes, bLocalize));

        // A popup made with one button has no no button at all.
        if (ButtonNo != null)
        {
            ButtonNo.gameObject.SetActive(no != null);
            if (no != null)
            {
                ButtonNo.SetLabel(Text(no, bLocalize));
            }
        }
    }

    public void SetCallback(GenPopCallback callback)
    {
        _callback = callback;
    }

    void ActionYes()
    {
        Close(true);
    }

    void ActionNo()
    {
        Close(false);
    }

    void ActionBack()
    {
        Close(false);
    }

    /// <summary>
    /// Answers once; the popup is gone before the callback runs, so the callback may open another.
    /// </summary>
    private void Close(bool value)
    {
        if (_closed)
        {
            return;
        }
        _closed = true;

        InputCtrl.backPressedEvent -= ActionBack;
        InputCtrl.PopWindowFocus(transform);
        Destroy(gameObject);

        if (_callback != null)
        {
            _callback(value);
        }
    }

    void OnDestroy()
    {
        InputCtrl.backPressedEvent -= ActionBack;
        InputCtrl.PopWindowFocus(transform);
    }

    private static string Text(string text, bool bLocalize)
    {
        if (text == null)
        {
            return string.Empty;
        }
        return bLocalize ? Localization.Get(text) : text;
    }
}
