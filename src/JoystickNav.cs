/*
 * Moves a menu highlight between items with a gamepad. Each item links to up to four neighbours
 * per direction, a primary and three alternates. The selected item shows its Hilite, reads the
 * axes in Update and passes selection to the first neighbour that is active in the hierarchy. On
 * the OK button it calls its ButtonBack or sends ParentMethod upward. If no joystick is connected
 * when it is enabled, it hides the highlight and disables itself. Input is ignored unless the item
 * sits under the window that InputCtrl reports as focused, and every Activate records the item in
 * scVars.scLastActiveControl.
 */
using UnityEngine;

public sealed class JoystickNav : MonoBehaviour
{
    public JoystickNav Left;
    public JoystickNav Right;
    public JoystickNav Up;
    public JoystickNav Down;

    public JoystickNav AltLeft;
    public JoystickNav AltRight;
    public JoystickNav AltUp;
    public JoystickNav AltDown;

    public JoystickNav Alt2Left;
    public JoystickNav Alt2Right;
    public JoystickNav Alt2Up;
    public JoystickNav Alt2Down;

    public JoystickNav Alt3Left;
    public JoystickNav Alt3Right;
    public JoystickNav Alt3Up;
    public JoystickNav Alt3Down;

    public GameObject Hilite;
    public bool StartHere;

    public string ParentMethod = string.Empty;
    public string ParentScrollLeft = string.Empty;
    public string ParentScrollRight = string.Empty;

    /// <summary>
    /// Axis latches: a push past 0.5 allows one move, then that axis reads zero until it falls
    /// below 0.1.
    /// </summary>
    bool bLockX = false;
    bool bLockY = false;
    bool bEnabled = false;
    bool bIsJoystickAttached;
    /// <summary>
    /// fClickTimer is the delay in seconds before OK is accepted, and fTimer the delay before any
    /// input is read; Activate shortens both to 0.1 s.
    /// </summary>
    float fClickTimer = 0.5f;
    float fTimer = 1f;
    scVars scVarConnect = null;

    void OnEnable()
    {
        this.scVarConnect = GameObject.Find("/Social").GetComponent<scVars>();

        if (InputCtrl.IsJoystickConnected())
        {
            bIsJoystickAttached = true;

            // Only items flagged StartHere select themselves when enabled, and the others start
            // unhighlighted.
            if (this.StartHere == true)
            {
                Activate();
            }
            else
            {
                this.Hilite.SetActive(false);
                bEnabled = false;
            }
        }
        else
        {
            bIsJoystickAttached = false;
            this.Hilite.SetActive(false);
            bEnabled = false;
            this.enabled = false;
        }
    }

    public void Activate()
    {
        // If Activate runs before OnEnable, the joystick state is unknown, so OnEnable runs first;
        // with no joystick it also disables this component.
        if (null == scVarConnect)
        {
            this.OnEnable();
        }

        if (true == bIsJoystickAttached)
        {
            Hilite.SetActive(true);

            // hide the MHT label
            Transform trChild = Hilite.transform.FindChild("lbMHT");
            if (null != trChild)
            {
                trChild.gameObject.SetActive(false);
            }

            bEnabled = true;
            fClickTimer = 0.1f;
            fTimer = 0.1f;
        }

        // This is recorded even when no joystick is attached and nothing is highlighted.
        scVars.scLastActiveControl = this;
    }

    /// <summary>
    /// Moves to the next candidate only while the current one exists but is inactive in the
    /// hierarchy, and a null link ends the chain. If Right is inactive and AltRight is null, the
    /// result is null. If all four are inactive, D comes back inactive, so the caller checks again.
    /// </summary>
    JoystickNav GetNavTarget(
        JoystickNav navA,
        JoystickNav navB,
        JoystickNav navC,
        JoystickNav navD)
    {
        JoystickNav navTarget = navA;
        if (null != navTarget)
        {
            if (false == navTarget.gameObject.activeInHierarchy)
            {
                navTarget = navB;
            }
        }
        if (null != navTarget)
        {
            if (false == navTarget.gameObject.activeInHierarchy)
            {
                navTarget = navC;
            }
        }
        if (null != navTarget)
        {
            if (false == navTarget.gameObject.activeInHierarchy)
            {
                navTarget = navD;
            }
        }
        return navTarget;
    }

    public void Deactivate()
    {
        Hilite.SetActive(false);
        bEnabled = false;
    }

    public bool IsSelected()
    {
        return bEnabled;
    }

    void Update()
    {
        if ((true == bEnabled) && (true == bIsJoystickAttached))
        {
            bool bValidWindow = true;

            bool bButtonDown;

            // Input
            bButtonDown = InputCtrl.GetButton("OK");

            // get window focus
            Transform trFocus = InputCtrl.GetWindowFocus();
            // With a focused window, only items that have it among their ancestors react, and the
            // item's own transform is not compared.
            if (null != trFocus)
            {
                bValidWindow = false;
                Transform trParent = base.transform.parent;
                while (null != trParent)
                {
                    if (trParent == trFocus)
                    {
                        bValidWindow = true;
                        break;
                    }
                    trParent = trParent.parent;
                }
            }

            // Stick and grab axes are summed, so either can steer, and the total can go beyond 1
            // in size.
            float fHorizontal = InputCtrl.GetAxis("Horizontal") + InputCtrl.GetAxis("GrabX");
            float fVertical = InputCtrl.GetAxis("Vertical") + InputCtrl.GetAxis("GrabY");

            // Trace: 0.8 sets the latch but still moves this frame; 0.3 next frame reads as 0;
            // 0.05 clears the latch, yet that frame still reads 0.
            if (bLockX)
            {
                if (0.1f > Mathf.Abs(fHorizontal))
                {
                    bLockX = false;
                }

                fHorizontal = 0f;
            }
            else
            {
                if (0.5f < Mathf.Abs(fHorizontal))
                {
                    bLockX = true;
                }
            }

            if (bLockY)
            {
                if (0.1f > Mathf.Abs(fVertical))
                {
                    bLockY = false;
                }

                fVertical = 0f;
            }
            else
            {
                if (0.5f < Mathf.Abs(fVertical))
                {
                    bLockY = true;
                }
            }

            if (true == bValidWindow)
            {
                // Unscaled time keeps navigation working while the game's time scale is zero. Only
                // Activate resets fTimer, so the wait applies just after selection.
                fTimer -= Time.unscaledDeltaTime;

                if (0f > fTimer)
                {
                    JoystickNav navNew = null;

                    // Horizontal is tested first, so a diagonal moves sideways only. The scroll
                    // message goes up on every push, even when no neighbour is found.
                    if (0.5f < fHorizontal)
                    {
                        navNew = this.GetNavTarget(this.Right, this.AltRight, this.Alt2Right, this.Alt3Right);
                        if (string.Empty != this.ParentScrollRight)
                        {
                            this.SendMessageUpwards(this.ParentScrollRight, this.gameObject, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    else if (-0.5f > fHorizontal)
                    {
                        navNew = this.GetNavTarget(this.Left, this.AltLeft, this.Alt2Left, this.Alt3Left);
                        if (string.Empty != this.ParentScrollLeft)
                        {
                            this.SendMessageUpwards(this.ParentScrollLeft, this.gameObject, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    else if (0.5f < fVertical)
                    {
                        navNew = this.GetNavTarget(this.Up, this.AltUp, this.Alt2Up, this.Alt3Up);
                    }
                    else if (-0.5f > fVertical)
                    {
                        navNew = this.GetNavTarget(this.Down, this.AltDown, this.Alt2Down, this.Alt3Down);
                    }

                    if ((null != navNew) && navNew.gameObject.activeInHierarchy)
                    {
                        // This item drops its selection before activating the target, so only one
                        // item stays selected.
                        bEnabled = false;
                        navNew.Activate();
                        this.Hilite.SetActive(false);
                    }

                    if (0f < fClickTimer)
                    {
                        fClickTimer -= Time.unscaledDeltaTime;
                    }
                    else
                    {
                        if (bButtonDown)
                        {
                            // After a press, OK is ignored for another 0.5 s.
                            fClickTimer = 0.5f;

                            // A ButtonBack component takes precedence over ParentMethod, and only
                            // the ParentMethod path plays the select sound.
                            if (null != base.GetComponent<ButtonBack>())
                            {
                                base.GetComponent<ButtonBack>().OnClick();
                            }
                            else
                            {
                                this.SendMessageUpwards(ParentMethod, gameObject, SendMessageOptions.DontRequireReceiver);
                                SoundManager.PlaySfx("UI/SFX/Select");
                            }

                            InputCtrl.Consume("OK");
                        }
                    }
                }
            }
        }
    }
}
