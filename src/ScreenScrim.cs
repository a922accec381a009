using UnityEngine;

/// <summary>
/// The full-screen black scrim that UIController fades over screen changes. A fade runs in real
/// time, so it also runs while the game is paused, and tells UIController.EndFade when it ends.
/// </summary>
public sealed class ScreenScrim : MonoBehaviour
{
    /// <summary>
    /// Seconds a whole fade takes, from clear to black or back.
    /// </summary>
    public float FadeTime = 0.5f;

    private UIWidget _widget;
    private float _alpha = 0.0f;
    private float _targetAlpha = 0.0f;
    private bool _isFading = false;

    void Awake()
    {
        _widget = GetComponent<UIWidget>();
    }

    /// <summary>
    /// Clear at once; a fade in progress stops without telling UIController.
    /// </summary>
    public void SetToClear()
    {
        _isFading = false;
        _targetAlpha = 0.0f;
        SetAlpha(0.0f);
    }

    /// <summary>
    /// From the scrim's current opacity to black.
    /// </summary>
    public void FadeToBlack()
    {
        StartFade(1.0f);
    }

    /// <summary>
    /// From black to clear; the scrim turns black first if it was not.
    /// </summary>
    public void FadeFromBlack()
    {
        SetAlpha(1.0f);
        StartFade(0.0f);
    }

    public bool IsFading()
    {
        return _isFading;
    }

    private void StartFade(float targetAlpha)
    {
        _targetAlpha = targetAlpha;
        _isFading = true;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (_isFading)
        {
            float step = (FadeTime > 0.0f) ? RealTime.deltaTime / FadeTime : 1.0f;
            SetAlpha(Mathf.MoveTowards(_alpha, _targetAlpha, step));

            // The flag is cleared before EndFade, so its callback may start the next fade.
            if (_alpha == _targetAlpha)
            {
                _isFading = false;
                UIController.GetInstance().EndFade();
            }
        }
    }

    private void SetAlpha(float alpha)
    {
        _alpha = alpha;
        if (_widget != null)
        {
            _widget.alpha = alpha;
        }
    }
}
