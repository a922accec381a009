/*
 * A level button on the level-select screen. SetLevel shows the zero-based level as a one-based
 * number, marks earned stars, sets the locked look and picks sprite names, which Refresh then
 * applies. OnClick passes the level index to the IScreenLevelSelect given through SetParent unless
 * the level is locked, when it only plays a cancel sound.
 */
using UnityEngine;

public sealed class LevelPanel : ButtonBase
{
    IScreenLevelSelect _parent;
    int _level;
    bool _locked;

    public UILabel Level;
    public UILabel LevelShadow;
    public UISprite Star1;
    public UISprite Star2;
    public UISprite Star3;
    public UISprite Locked;
    public UISprite Background;
    public GameObject spBrightener;

    protected override void Start()
    {
        base.Start();
        // Defaults fill only names still null, so names set by a SetLevel call before Start are
        // kept.
        if (null == _spriteName)
        {
            _spriteName = "btn_level";
        }
        if (null == _spriteNamePress)
        {
            _spriteNamePress = "btn_level_press";
        }
        this._frame = Background;
        Refresh();
    }

    public void SetParent(IScreenLevelSelect parent)
    {
        _parent = parent;
    }

    /// <param name="level">Zero (0) based level</param>
    public void SetLevel(int level, int stars, bool locked, bool premium)
    {
        // Level 0 shows "1", and the shadow label copies the same text.
        this.Level.text = (level + 1).ToString();
        this.LevelShadow.text = this.Level.text;
        _level = level;

        UISprite[] s = { this.Star1, this.Star2, this.Star3 };
        // Only stars below the count are changed: with stars = 2, Star1 and Star2 become icn_star
        // in white, and Star3 keeps its previous sprite.
        for (int i = 0; i < s.Length; i++)
        {
            if (stars > i)
            {
                s[i].spriteName = "icn_star";
                s[i].color = Color.white;
            }
        }

        _locked = locked;

        // Locked takes precedence over the "Event" check on the object's name, which selects the
        // gold sprite.
        if (this._locked)
        {
            _spriteName = "btn_level_locked";
            _spriteNamePress = "btn_level_locked";
        }
        else if (this.gameObject.name.Contains("Event"))
        {
            _spriteName = "btn_level_gold";
            _spriteNamePress = "btn_level_gold";
        }
        else
        {
            _spriteName = "btn_level";
            _spriteNamePress = "btn_level_press";
        }
        Refresh();

        // A locked button hides the number and stars and shows only the lock icon.
        this.Star1.enabled = !this._locked;
        this.Star2.enabled = !this._locked;
        this.Star3.enabled = !this._locked;
        this.Level.enabled = !this._locked;
        this.LevelShadow.enabled = !this._locked;
        this.Locked.enabled = this._locked;
    }

    public void OnClick()
    {
        if (false == this._locked)
        {
            // select level
            _sfx = "UI/SFX/Select";
            SoundManager.PlaySfx(_sfx);
            // SetParent must have been called before an unlocked click.
            _parent.ActionLevelSelect(_level);
        }
        else
        {
            _sfx = "UI/SFX/Cancel";
            SoundManager.PlaySfx(_sfx);
        }
    }
}
