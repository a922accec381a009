/// <summary>
/// Moga mobile gaming controller library.
/// 
///	Compiled from the Moga documentation, stripped down and packaged
///	for easier use.
/// </summary>
using UnityEngine;

/**
 *	Our Moga controller library.  Provides static functions for accessing the Moga 
 *	controller functionality on all Android platforms
 */
public sealed class scMoga {
	
	//////////////////////////
	//	STATIC DATA CLASSES
	/////////////////////////

	static Moga_Controller		obMogaLink = null;
	static Moga_ControllerManager	obMogaManager = null;
	
	/// <summary>
	/// Overwritten each MogaUpdate, from axes 0/1, 2/3 and 4/5 in turn.
	/// </summary>
	public static Vector2			MogaStick0 = new Vector2();
	public static Vector2			MogaStick1 = new Vector2();
	public static Vector2			MogaStick2 = new Vector2();
	
	public static Vector2	MogaDpad = new Vector2();
	
	public static bool	MogaL1 = false;
	public static bool	MogaR1 = false;
	
	public static bool	MogaL2 = false;
	public static bool	MogaR2 = false;
	
	public static bool	MogaAny = false;
	
	/// <summary>
	/// One latch per debounced button, indexed 0..7 by the calls below; true means the button was
	/// last seen released.
	/// </summary>
	static bool	[]bBtnUp = new bool[8];
	
	
	////////////////////////////
	//	Set up supporting vars
	////////////////////////////
	public static void MogaInit()
	{
		// Needs a scene object with exactly this name carrying the manager component.
		obMogaManager = GameObject.Find("MogaControllerManager").GetComponent<Moga_ControllerManager>();
		
		// Start every latch as released so a button already held at init still reports one press.
		for (int i = 0; i < bBtnUp.Length; i++)
			bBtnUp[i] = true;
	}
	
	
	
	
	/////////////////////////
	//	Check connection
	////////////////////////
	public static bool IsMogaConnected()
	{
		bool	bRetVal = false;
		
		//	if we didn't init before lets just do it now
		if(obMogaManager == null)
			MogaInit();
		
		// Init runs lazily here, but MogaUpdate and GetButtonState do not call it and need the
		// manager set first.
		bRetVal = obMogaManager.isControllerConnected();
		
		return bRetVal;
	}
		
	
	
	
	/**
	 *	This should be called once per frame in the Update() function
	 */
	public static void MogaUpdate()
	{
		//	sets the pointer to our updated controller object...
		obMogaLink = obMogaManager.sMogaController;
		
		//	now set the vars
		MogaStick0.x = obMogaLink.getAxisValue(0);
		MogaStick0.y = obMogaLink.getAxisValue(1);
		
		MogaStick1.x = obMogaLink.getAxisValue(2);
		MogaStick1.y = obMogaLink.getAxisValue(3);
		
		MogaStick2.x = obMogaLink.getAxisValue(4);
		MogaStick2.y = obMogaLink.getAxisValue(5);
		
		// Opposite directions cancel: left and right together give 0, left alone gives -1.
		MogaDpad.x = ( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_DPAD_LEFT) == 0)	?	-1.0f : 0.0f ) + 
				( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_DPAD_RIGHT) == 0)	?	1.0f : 0.0f );
				
		MogaDpad.y = ( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_DPAD_DOWN) == 0)	?	-1.0f : 0.0f ) + 
				( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_DPAD_UP) == 0)	?	1.0f : 0.0f );
				
		MogaL1 = ( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_BUTTON_L1) == 0 ) );
		MogaR1 = ( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_BUTTON_R1) == 0 ) );
		
		MogaL2 = ( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_BUTTON_L2) == 0 ) );
		MogaR2 = ( (	obMogaLink.getKeyCode(Moga_Controller.KEYCODE_BUTTON_R2) == 0 ) );
	}
	
	

	

	//////////////////////////
	//	Button States
	//////////////////////////
	public static bool	ThumbL() { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_THUMBL, 0 ); }
	/// <summary>
	/// Each button must keep its own bounce index; sharing one would let one button's release
	/// re-arm another.
	/// </summary>
	public static bool	ThumbR() { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_THUMBR, 1 ); }
	
	public static bool	Start()  { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_START, 2 ); }
	public static bool	Select() { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_SELECT, 3 ); }
	
	public static bool	BtnA() { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_A, 4 ); }
	public static bool	BtnB() { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_B, 5 ); }
	
	public static bool	BtnX() { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_X, 6 ); }
	public static bool	BtnY() { return GetButtonState(Moga_Controller.KEYCODE_BUTTON_Y, 7 ); }
	
	//	Determines if a button was pressed
	public static bool Any()
	{
		// Every button is read even after one is true, so each latch updates this frame;
		// short-circuiting would skip the rest and miss their releases.
		return(	ThumbL() | ThumbR() | Start() | Select() | BtnA() | BtnB() | BtnX() | BtnY() );
	}


	//	returns whether or not the button was pressed
	static bool GetButtonState(int iKeycode, int iBounceIndex )
	{
		bool	bRetVal = false;
		// A key code of 0 means pressed here; every button and d-pad read in this class uses that
		// same test.
		bool	bKeyDown = (obMogaManager.sMogaController.getKeyCode(iKeycode) == 0);
		
		// Reports true only on the frame the button goes down; holding it returns false until it
		// is released and pressed again.
		if(bBtnUp[iBounceIndex] == true)
		{
			if(bKeyDown == true)
			{
				bRetVal = true;
				bBtnUp[iBounceIndex] = false;
			}
		}
		else
		{
			if(bKeyDown == false)
				bBtnUp[iBounceIndex] = true;
		}
		
		return bRetVal;
	}
	

}
