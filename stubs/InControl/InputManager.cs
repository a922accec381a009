// Stand-in for the InControl input library: no game pad is attached, so the active device is an
// idle, unattached one (sticks at rest, nothing pressed).
namespace InControl
{
	public sealed class InputControl
	{
		public bool IsPressed
		{
			get { return false; }
		}

		public bool WasPressed
		{
			get { return false; }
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
		public InputControl AnyButton { get; } = new InputControl();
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
