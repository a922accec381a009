using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class from which all the different controller inherit from
/// Sets the variable for the main controller and contains all the common function
/// </summary>
public class ScreenBase : MonoBehaviour
{
	/// <summary>
	/// Main Controller. It is static, so every screen's Awake overwrites the one reference that all
	/// screens share.
	/// </summary>
	private static Controller mainController;
	private static Dictionary<string, int> gr;
	#region Unity Functions
	
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// Sets the main controller to an object of the class Controller
	/// </summary>
	protected virtual void Awake()
	{
		// Until some ScreenBase has run Awake, GetController returns null.
		mainController = Controller.GetInstance ();
	}
	
	/// <summary>
	/// Start is called just before any of the Update methods is called the first time.
	/// Empty implementation to make this unity functio available
	/// </summary>
	void Start ()
	{
		
	}
	
	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// Empty implementation to make this unity functio available
	/// </summary>
	private void Update ()
	{
		
	}
	#endregion
	
	#region Functions 
	
	/// <summary>
	/// Gets the main controller object
	/// </summary>
	public Controller GetController()
	{
		return mainController;
	}
	#endregion
	
	#region Transition
	
	/// <summary>
	/// Collection of all things to do at start animation in
	/// </summary>
	public virtual void StartAnimatingIn()
	{
	}
	
	
	/// <summary>
	/// Collection of all things to do at finish animation in
	/// </summary>
	public virtual void FinishAnimatingIn()
	{
	}
	
	
	/// <summary>
	/// Collection of all things to do at start animation out
	/// </summary>
	public virtual void StartAnimatingOut()
	{
	}
	
	
	/// <summary>
	/// Collection of all things to do at finish aniamtion out
	/// </summary>
	public virtual void FinishAnimatingOut()
	{
	}
	
	
	
	/// <summary>
	/// Calls the start in animation function
	/// </summary>
	public void TransitionIn ()
	{
		// This only starts the animation; FinishAnimatingIn is never called from here.
		StartAnimatingIn();
	}

	
	/// <summary>
	/// Calls the start out animation function
	/// </summary>
	public void TransitionOut()
	{
		StartAnimatingOut();
	}
	
	#endregion
	
	#region UIController Calls
	
	/// <summary>
	/// Calls the move forward function of the UIController
	/// </summary>
	/// <param name='whereTo'>
	/// Where to.
	/// </param>
	public void MoveForward(string whereTo)
	{	
		UIController.GetInstance().MoveForward(whereTo);
	}
	
	/// <summary>
	/// Calls the move backward function of the UIController
	/// </summary>
	public void MoveBackward()
	{
		UIController.GetInstance().MoveBackward();
	}


	/// <summary>
	/// Creates a pop-up with a generic message for any network error
	/// </summary>
	public virtual void OnNetworkError(string reason = "", Action callback = null)
	{
		// The body slot takes a title id and the footer slot takes a message id.
		string bodyId = "STR_NETWORK_ERROR_GEN_TITLE";
		string footerId = "STR_NETWORK_ERROR_GEN_MESSAGE";
		// An empty or unrecognised reason keeps the generic title and message ids.
		switch (reason)
		{
			case "client_out_of_sync":
				bodyId = "STR_NETWORK_ERROR_OUT_OF_SYNC_TITLE";
				footerId = "STR_NETWORK_ERROR_OUT_OF_SYNC_MESSAGE";
				break;
			case "event_ended":
				bodyId = "STR_NETWORK_ERROR_EVENT_ENDED_TITLE";
				footerId = "STR_NETWORK_ERROR_EVENT_ENDED_MESSAGE";
				break;
			case "event_not_started":
				bodyId = "STR_NETWORK_ERROR_EVENT_NOT_RUNNING_TITLE";
				footerId = "STR_NETWORK_ERROR_EVENT_NOT_RUNNING_MESSAGE";
				break;			
			case "network":
				bodyId = "STR_NETWORK_ERROR_TITLE";
				footerId = "STR_NETWORK_ERROR_MESSAGE";
				break;
			default:
				break;
		}
		// Only display the networkerror if not in worldselect and not displaying twice
		if (UIController.GetInstance().currentState != UIController.State.InWorldSelect && !scVars.bNetworkErrorPopupVisible)
		{
			// The flag is set before the pop-up loads, so later errors are dropped until the OK
			// callback clears it. It lives in scVars, so it is shared across screens.
			scVars.bNetworkErrorPopupVisible = true;

			UIController.GetInstance().LoadNetworkPopup(bodyId, footerId, "STR_OK",null,  
				(success) =>
				{
					// The flag is cleared before leaving so a later error can show again. Every
					// reason ends on the title screen.
					scVars.bNetworkErrorPopupVisible = false;
					this.MoveForward("title");
				},true);
		}


	}


	#endregion

}
