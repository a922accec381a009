// Stand-in for the InControl input library: the active device is an idle, unattached one (sticks at
// rest); its AnyButton reports the start's keys JoystickButton0..19 while a joystick is attached
// (GAME_JOYSTICK), and nothing else is pressed.
using System.Linq;
using UnityEngine;

namespace InControl
{
	public sealed class InputControl
	{
		readonly KeyCode[] _aKeys;

		public InputControl(params KeyCode[] aKeys)
		{
			_aKeys = aKeys;
		}

		bool Attached
		{
			get { return 0 < Input.GetJoystickNames().Length; }
		}

		public bool IsPressed
		{
			get { return Attached && _aKeys.Any(Input.GetKey); }
		}

		public bool WasPressed
		{
			get { return Attached && _aKeys.Any(Input.GetKeyDown); }
		}
	}

	public sealed class TwoAxisInputControl
	{
		public float X
		{
			get { return 0f; }
		}

		public float Y
		{
			get { return 0f; }
		}
	}

	public sealed class InputDevice
	{
		public string Name
		{
			get { return "None"; }
		}

		public bool IsAttached
		{
			get { return false; }
		}

		public TwoAxisInputControl Direction { get; } = new TwoAxisInputControl();
		public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();
		/// <summary>
		/// Unlike InControl's device with nothing attached, whose AnyButton stays released, this
		/// one reads Unity's keys JoystickButton0 to JoystickButton19 whenever any joystick is
		/// listed, though IsAttached stays false.
		/// </summary>
		public InputControl AnyButton { get; } = new InputControl(Enumerable.Range(0, 20).Select(i => KeyCode.JoystickButton0 + i).ToArray());
		public InputControl LeftTrigger { get; } = new InputControl();
		public InputControl RightTrigger { get; } = new InputControl();
		public InputControl LeftBumper { get; } = new InputControl();
		public InputControl RightBumper { get; } = new InputControl();
		public InputControl Command { get; } = new InputControl();
		public InputControl Action1 { get; } = new InputControl();
		public InputControl Action2 { get; } = new InputControl();
		public InputControl Action3 { get; } = new InputControl();
		public InputControl Action4 { get; } = new InputControl();

		public bool MenuWasPressed
		{
			get { return false; }
		}
	}

	public static class InputManager
	{
		static readonly InputDevice _oNoDevice = new InputDevice();

		public static InputDevice ActiveDevice
		{
			get { return _oNoDevice; }
		}
	}
}
