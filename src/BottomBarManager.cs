using UnityEngine;

/// <summary>
/// The bar of social and service buttons at the bottom of a menu screen. Its groups show or hide
/// buttons as sign-ins change and then call UpdateBarButtons, which lines the bar up again.
/// </summary>
public sealed class BottomBarManager : MonoBehaviour
{
    public void UpdateBarButtons()
    {
        // Inner groups first, so the outer grids lay out their final sizes.
        UIGrid[] grids = GetComponentsInChildren<UIGrid>();
        for (int i = grids.Length - 1; i >= 0; --i)
        {
            grids[i].Reposition();
        }
    }
}
