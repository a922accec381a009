// Stand-in for the PowerA Moga controller plug-in (Android): no controller is connected, so every key
// reads released and every axis at rest.
using UnityEngine;

public sealed class Moga_Controller
{
	// key codes (Android KeyEvent values)
	public static readonly int KEYCODE_DPAD_UP = 19;
	public static readonly int KEYCODE_DPAD_DOWN = 20;
	public static readonly int KEYCODE_DPAD_LEFT = 21;
	public static readonly int KEYCODE_DPAD_RIGHT = 22;
	public static readonly int KEYCODE_BUTTON_A = 96;
	public static readonly int KEYCODE_BUTTON_B = 97;
	public static readonly int KEYCODE_BUTTON_X = 99;
	public static readonly int KEYCODE_BUTTON_Y = 100;
	public static readonly int KEYCODE_BUTTON_L1 = 102;
	public static readonly int KEYCODE_BUTTON_R1 = 103;
	public static readonly int KEYCODE_BUTTON_L2 = 104;
	public static readonly int KEYCODE_BUTTON_R2 = 105;
	public static readonly int KEYCODE_BUTTON_THUMBL = 106;
	public static readonly int KEYCODE_BUTTON_THUMBR = 107;
	public static readonly int KEYCODE_BUTTON_START = 108;
	public static readonly int KEYCODE_BUTTON_SELECT = 109;

	// key states: 0 down, 1 up
	public const int ACTION_DOWN = 0;
	public const int ACTION_UP = 1;

	public float getAxisValue( int axis )
	{
		return 0f;
	}

	public int getKeyCode( int keyCode )
	{
		return ACTION_UP;
	}
}

public sealed class Moga_ControllerManager : MonoBehaviour
{
	public Moga_Controller sMogaController = new Moga_Controller();

	public bool isControllerConnected()
	{
		return false;
	}
}
