/*
 * Runs the tweet popup: opening it hides parts of the scene, takes a screenshot, and shows the
 * option panels once the file appears or a timeout passes. The player can then write or pick a
 * preset message, attach the screenshot, tweet, follow, or log in or out through scTwitter.
 * SetPopupActive opens and closes the popup, LateUpdate runs the capture over the following
 * frames, and UpdateDisplay shows one panel based on iCurrentPanel and the login state. While the
 * popup is open it holds window focus and the back-button handler, and it releases both on close.
 */
using System.IO;
using UnityEngine;

public sealed class scTwitterPopup : MonoBehaviour
{
    /// <summary>
    /// Panel ids are compared only in UpdateDisplay; PanelNone matches none of them, so the main
    /// panel is hidden.
    /// </summary>
    const int PanelOptions = 0;
    const int PanelMessage = 2;
    const int PanelLogout = 3;
    const int PanelNone = 99;

    public GameObject goParentPanel = null;
    public GameObject goPanelMain = null;
    public GameObject goPanelLogin = null;
    public GameObject goPanelOptions = null;
    public GameObject goPanelMessage = null;
    public GameObject goPanelLogout = null;
    public UIInput inMessageBox = null;
    public UILabel lbMsgCounter = null;
    int iCurrentPanel = PanelOptions;

    /// <summary>
    /// bSnapShotStart asks the next LateUpdate to capture; bSnapShotInProgress then polls for the
    /// file until it appears or fSnapshotTimeout runs out.
    /// </summary>
    bool bSnapShotStart = false;
    bool bSnapShotInProgress = false;
    float fSnapshotTimeout = 0.0f;

    string sPlayerMessage = string.Empty;
    bool bSnapEnabled = false;
    string sSnapshotFile = string.Empty;
    public UILabel lbSnapAddButton = null;
    public GameObject goSnapDisabled = null;

    public GameObject goLoginIncentive = null;
    public UILabel lbLoginIncentive = null;
    public GameObject goFollowIncentive = null;
    public UILabel lbFollowIncentive = null;
    public GameObject goFollowButtonOn = null;
    public GameObject goFollowButtonOff = null;

    public GameObject goShowObjectOverride1 = null;
    public GameObject goShowObjectOverride2 = null;
    public GameObject goShowObjectOverride3 = null;

    // Interface object(s)
    public ScreenCharacter scCharacterConnect = null;
    public GameObject goHideWhileActive = null;
    public GameObject goHideWhileActive2 = null;
    public SkinnedMeshRenderer mrHideWhileActive = null;

    public GameObject goContainer = null;
    public UITexture txPreview = null;


    /// <summary>
    /// Opening is refused while a login is underway, so in that case the call closes the popup
    /// instead.
    /// </summary>
    public void SetPopupActive(bool bState)
    {
        if (scTwitter.bTwitterIsLoggingIn)
        {
            bState = false;
        }

        this.gameObject.SetActive(bState);

        if (bState)
        {
            // Accounting for Tweet substs
            inMessageBox.characterLimit = 140 - scTwitter.sTweetTags.Length;
            // Refreshes the remaining-character counter against the limit just set, which is 140
            // minus the length of the tags appended to every tweet.
            this.ActionTWEnterMessage();

            InputCtrl.PushWindowFocus(this.transform);
            iCurrentPanel = PanelOptions;

            lbLoginIncentive.text = Localization.Get("STR_MISC_PLUS") + scVars.iIncentiveTwitter.ToString();
            lbFollowIncentive.text = Localization.Get("STR_MISC_PLUS") + scVars.iIncentiveFollow.ToString();

            // This is the path LateUpdate polls for the capture; it is rebuilt each time the popup
            // opens.
            sSnapshotFile = Application.persistentDataPath + Path.DirectorySeparatorChar + "boulderdash.png";

            // We don't have alpha-channels in this game, so we need to cut away non-essential material
            if (null != goHideWhileActive)
            {
                goHideWhileActive.SetActive(false);
            }
            if (null != goHideWhileActive2)
            {
                goHideWhileActive2.SetActive(false);
            }
            if (null != mrHideWhileActive)
            {
                mrHideWhileActive.enabled = false;
            }


            goLoginIncentive.SetActive(scTwitter.ShowLoginIncentive());
            goFollowIncentive.SetActive(scTwitter.ShowFollowIncentive());

            // Exactly one of the two follow buttons is shown, chosen by whether the follow reward
            // is still unclaimed.
            goFollowButtonOn.SetActive(scTwitter.ShowFollowIncentive());
            goFollowButtonOff.SetActive(!scTwitter.ShowFollowIncentive());


            if (null != goShowObjectOverride1)
            {
                goShowObjectOverride1.SetActive(true);
            }
            if (null != goShowObjectOverride2)
            {
                goShowObjectOverride2.SetActive(true);
            }
            if (null != goShowObjectOverride3)
            {
                goShowObjectOverride3.SetActive(true);
            }


            // Deleting the previous capture keeps LateUpdate from taking the old file for the new
            // one.
            if (File.Exists(sSnapshotFile))
            {
                File.Delete(sSnapshotFile);
            }


            // PanelNone hides the main panel while the screenshot is taken, unless the player is
            // logged out; then UpdateDisplay shows the login panel anyway.
            iCurrentPanel = PanelNone;
            UpdateDisplay();

            if (null != this.goParentPanel)
            {
                this.goParentPanel.SetActive(false);
            }


            // The container stays hidden until the capture finishes or times out; LateUpdate then
            // shows it with the options panel.
            goContainer.SetActive(false);
            bSnapShotStart = true;
            fSnapshotTimeout = 5.0f;
            bSnapEnabled = false;
            lbSnapAddButton.text = Localization.Get("STR_MISC_ADD");
            goSnapDisabled.SetActive(true);

            // Unsubscribed in the closing branch, so the back button closes the popup only while
            // it is open.
            InputCtrl.backPressedEvent += ActionBackButton;
            if (null != scCharacterConnect)
            {
                // Cleared by LateUpdate when the capture ends, whether or not the file appeared.
                scCharacterConnect.bWaitForTwitter = true;
            }
        }
        else
        {
            InputCtrl.PopWindowFocus(this.transform);
            InputCtrl.backPressedEvent -= ActionBackButton;

            // - Restore
            try
            {
                // nothing saved, assume best case, show
                if (null != goHideWhileActive)
                {
                    goHideWhileActive.SetActive(true);
                }
                if (null != goHideWhileActive2)
                {
                    goHideWhileActive2.SetActive(true);
                }
                if (null != mrHideWhileActive)
                {
                    mrHideWhileActive.enabled = true;
                }

                // Frees the preview texture that LateUpdate filled; any error while restoring is
                // swallowed, so the rest of the close has already run.
                if (null != txPreview.mainTexture)
                {
                    Resources.UnloadAsset(txPreview.mainTexture);
                }
            }
            catch
            {
            }
        }
    }


    void ActionBackButton()
    {
        this.SetPopupActive(false);
    }


    /// <summary>
    /// Every panel is switched off first so that only one ends up active; a logged-out player sees
    /// the login panel whatever iCurrentPanel holds.
    /// </summary>
    void UpdateDisplay()
    {
        // - Panel Main
        goPanelLogin.SetActive(false);
        goPanelOptions.SetActive(false);
        goPanelMessage.SetActive(false);
        goPanelLogout.SetActive(false);

        goPanelMain.SetActive(true);

        if (!scTwitter.bTwitterIsLoggedIn)
        {
            goPanelLogin.SetActive(true);
            this.SetActiveJoypadButton(goPanelLogin);
        }
        else if (iCurrentPanel == PanelOptions)
        {
            goPanelOptions.SetActive(true);
            this.SetActiveJoypadButton(goPanelOptions);
        }
        else if (iCurrentPanel == PanelMessage)
        {
            goPanelMessage.SetActive(true);
            this.SetActiveJoypadButton(goPanelMessage);
        }
        else if (iCurrentPanel == PanelLogout)
        {
            goPanelLogout.SetActive(true);
            this.SetActiveJoypadButton(goPanelLogout);
        }
        else
        {
            // Reached for PanelNone or any other id that matches no panel.
            goPanelMain.SetActive(false);
        }
    }


    /// <summary>
    /// The capture starts on the first LateUpdate after SetPopupActive has hidden the scene
    /// objects; later frames poll for the file.
    /// </summary>
    void LateUpdate()
    {
        if (bSnapShotStart)
        {
            bSnapShotStart = false;
            bSnapShotInProgress = true;

            Application.CaptureScreenshot("boulderdash.png");
        }
        else if (bSnapShotInProgress)
        {
            // If the file is found, it is loaded into the preview; if not, the 5-second unscaled
            // timeout counts down. Both outcomes release scCharacterConnect and show the container
            // with the options panel.
            if (File.Exists(sSnapshotFile))
            {
                bSnapShotInProgress = false;

                if (null != scCharacterConnect)
                {
                    scCharacterConnect.bWaitForTwitter = false;
                }


                // The empty loop below waits on the local file read in the same frame before the
                // image is copied.
                WWW wwwSnapshot = new WWW("file://" + sSnapshotFile);

                while (!wwwSnapshot.isDone)
                {
                }

                // Writes into the texture already assigned to txPreview, so that texture must be a
                // Texture2D.
                wwwSnapshot.LoadImageIntoTexture((Texture2D)txPreview.mainTexture);
                wwwSnapshot.Dispose();


                goContainer.SetActive(true);
                iCurrentPanel = PanelOptions;
                UpdateDisplay();
            }
            else
            {
                fSnapshotTimeout -= Time.unscaledDeltaTime;

                if (0.0f > fSnapshotTimeout)
                {
                    bSnapShotInProgress = false;

                    if (null != scCharacterConnect)
                    {
                        scCharacterConnect.bWaitForTwitter = false;
                    }

                    goContainer.SetActive(true);
                    iCurrentPanel = PanelOptions;
                    UpdateDisplay();
                }
            }
        }
    }


    /// <summary>
    /// Every panel passed here needs a child named "spExit" with a JoystickNav component, which
    /// then receives joypad focus.
    /// </summary>
    void SetActiveJoypadButton(GameObject goCurrent)
    {
        goCurrent.transform.FindChild("spExit").GetComponent<JoystickNav>().Activate();
    }


    /// <summary>
    /// The popup closes at once; the login continues in scTwitter, and SetPopupActive refuses to
    /// reopen the popup until the login ends.
    /// </summary>
    void ActionTWLogin()
    {
        scTwitter.TwitterLogin();

        this.SetPopupActive(false);
    }


    void ActionTWLogout()
    {
        scTwitter.TwitterLogout();

        this.SetPopupActive(false);
    }


    void ActionTWSelectMessage()
    {
        iCurrentPanel = PanelMessage;
        UpdateDisplay();
    }


    void ActionTWSelectLogout()
    {
        iCurrentPanel = PanelLogout;
        UpdateDisplay();
    }


    void ActionTWFollow()
    {
        scTwitter.TWFollow();

        this.SetPopupActive(false);
    }


    /// <summary>
    /// For example, with a limit of 100 and 30 typed characters, the counter shows 70.
    /// </summary>
    public void ActionTWEnterMessage()
    {
        sPlayerMessage = inMessageBox.value;

        lbMsgCounter.text = (inMessageBox.characterLimit - sPlayerMessage.Length).ToString();
    }


    void ActionTWInput()
    {
        // Selecting the input box is delayed by 0.1 seconds through Invoke.
        Invoke("SwitchToInputBox", 0.1f);
    }


    void SwitchToInputBox()
    {
        inMessageBox.isSelected = true;
    }


    /// <summary>
    /// Toggles whether the screenshot is attached; the button label switches between the add and
    /// remove strings.
    /// </summary>
    void ActionTWAddImage()
    {
        bSnapEnabled = !bSnapEnabled;

        lbSnapAddButton.text = Localization.Get((bSnapEnabled) ? "STR_MISC_REMOVE" : "STR_MISC_ADD");
        goSnapDisabled.SetActive(!bSnapEnabled);
    }


    void ActionTWTweet()
    {
        // A message under 4 characters gets a warning popup, and nothing is posted.
        if (4 > sPlayerMessage.Length)
        {
            UIController.GetInstance().LoadPopup("STR_TW_TWITTER", "STR_TW_MSGWARN", "STR_OK", null, null, true);
        }
        else
        {
            if (bSnapEnabled)
            {
                SoundManager.PlaySfx("UI/SFX/sfx_camera");
                // Sends the path of the capture taken when the popup opened.
                scTwitter.TwitterTweet(sPlayerMessage, sSnapshotFile);
            }
            else
            {
                scTwitter.TwitterTweet(sPlayerMessage);
            }


            if (null != goHideWhileActive)
            {
                goHideWhileActive.SetActive(false);
            }
            if (null != goHideWhileActive2)
            {
                goHideWhileActive2.SetActive(false);
            }
            if (null != mrHideWhileActive)
            {
                mrHideWhileActive.enabled = false;
            }


            // Once the confirmation is dismissed, the callback closes the popup and shows again
            // the scene objects hidden just above.
            UIController.GetInstance().LoadPopup("STR_TW_TWITTER", "STR_TW_POSTDONE", "STR_OK", null, delegate(bool success)
            {
                this.SetPopupActive(false);


                if (null != goHideWhileActive)
                {
                    goHideWhileActive.SetActive(true);
                }
                if (null != goHideWhileActive2)
                {
                    goHideWhileActive2.SetActive(true);
                }
                if (null != mrHideWhileActive)
                {
                    mrHideWhileActive.enabled = true;
                }
            }, true);
        }
    }


    void ActionTWPreset1()
    {
        inMessageBox.value = Localization.Get("STR_TW_PRESET1");
    }


    void ActionTWPreset2()
    {
        inMessageBox.value = Localization.Get("STR_TW_PRESET2");
    }


    void ActionTWPreset3()
    {
        inMessageBox.value = Localization.Get("STR_TW_PRESET3");
    }


    void ActionTWPreset4()
    {
        inMessageBox.value = Localization.Get("STR_TW_PRESET4");
    }


    void ActionTWPreset5()
    {
        inMessageBox.value = Localization.Get("STR_TW_PRESET5");
    }


    void ActionTWCancel()
    {
        this.SetPopupActive(false);
    }
}
