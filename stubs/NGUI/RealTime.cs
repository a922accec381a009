// Stands in for the NGUI toolkit: RealTime, time that runs on while Time.timeScale is 0.
using UnityEngine;

public static class RealTime
{
	public static float time { get { return Time.unscaledTime; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
