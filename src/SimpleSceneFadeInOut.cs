/*
 * Runs a timed sequence on unscaled time: a 0.5 s wait, a one-second fade of spFade's alpha from 1
 * toward 0, a ten-second hold, then a one-second fade back toward 1, after which the application
 * quits.
 */
using UnityEngine;

/// <summary>
/// A simple fade in/out control for usage on a simple logo or other scene like it.
/// </summary>
public class SimpleSceneFadeInOut : MonoBehaviour
{
	int		iState;
	float	fTimer		= 0.5f;
	public UISprite spFade;

	void OnApplicationQuit() { }
	void OnApplicationPause() { }

	public void OnActionExit()
	{
		// Only the hold can be cut short, so Escape or joystick button 1 does nothing during the
		// waits or fades.
		if (iState == 2)
		{
			iState = 3;
			fTimer = 1f;
		}
	}

	void Update ()
	{
		fTimer -= Time.unscaledDeltaTime;
		if (iState == 0)
		{
			if (0f >= fTimer)
			{
				iState = 1;
				fTimer = 1f;
			}			
		}
		else if (iState == 1)
		{
			if (0f >= fTimer)
			{
				iState = 2;
				fTimer = 10f;
			}
			else
			{
				spFade.alpha = fTimer;
			}
		}
		else if (iState == 2)
		{
			if (0f >= fTimer)
			{
				iState = 3;
				fTimer = 1f;
			}
		}
		else if (iState == 3)
		{
			if (0f >= fTimer)
			{
				Application.Quit();
			}
			else
			{
				spFade.alpha = 1f - fTimer;
			}
		}
		if (Input.GetKeyDown( KeyCode.JoystickButton1 ) || Input.GetKeyDown( KeyCode.Escape ) )
		{
			OnActionExit();
		}
	}
}
