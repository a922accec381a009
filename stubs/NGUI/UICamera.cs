// Stands in for the NGUI toolkit: UICamera, which turns input into NGUI's messages (OnPress, OnClick, OnDrag,
// OnSelect, OnKey) sent to UI objects. Nothing is hit-tested here: the start names the object it clicks or
// drags (Click, Drag); keys go to the selected object; a press on no object goes to fallThrough.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always }

	/// <summary>The state of one touch (id 0 and up) or mouse button (-1 left, -2 right, -3 middle).</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float clickTime;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted;
		public bool dragStarted;
	}

	public delegate void OnCustomInput();

	/// <summary>Called every frame from UICamera's Update, so a game can feed its own input.</summary>
	public static OnCustomInput onCustomInput;
	/// <summary>Gets the messages of presses that hit no UI object.</summary>
	public static GameObject fallThrough;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static int currentTouchID = -1;

	public bool allowMultiTouch = true;

	static GameObject _selected;
	static readonly Dictionary<int, MouseOrTouch> _touches = new Dictionary<int, MouseOrTouch>();
	static int _lastFrame = -1;

	/// <summary>The keys sent as OnKey: navigation, confirm and back, and the joystick buttons the game reads.</summary>
	static readonly KeyCode[] _keys =
	{
		KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow,
		KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Escape, KeyCode.Tab, KeyCode.Space, KeyCode.Backspace,
		KeyCode.JoystickButton1, KeyCode.JoystickButton9, KeyCode.JoystickButton10, KeyCode.JoystickButton11,
	};

	/// <summary>The object keys go to. Changing it sends OnSelect(false) to the old one, OnSelect(true) to the new.</summary>
	public static GameObject selectedObject
	{
		get { return _selected ? _selected : null; }
		set
		{
			if (_selected == value) return;
			GameObject old = _selected;
			_selected = value;
			if (old) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch touch;
		if (!_touches.TryGetValue(id, out touch)) _touches[id] = touch = new MouseOrTouch();
		return touch;
	}

	void Update()
	{
		// Several UI cameras share one input: only the first to update in a frame handles it.
		if (_lastFrame == Time.frameCount) return;
		_lastFrame = Time.frameCount;

		if (onCustomInput != null) onCustomInput();

		GameObject target = selectedObject;
		if (target == null) return;
		foreach (KeyCode key in _keys)
			if (Input.GetKeyDown(key)) target.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
		// The submit keys click the selected object, as a tap on it would.
		if (target && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) Click(target);
	}

	/// <summary>A tap on go (or, when go is null, on nothing, which goes to fallThrough) with the left
	/// mouse button at the pointer: press, select, release, click.</summary>
	public static void Click(GameObject go) { Click(go, null); }

	/// <summary>The same, held down while whilePressed runs (the start runs frames in it) before the release.</summary>
	public static void Click(GameObject go, System.Action whilePressed)
	{
		GameObject target = Press(go);
		if (target == null) return;
		if (go != null) selectedObject = go;
		if (whilePressed != null) whilePressed();
		Release(target);
		MouseOrTouch touch = GetTouch(currentTouchID);
		touch.clickTime = RealTime.time;
		target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A drag over go (or fallThrough when go is null) by delta screen pixels: press, then the finger moves
	/// over DragFrames frames (one OnDrag a frame), then release.</summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		GameObject target = Press(go);
		if (target == null) return;
		MouseOrTouch touch = GetTouch(currentTouchID);
		touch.dragged = target;
		touch.dragStarted = true;
		target.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
		for (int i = 0; i < DragFrames; i++)
		{
			if (i > 0) StandIn.Engine.Frame();
			touch.delta = delta / DragFrames;
			touch.totalDelta += touch.delta;
			touch.pos += touch.delta;
			lastTouchPosition = touch.pos;
			if (target) target.SendMessage("OnDrag", touch.delta, SendMessageOptions.DontRequireReceiver);
		}
		if (target) target.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
		Release(target);
	}

	/// <summary>The frames a drag lasts: a quarter of a second.</summary>
	public const int DragFrames = 8;

	static GameObject Press(GameObject go)
	{
		GameObject target = go != null ? go : fallThrough;
		if (target == null) return null;
		currentTouchID = -1;
		MouseOrTouch touch = GetTouch(currentTouchID);
		touch.pos = lastTouchPosition = Input.mousePosition;
		touch.delta = touch.totalDelta = Vector2.zero;
		touch.current = touch.pressed = target;
		touch.dragged = null;
		touch.pressStarted = true;
		touch.dragStarted = false;
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		return target;
	}

	static void Release(GameObject target)
	{
		MouseOrTouch touch = GetTouch(currentTouchID);
		touch.pressed = null;
		touch.pressStarted = false;
		if (target) target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}
}
