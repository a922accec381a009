using UnityEngine;

/// <summary>
/// Whether the device can reach the internet right now.
/// </summary>
public static class scNetConnetced
{
    public static bool GetState()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
