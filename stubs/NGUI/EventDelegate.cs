// Stands in for the NGUI toolkit: EventDelegate, a call set in the inspector (a target and a method name),
// as a tween's onFinished list holds them.
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName = "";

	public void Execute()
	{
		if (target && !string.IsNullOrEmpty(methodName))
			target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
	}
}
