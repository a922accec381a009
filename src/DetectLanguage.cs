/*
 * Sets the localization language from the system language when the player has not saved a language
 * choice.
 */
using UnityEngine;

public sealed class DetectLanguage : MonoBehaviour
{
	void Awake ()
    {
        string language = PlayerPrefs.GetString("Language", string.Empty);
        // A saved non-empty choice leaves Localization.language untouched here.
        if (language == string.Empty)
        {
            // The enum name of the system language is passed to ValidateLanguage, which maps it to
            // a supported language.
            string systemLanguage = Application.systemLanguage.ToString();
            string supportedLanguage = ScreenLanguage.ValidateLanguage( systemLanguage );
            Localization.language = supportedLanguage;
        }
	}

}
