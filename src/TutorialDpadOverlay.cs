using UnityEngine;

/// <summary>
/// A tutorial's picture of the on-screen d-pad with the arrow to press lit up.
/// </summary>
public sealed class TutorialDpadOverlay : MonoBehaviour
{
    public UISprite ArrowUp;
    public UISprite ArrowDown;
    public UISprite ArrowLeft;
    public UISprite ArrowRight;

    /// <summary>
    /// Lights the arrow of the direction's larger axis; a zero direction lights none.
    /// </summary>
    public void SetDirection(Vector2 direction)
    {
        bool horizontal = Mathf.Abs(direction.x) >= Mathf.Abs(direction.y);
        ArrowRight.enabled = horizontal && direction.x > 0.0f;
        ArrowLeft.enabled = horizontal && direction.x < 0.0f;
        ArrowUp.enabled = !horizontal && direction.y > 0.0f;
        ArrowDown.enabled = !horizontal && direction.y < 0.0f;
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
