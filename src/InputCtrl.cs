/*
 * Merges InControl's active device, scMoga readings, the keyboard and the mouse into named axes
 * and buttons behind a static facade, and keeps one MonoBehaviour instance as a singleton. Every
 * button query passes three gates: the _allowInput switch, a per-frame list of consumed names, and
 * a countdown of ignored queries that starts after focus or pause changes. The instance is also
 * UICamera's fall-through target, so unhandled UI events land in the On* handlers. Those handlers
 * set per-frame flags that LateUpdate clears through ResetFlags after it fires the back-press
 * event. A static window-focus stack is kept alongside for other code to push and pop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class InputCtrl : MonoBehaviour {
        /// <summary>
        /// Back-press handlers. LateUpdate invokes only the most recently subscribed one, so
        /// earlier subscribers are skipped while a newer one is attached.
        /// </summary>
        public delegate void BackPressedDelegate();
        public static event BackPressedDelegate backPressedEvent;
        /// <summary>
        /// Set by the first Awake; GetInstance returns null until then.
        /// </summary>
        private static InputCtrl _instance;
        public static InputCtrl GetInstance() { return _instance; }
        /// <summary>
        /// Counts the remaining GetButton/GetButtonDown calls that are forced to false. It drops by
        /// one per call, not per frame, so two queries in a frame use it up twice as fast.
        /// </summary>
        private static int iIgnoreInputCounter = 0;
        /// <summary>
        /// Master gate checked by the query methods; the mousePosition property does not check it.
        /// </summary>
        private static bool _allowInput = true;
        /// <summary>
        /// Blocks only the powerup and Grab cases of GetButtonDown; GetButton's Grab is unaffected.
        /// </summary>
        private static bool _ignoreInputForTutorial = false;
        /// <summary>
        /// Latches: once any probe finds a controller it stays true, and IsJoystickConnected
        /// re-probes only while it is false.
        /// </summary>
        private static bool bIsStickConnected=false;
        protected InputCtrl() {}   // this is a singleton. As singleton, this cannot be constructed.

    /// <summary>
    /// A second instance destroys its whole GameObject and returns before touching _instance, so
    /// the first survives. The static consumed list is re-created here, which drops names consumed
    /// earlier.
    /// </summary>
    protected void Awake() {
        if(_instance != null && _instance != this) {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        mConsumed = new List<string>();
    }

    //! Called by Unity at app startup
    void Start()
    {
        // Clears the per-frame flags so they start false before any UI notification arrives.
        ResetFlags ();
        // Making this object UICamera's fall-through target routes UI events no collider handled
        // to OnPress, OnClick, OnDrag and the other handlers below.
        UICamera.fallThrough = gameObject;
                //initialize Moga Controller
                scMoga.MogaInit();
                // Probes once at startup. A found controller is reported as one analytics event,
                // remote or stick depending on the device-name check.
                IsJoystickConnected();
        if (bIsStickConnected)
        {
            if (IsOneButtonRemote ())
            { // Amazon-1 controller
                scGameAnalytics.GAnaEventWithValue("ctrl:remote", 1);
            }
            else
            {
                scGameAnalytics.GAnaEventWithValue("ctrl:stick", 1);
            }
        }
    }

    public static void EnableInputs()
    {
        _allowInput = true;
    }

    public static void DisableInputs()
    {
        _allowInput = false;
    }

    public static bool InputEnabled()
    {
        return _allowInput;
    }
    public static void TutorialIsActive()
    {
        _ignoreInputForTutorial = true;
    }

    public static void TutorialIsInactive()
    {
        _ignoreInputForTutorial = false;
    }

    public static bool IsJoystickConnected()
    {
        if (!bIsStickConnected)
        {
            // Any of three sources counts: scMoga, any joystick name Unity reports, or an attached
            // InControl active device.
            bIsStickConnected = (scMoga.IsMogaConnected() || (0 < Input.GetJoystickNames().Length) || InControl.InputManager.ActiveDevice.IsAttached);
        }

        return bIsStickConnected;
    }

    /// <summary>
    /// Fixed 32-slot stack with the top at index 0; null entries are empty slots.
    /// </summary>
    private static Transform[] WindowFocus = new Transform[32];
    /// <summary>
    /// Shifts every entry one slot deeper, dropping whatever was in the last slot, then places
    /// trFocus on top. Example: [A,B,null…] after pushing C becomes [C,A,B,null…].
    /// </summary>
    public static void PushWindowFocus (Transform trFocus)
    {
        for (int i = WindowFocus.Length-1; i > 0; i--)
        {
            WindowFocus[i] = WindowFocus[i-1];
        }
        WindowFocus [0] = trFocus;
    }

    /// <summary>
    /// Removes the first slot holding trFocus, which need not be the top, by shifting later entries
    /// up over it. Example: [C,A,B,null…] after popping A becomes [C,B,null…]. A transform not on
    /// the stack leaves it unchanged.
    /// </summary>
    public static void PopWindowFocus (Transform trFocus)
    {
        for (int i = 0; i < WindowFocus.Length-1; i++)
        {
            if (WindowFocus[i] == trFocus)
            {
                for (int j = i; j < (WindowFocus.Length-2); j++)
                {
                    WindowFocus[j] = WindowFocus[j+1];
                }
                break;
            }
        }
    }

    /// <summary>
    /// The top entry, or null when nothing has been pushed.
    /// </summary>
    public static Transform GetWindowFocus ()
    {
        return WindowFocus [0];
    }

    /// <summary>
    /// Exact, case-sensitive comparison of the active InControl device's name against a fixed
    /// string.
    /// </summary>
    public static bool IsOneButtonRemote ()
    {
        return "Amazon Fire TV Remote" == InControl.InputManager.ActiveDevice.Name;
    }

    //! Returns axis value (e.g. movement).
    public static float GetAxis(string axisName)
    {
        // The result is digital (-1, 0 or +1) except for the mouse axes, and 0 when input is
        // disabled or the name is unknown. Sources are tested in a fixed order and each match
        // overwrites fRet, so the last active source wins. Example: stick pushed right (+1) while
        // A is held gives -1, and A and D held together give +1 because D is tested later.
        float fRet = 0.0f;
        if (_allowInput)
        {
            // scMoga state is refreshed on every GetAxis call, before its stick and dpad fields
            // are read below.
            InControl.InputDevice inputDevice = InControl.InputManager.ActiveDevice;

                        // moga controller
                        scMoga.MogaUpdate();

            if ("Horizontal" == axisName)
            {
                // ±0.4 acts as a dead zone: X = 0.3 leaves 0, while X = 0.5 snaps to +1.
                if ( 0.4f < inputDevice.Direction.X)
                {
                    fRet = +1;
                }
                if ( -0.4f > inputDevice.Direction.X)
                {
                    fRet = -1;
                }
                                if ( 0.4f < scMoga.MogaStick0.x)
                                {
                                        fRet = +1;
                                }
                                if ( -0.4f > scMoga.MogaStick0.x)
                                {
                                        fRet = -1;
                                }
                if (Input.GetKey(KeyCode.A))
                {
                    fRet = -1;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    fRet = +1;
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    fRet = -1;
                }
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    fRet = +1;
                }
                                if (0 > scMoga.MogaDpad.x)
                                {
                                        fRet = -1;
                                }
                                if (0 < scMoga.MogaDpad.x)
                                {
                                        fRet = +1;
                                }
            }
            else if ("Vertical" == axisName)
            {
                // Same precedence as Horizontal, with W/S and Up/Down; positive means up.
                if ( 0.4f < inputDevice.Direction.Y)
                {
                    fRet = +1;
                }
                if ( -0.4f > inputDevice.Direction.Y)
                {
                    fRet = -1;
                }
                                if ( 0.4f < scMoga.MogaStick0.y)
                                {
                                        fRet = +1;
                                }
                                if ( -0.4f > scMoga.MogaStick0.y)
                                {
                                        fRet = -1;
                                }
                if (Input.GetKey(KeyCode.W))
                {
                    fRet = +1;
                }
                if (Input.GetKey(KeyCode.S))
                {
                    fRet = -1;
                }
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    fRet = +1;
                }
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    fRet = -1;
                }
                                if (0 > scMoga.MogaDpad.y)
                                {
                                        fRet = -1;
                                }
                                if (0 < scMoga.MogaDpad.y)
                                {
                                        fRet = +1;
                                }
            }
            else if ("GrabX" == axisName)
            {
                // GrabX and GrabY read only the right sticks of the two controller sources; no
                // keys map to them.
                if ( 0.4f < inputDevice.RightStick.X)
                {
                    fRet = +1;
                }
                if ( -0.4f > inputDevice.RightStick.X)
                {
                    fRet = -1;
                }
                                if ( 0.4f < scMoga.MogaStick1.x)
                                {
                                        fRet = +1;
                                }
                                if ( -0.4f > scMoga.MogaStick1.x)
                                {
                                        fRet = -1;
                                }
            }
            else if ("GrabY" == axisName)
            {
                if ( 0.4f < inputDevice.RightStick.Y)
                {
                    fRet = +1;
                }
                if ( -0.4f > inputDevice.RightStick.Y)
                {
                    fRet = -1;
                }
                                if ( 0.4f < scMoga.MogaStick1.y)
                                {
                                        fRet = +1;
                                }
                                if ( -0.4f > scMoga.MogaStick1.y)
                                {
                                        fRet = -1;
                                }
            }
            else if ("Mouse X" == axisName ||
                     "Mouse Y" == axisName)
            {
                // Mouse axes pass Unity's value through unsnapped, so they can be any float.
                fRet = Input.GetAxis(axisName);  
            }
        }

        return fRet;
    }

    //! Returns boolean value (e.g. button pressed/released? for discrete events).
    public static bool GetButton(string buttonName)
    {
        // "OK" reports a press edge (WasPressed), while Grab and the Scroll buttons report the
        // held state. A consumed name reads false until LateUpdate's ResetFlags clears the list.
        bool bRet = false;
        if (_allowInput && !Consumed(buttonName))
        {
            InControl.InputDevice inputDevice = InControl.InputManager.ActiveDevice;
            if ("OK" == buttonName)
            {
                bRet = (inputDevice.AnyButton.WasPressed) || (scMoga.Any());
            }
            else if ("Grab" == buttonName)
            {
                bRet = (inputDevice.LeftTrigger.IsPressed || inputDevice.RightTrigger.IsPressed ||
                        inputDevice.LeftBumper.IsPressed || inputDevice.RightBumper.IsPressed ||
                        Input.GetKey(KeyCode.Space) || scMoga.MogaL1 || scMoga.MogaR1);
            }
            else if ("ScrollLeft" == buttonName)
            {
                // ScrollLeft and ScrollRight reuse A and D, which also drive the Horizontal axis,
                // so one key can both scroll and move.
                bRet = (inputDevice.LeftTrigger.IsPressed || inputDevice.LeftBumper.IsPressed ||
                        Input.GetKey(KeyCode.A) || scMoga.MogaL1);
            }
            else if ("ScrollRight" == buttonName)
            {
                bRet = (inputDevice.RightTrigger.IsPressed || inputDevice.RightBumper.IsPressed ||
                        Input.GetKey(KeyCode.D) || scMoga.MogaR1);
            }
        }

        // Runs after the branch above, so calls made while input is disabled still count down.
        // ResetInputAxes clears Unity's key and axis state on each ignored call.
        if (0 < iIgnoreInputCounter)
        {
            iIgnoreInputCounter--;
            Input.ResetInputAxes();
            bRet = false;
        }
        return bRet;
    }

    //! Returns boolean value whether button has been pressed
    public static bool GetButtonDown(string buttonName)
    {
        // Mostly edge-triggered (WasPressed, GetKeyDown), but Grab uses IsPressed/GetKey and stays
        // true on every frame it is held.
        bool bRet = false;
        if (_allowInput)
        {
            InControl.InputDevice inputDevice = InControl.InputManager.ActiveDevice;
            // A consumed "Pause" reads false for the rest of the frame, as its readers expect.
            if ("Pause" == buttonName && !Consumed(buttonName))
            {
                bRet = (inputDevice.Command.WasPressed ||
                        inputDevice.MenuWasPressed ||
                        Input.GetKeyDown(KeyCode.Menu) ||
                        Input.GetKeyDown(KeyCode.Tab) ||
                        Input.GetKeyDown(KeyCode.JoystickButton9) ||
                        Input.GetKeyDown(KeyCode.JoystickButton10) ||
                                                scMoga.Select() || scMoga.Start());
            }
            else if (!Consumed(buttonName))
            {
                // JoystickButton9 and JoystickButton10 are also Pause keys, so one press of either
                // can read as both OK and Pause in the same frame.
                if ("OK" == buttonName)
                {
                    bRet = (inputDevice.AnyButton.WasPressed ||
                            Input.GetKeyDown(KeyCode.Return) ||
                                                        scMoga.BtnA() || scMoga.BtnB() || scMoga.BtnX() || scMoga.BtnY() ||
                            Input.GetKeyDown(KeyCode.JoystickButton9) ||
                            Input.GetKeyDown(KeyCode.JoystickButton10));
                }
                else if ("PowerupGreen" == buttonName && !_ignoreInputForTutorial)
                {
                    // Action1–4, number keys 1–4 and scMoga A/B/X/Y map to the green, red, blue
                    // and yellow powerups. While the tutorial flag is set these names match no
                    // branch and return false.
                    bRet = (inputDevice.Action1.WasPressed || Input.GetKeyDown(KeyCode.Alpha1) || scMoga.BtnA());
                }
                else if ("PowerupRed" == buttonName && !_ignoreInputForTutorial)
                {
                    bRet = (inputDevice.Action2.WasPressed || Input.GetKeyDown(KeyCode.Alpha2) || scMoga.BtnB());
                }
                else if ("PowerupBlue" == buttonName && !_ignoreInputForTutorial)
                {
                    bRet = (inputDevice.Action3.WasPressed || Input.GetKeyDown(KeyCode.Alpha3) || scMoga.BtnX());
                }
                else if ("PowerupYellow" == buttonName && !_ignoreInputForTutorial)
                {
                    bRet = (inputDevice.Action4.WasPressed || Input.GetKeyDown(KeyCode.Alpha4) || scMoga.BtnY());
                }
                else if ("Grab" == buttonName && !_ignoreInputForTutorial)
                {
                    bRet = (inputDevice.LeftTrigger.IsPressed || inputDevice.RightTrigger.IsPressed ||
                            inputDevice.LeftBumper.IsPressed || inputDevice.RightBumper.IsPressed ||
                            Input.GetKey(KeyCode.Space) || scMoga.MogaL1 || scMoga.MogaR1);
                }
            }
        }

        // Same countdown as GetButton; both methods draw from the one shared counter.
        if (0 < iIgnoreInputCounter)
        {
            iIgnoreInputCounter--;
            Input.ResetInputAxes();
            bRet = false;
        }
        return bRet;
    }

    //! Application focus changed external from InControl (usually set in ApplicationPause/Focus)
    public static void BDApplicationFocus(bool bFocus)
    {
        // bFocus is not read: gaining and losing focus both make the next 12 button queries return
        // false and clear Unity's input state.
        iIgnoreInputCounter = 12;
        Input.ResetInputAxes();
    }

    //! Application pause changed external from InControl (usually set in ApplicationPause/Focus)
    public static void BDApplicationPause(bool bPause)
    {
        // Handles pause exactly as focus is handled, regardless of bPause.
        iIgnoreInputCounter = 12;
        Input.ResetInputAxes();
    }

    //! Returns boolean value whether key has been pressed by keycode. Usually used for debugging purposes
    public static bool GetKey(KeyCode key)
    {
        // The raw key and mouse wrappers check only _allowInput; consumed names and the ignore
        // countdown do not affect them.
        if (_allowInput)
        {
            return Input.GetKey(key);
        }
        else
        {
            return false;
        }
    }
    //! Returns boolean value whether key has been pressed - string version for easier scripting
    public static bool GetKeyDown(string key)
    {
        if (_allowInput)
        {
            return Input.GetKeyDown(key);
        }
        else
        {
            return false;
        }
    }
    //! Returns boolean value whether key has been pressed by keycode. Usually used for debugging purposes
    public static bool GetKeyDown(KeyCode key)
    {
        if (_allowInput)
        {
            return Input.GetKeyDown(key);
        }
        else
        {
            return false;
        }
    }

    //! returns current mouseposition. Usually used for debugging instead of calling Input.mousePosition directly
    public Vector3 mousePosition
    {
        // Instance property with no _allowInput check, so it returns the position even while input
        // is disabled.
        get
        {
            return Input.mousePosition;
        }
    }
    //! returns if a mouse button was pressed. Mouse buttons: 0 = left, 1 = right, 2 = middle
    public static bool GetMouseButton(int button)
    {
        // The button index is passed straight to Unity.
        if (_allowInput)
        {
            return Input.GetMouseButton(button);
        }
        else
        {
            return false;
        }
    }
    //! returns if a mouse button was pressed. Mouse buttons: 0 = left, 1 = right, 2 = middle
    public static bool GetMouseButtonDown(int button)
    {
        if (_allowInput)
        {
            return Input.GetMouseButtonDown(button);
        }
        else
        {
            return false;
        }
    }

    //! Called by Unity at the end of the frame
    void LateUpdate()
    {
        // GetInvocationList returns handlers in subscription order, so the last index is the
        // newest. The null check covers an event with no subscribers, and DynamicInvoke needs no
        // arguments because the delegate takes none.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton11))
        {
            if (null != backPressedEvent)
            {
                Delegate[] delegates = backPressedEvent.GetInvocationList();
                delegates[delegates.Length - 1].DynamicInvoke();
            }
        }

        // Flags set by this frame's UI notifications stay readable until this point and are
        // cleared before the next frame.
        ResetFlags ();
    }

    /// <summary>
    /// Resets the temporary flags at the end of the frame
    /// </summary>

    void ResetFlags ()
    {
        // mHovering, mTouching, mDownId and mDraggedSinceDown are left alone here because they
        // track state across frames; only OnHover and OnPress change them.
        mSelectedNewObject = false;
        mClicked = false;
        mDoubleClicked = false;
        mPressed = false;
        mDragDelta = Vector2.zero;
        mScrollDelta = 0;
        mDragObject = null;
        mClickedObject = null;
        mKey = KeyCode.None;
        if (null != mConsumed)
        {
            mConsumed.Clear();
        }
    }

    private bool mHovering	 		= false;
    private bool mPressed			= false;
    private bool mTouching			= false;
    private bool mClicked			= false;
    private bool mDoubleClicked		= false;
    private bool mSelectedNewObject = false;
    private bool mDraggedSinceDown	= false;
    /// <summary>
    /// int.MinValue means no active touch. TouchPosition only uses ids above -1, so smaller ids
    /// yield Vector2.zero.
    /// </summary>
    private int  mDownId			= int.MinValue;
    private Vector2 mDragDelta		= Vector2.zero;
    private GameObject mDragObject	= null;
    private Transform  mClickedObject	= null;
    private float mScrollDelta		= 0f;
    private KeyCode	mKey			= KeyCode.None;
    private static List<string> mConsumed = null;

    //! Last known hover state (if true, mouse is currently hovering over a collider)
    public bool Hovering { get { return mHovering; } }

    //! Last known press state
    public bool Touching { get { return mTouching; } }

    //! Last known press state
    public bool Pressed { get { return mPressed; } }

    //! Last known touch event
    public bool Clicked { get { return mClicked; } }

    //! Last known double-click event
    public bool DoubleClicked { get { return mDoubleClicked; } }

    //! Whether a new object was selected this frame
    public bool SelectedNewObject { get { return mSelectedNewObject; } }

    //! Delta of the drag motion in pixels
    public Vector2 DragDelta { get { return mDragDelta; } }

    //! Object under touch if being dragged to another
    public GameObject DragObject { get { return mDragObject; } }

    //! Object clicked on, only set once when it has been clicked on
    public Transform ClickedObject { get { return mClickedObject; } }

    //! Scroll distance
    public float ScrollDelta { get { return mScrollDelta; } }

    //! Last pressed key
    public KeyCode PressedKey { get { return mKey; } }

    /// <summary>
    /// Non-zero only while a press is held and its id is 0 or more.
    /// </summary>
    public Vector2 TouchPosition { get { return (mTouching && -1 < mDownId ? GetTouch (mDownId).pos : Vector2.zero); } }

    //! Returns information on a specific touch point
    public TouchInstance GetTouch (int id)
    {
        // Wraps UICamera's record for this id in a fresh TouchInstance; null when UICamera has
        // none.
        var touch = UICamera.GetTouch(id);
        if (null == touch)
        {
            return null;
        }
        else
        {
            return new TouchInstance(touch);
        }
    }

    //! Notification thrown when the mouse hovers over the object
    void OnHover(bool isOver) { mHovering = isOver; }

    //! Notification thrown when the object is pressed (no distinction between mouse and touch events)
    void OnPress(bool isDown)
    {
        // A down event while already touching does not replace the tracked id. Any other event
        // ends the touch only when its id equals the id that started it, so a second pointer
        // lifting leaves the first touch active.
        var id = UICamera.currentTouchID;

        if (isDown && !mTouching)
        {
            mPressed = true;
            mTouching = true;
            mDownId = id;
            mDraggedSinceDown = false;
        }
        else if (id == mDownId)
        {	
            mTouching = false;
            mDownId = int.MinValue;
        }
    }

    //! Notification thrown when the mouse click event occurs on the object (release without dragging)
    void OnClick()
    {
        // Suppressed when OnDrag fired at any point since the press began.
        if (!mDraggedSinceDown)
        {
            mClicked = true;
        }
    }

    //! Notification thrown when the double-click event occurs (click done twice quickly)
    void OnDoubleClick() { mDoubleClicked = true; }

    //! Notification thrown when the object is selected (via a controller for example)
    void OnSelect(bool selected) { mSelectedNewObject = true; }

    //! Notification thrown when the object is being dragged with the mouse button down
    void OnDrag(Vector2 delta)
    {
        // Overwrites rather than accumulates, so only the last drag delta of the frame remains.
        mDragDelta = delta;
        mDraggedSinceDown = true;
    }

    //! Notification thrown when the object is dragged and dropped over a collider
    void OnDrop(GameObject drag) { mDragObject = drag; }

    //! Notification thrown when the mouse scroll wheel is adjusted
    void OnScroll(float delta) { mScrollDelta = delta; }

    //! Notification the is used to listen to key input
    void OnKey(KeyCode key) { mKey = key;	}

    /// <summary>
    /// Field-by-field copy taken when GetTouch runs, so value fields such as pos and delta keep the
    /// values they had at that moment.
    /// </summary>
    public class TouchInstance : UICamera.MouseOrTouch
    {
        public TouchInstance (UICamera.MouseOrTouch touch)
        {
            clickNotification = touch.clickNotification;
            clickTime = touch.clickTime;
            current = touch.current;
            delta = touch.delta;
            dragged = touch.dragged;
            dragStarted = touch.dragStarted;
            pos = touch.pos;
            pressed = touch.pressed;
            pressedCam = touch.pressedCam;
            pressStarted = touch.pressStarted;
            totalDelta = touch.totalDelta;
            touchBegan = touch.touchBegan;
        }
    };

    /// <summary>
    /// GetButton and GetButtonDown return false for this name until ResetFlags clears the list in
    /// LateUpdate. Duplicates are harmless because Clear removes them all. The list exists only
    /// after Awake has run.
    /// </summary>
    public static void Consume (string button)
    {
        mConsumed.Add (button);
    }

    /// <summary>
    /// Linear, exact, case-sensitive string match.
    /// </summary>
    private static bool Consumed (string button)
    {
        return mConsumed.Contains (button);
    }
}
