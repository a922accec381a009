using UnityEngine;

public sealed class Cleaner : MonoBehaviour
{
	/// <summary>
	/// A negative value keeps Update idle until OnEnable sets the count.
	/// </summary>
	float fCount = -1.0f;
	
	void OnEnable()
	{
		//random count to unload assets, quickly shutdown
		fCount = Random.Range(5.0f, 30.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(0.0f < fCount)
		{
			fCount -= Time.deltaTime;
			if(0.0f >= fCount)
			{
				// The UI root is destroyed before quitting, 5 to 30 seconds after the object is
				// enabled.
				GameObject.DestroyImmediate(GameObject.Find("/UI Root (2D)").gameObject);
				Application.Quit();
			}
		}
	}
}
