/*
 * Empty component with a public parameterless constructor and no behaviour.
 */
using UnityEngine;

public sealed class EditorController : MonoBehaviour 
{
	public EditorController()
	{
	}
}
