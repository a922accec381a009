/*
 * Sets a platform label and a touch-control flag by matching substrings in the operating system
 * string at Awake.
 */
using UnityEngine;

public sealed class Device : MonoBehaviour
{
    public bool isTouchedControl = false;
	private string platformName;
    // Use this for initialization
    void Awake()
    {
        // Checks run in order and the first match wins. An operating system string that matches
        // none leaves platformName null and isTouchedControl at the value it already had.
        if (SystemInfo.operatingSystem.Contains("Windows"))
        {
            if (SystemInfo.operatingSystem.Contains("64bit"))
            {
				platformName = "Win 64bit";
            }
            else
            {
				platformName = "Win 32bit";
            }

            isTouchedControl = false;
        }
        else if (SystemInfo.operatingSystem.Contains("Mac"))
        {
			platformName = "Mac"; 
            isTouchedControl = false;
        }
        else if (SystemInfo.operatingSystem.Contains("Android"))
        {
			platformName = "Android";
            isTouchedControl = true;
        }
		else if (SystemInfo.operatingSystem.Contains("iPhone"))
		{
			platformName = "iOS";
			isTouchedControl = true;
		}
	}

	void Start ()
    {
    }
    
    void Update()
    {
    }

	public string PlatformName
	{
		get { return platformName; }
	}

	void OnDestroy()
    {
    }
}
