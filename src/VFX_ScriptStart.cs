/*
 * Gives callers a parameterless method that restarts the assigned Vfx through VFXUtils.PlayFVX.
 */
using UnityEngine;

public sealed class VFX_ScriptStart : MonoBehaviour
{
	public GameObject		Vfx;

	//-----------------------------------------------
	public void ScriptStart()
	{
		VFXUtils.PlayFVX ( Vfx );
	}
}
