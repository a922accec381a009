using UnityEngine;

/// <summary>
/// A popup panel shown by turning its object on. bIsVisible tells screens below it to hide what
/// would draw over it.
/// </summary>
public sealed class SimplePopup : MonoBehaviour
{
    public bool bIsVisible = false;

    void OnEnable()
    {
        bIsVisible = true;
    }

    void OnDisable()
    {
        bIsVisible = false;
    }
}
