// Stands in for the NGUI toolkit: UIRoot, the top of a UI hierarchy.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	static readonly List<UIRoot> _roots = new List<UIRoot>();

	void OnEnable() { _roots.Add(this); }
	void OnDisable() { _roots.Remove(this); }

	/// <summary>Sends the message to every object under every active UIRoot.</summary>
	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in _roots.ToArray())
			if (root) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}
}
