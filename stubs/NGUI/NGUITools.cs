// Stands in for the NGUI toolkit: NGUITools, helpers for UI objects.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of the prefab placed under the parent, at its origin, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go) go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go && go.activeInHierarchy;
	}

	/// <summary>Nothing is heard here.</summary>
	public static void PlaySound(AudioClip clip, float volume, float pitch) { }

	/// <summary>Moves every widget and panel under go (go too) the given number of depth steps.</summary>
	public static void AdjustDepth(GameObject go, int adjustment)
	{
		if (!go) return;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
		foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
	}
}
