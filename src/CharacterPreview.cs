using UnityEngine;

/// <summary>
/// One character's panel in the character screen's strip: its preview picture, a lock when it is
/// not unlocked, a mark when it is the selected character and a frame when it is the one shown.
/// A click shows its character, or acts on it when it is already shown.
/// </summary>
public sealed class CharacterPreview : MonoBehaviour
{
    public UITexture Preview;
    public UISprite Locked;
    public UISprite Selected;
    public UISprite Current;
    public GameObject Limited;

    private ScreenCharacter _parent;
    private int _index;
    private bool _isCurrent;
    private Texture2D _texture;

    public void SetParent(ScreenCharacter parent)
    {
        _parent = parent;
    }

    /// <param name="index">The character's index in the character list.</param>
    /// <param name="preview">Picture under UI/Preview/UD/.</param>
    public void SetInfo(int index, string preview, bool selected, bool locked, bool limited)
    {
        _index = index;

        UnloadTexture();
        _texture = (Texture2D)Resources.Load("UI/Preview/UD/" + preview, typeof(Texture2D));
        Preview.mainTexture = _texture;

        Locked.enabled = locked;
        Limited.SetActive(limited);
        SetSelected(selected);
    }

    public void SetSelected(bool selected)
    {
        Selected.enabled = selected;
    }

    public void SetCurrent(bool current)
    {
        _isCurrent = current;
        Current.enabled = current;
    }

    void OnClick()
    {
        if (_isCurrent)
        {
            // The screen selects the character, or buys it when it is locked and for sale.
            _parent.SendMessage("OnCharacterClick", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // Showing it also marks this panel as the current one.
            _parent.ShowCharacter(_index);
        }
    }

    void OnDestroy()
    {
        UnloadTexture();
    }

    private void UnloadTexture()
    {
        if (_texture != null)
        {
            Preview.mainTexture = null;
            Resources.UnloadAsset(_texture);
            _texture = null;
        }
    }
}
