/*
 * Builds the language picker from three parallel arrays indexed together: internal language names,
 * availability flags and display labels. Start creates one button for each available entry, checks
 * the button whose name matches Localization.language, and links the buttons for joystick
 * navigation in a two-column layout under navBack. ActionSelect moves the check mark, switches
 * Localization.language, requests promo content for the new language and broadcasts OnLocalize.
 * ValidateLanguage uses the same arrays to map an unavailable or unknown language to the first
 * entry.
 */
using UnityEngine;

/// <summary>
/// Language select screen.
/// </summary>

public sealed class ScreenLanguage : ScreenBase
{
  static private string[] _languages =
    {
    "English",
    "Portuguese",
    "French",
    "Japanese",
    "Italian",
    "Chinese",
    "German",
    "Korean",
    "Polish",
    "Spanish",
    "Russian"
    };
  
  /// <summary>
  /// Availability flags line up with _languages by index, and Start and ValidateLanguage only use
  /// entries whose flag is true.
  /// </summary>
  static private bool[] _availability =
    {
    true,
    true, 
    true, 
    false,	// JA
    true,
    false,
    true, 
    false, 
    true,
    true,
    true
    };

	public UIGrid Grid;
	public UISprite Scrim;
  public JoystickNav navBack;
  
  /// <summary>
  /// Display labels line up by index with _languages and _availability, and Start reads
  /// _availability with each label index.
  /// </summary>
  private string[] _labels =
    {
    "ENGLISH", 
	"PORTUGUÊS",
    "FRANÇAIS", 
    "日本語",		//JA
    "ITALIANO",	
    "中国的",		//ZH
    "DEUTSCH", 
    "한국의", 
    "Polski", 
    "ESPAÑOL",
    "РУССКИЙ",
    };

  private GameObject _prefab;
  /// <summary>
  /// Has one slot for each label, and unavailable languages stay null, so loops over it must skip
  /// null entries.
  /// </summary>
  private GameObject[] _children;

  void Start()
  {
     Scrim.enabled = UIController.GetInstance().InPause();
     _prefab = (GameObject)Resources.Load("UI/Prefabs/Language Button", typeof(GameObject));
     _children = new GameObject[_labels.Length];
     // Holds only the created buttons, packed from index 0 so that navigation can treat them as
     // one gap-free sequence.
     GameObject[] activeChildren = new GameObject[_labels.Length];

     int activeCounter = 0;
     for (int i=0; i<_children.Length; i++)
     {
       if (_availability[i])
       {
          _children[i] = NGUITools.AddChild(Grid.gameObject, _prefab);
          LanguageButton b = _children[i].GetComponent<LanguageButton>();
          b.SetLanguage(_labels[i], _languages[i]);
          activeChildren[activeCounter] = _children[i];
          activeCounter++;

          if (_languages[i] == Localization.language)
          {
            b.Check();
          }
          else
          {
            b.Uncheck();
          }
       }
       else
       {
         _children[i] = null;
       }
     }
    
    // Left and right step through the packed order and up and down step by two, which forms two
    // columns; with eight buttons, index 3 gets Left 2, Right 4, Up 1 and Down 5.
    for (int i=0; i<activeCounter; i++)
    {
      if (i > 0)
      {
        activeChildren[i].GetComponent<JoystickNav>().Left = activeChildren[i - 1].GetComponent<JoystickNav>();
      }

      if ((activeCounter - 1) > i)
      {
        activeChildren[i].GetComponent<JoystickNav>().Right = activeChildren[i + 1].GetComponent<JoystickNav>();
      }

      if ((activeCounter - 2) > i)
      {
        activeChildren[i].GetComponent<JoystickNav>().Down = activeChildren[i + 2].GetComponent<JoystickNav>();
      }

      if (i > 1)
      {
        activeChildren[i].GetComponent<JoystickNav>().Up = activeChildren[i - 2].GetComponent<JoystickNav>();
      }

    }
    
    // The top two buttons lead up to navBack, so at least two languages must be available for
    // these lines to index into activeChildren.
    activeChildren[0].GetComponent<JoystickNav>().Up = navBack;
    activeChildren[1].GetComponent<JoystickNav>().Up = navBack;
    navBack.Down = activeChildren[0].GetComponent<JoystickNav>();
    
    navBack.Right = activeChildren[0].GetComponent<JoystickNav>();
 
		InputCtrl.backPressedEvent += ActionBack;
    
     scGameAnalytics.GAnaEventWithTimeElapsed("screen:opt:lang");
  }
  
  void OnDestroy()
  {
    _children = null;
    _prefab = null;
		InputCtrl.backPressedEvent -= ActionBack;
  }

  void ActionBack()
  {
    MoveBackward();
  }

  public void ActionSelect(GameObject source)
  {
    LanguageButton b;
    for (int i=0; i < _children.Length; i++)
    {
      if (null != _children[i])
      {
        b = _children[i].GetComponent<LanguageButton>();
        b.Uncheck();
      }
    }
    
    b = source.GetComponent<LanguageButton>();
    b.Check();
    // The stored language comes from the button's own SetLanguage data, which is the _languages
    // name and not the display label.
    Localization.language = b.GetLanguage();
    
    // Get information from server upon language change.
    GameObject.Find("/Social").GetComponent<scParse>().ParseQueryPromoLanguageOnly(); //change content to the new language
    // Broadcasting OnLocalize lets localized widgets under the UI root reload their text in the
    // new language.
    UIRoot.Broadcast("OnLocalize");
  }

  /// <summary>
  /// Returns the requested name only when it matches an entry exactly and that entry is flagged
  /// available; otherwise it returns _languages[0].
  /// </summary>
  public static string ValidateLanguage(string language)
  {
    // Get the first available language if the requested one is not supported.
    for (int i = 0; i < _languages.Length; ++i)
    {
        if (language == _languages[i] && _availability[i])
        {
            return language;
        }
    }

    return _languages[0]; // English will do in this case.
  }
}
