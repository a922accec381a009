using UnityEngine;

/// <summary>
/// A tutorial's picture of the slide to make: an arrow turned to the direction.
/// </summary>
public sealed class TutorialSlideOverlay : MonoBehaviour
{
    /// <summary>
    /// Drawn pointing right when not turned.
    /// </summary>
    public Transform Arrow;

    /// <summary>
    /// A zero direction leaves the arrow as it is.
    /// </summary>
    public void SetDirection(Vector2 direction)
    {
        if (direction != Vector2.zero)
        {
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            Arrow.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
