/*
 * Scene singleton that tracks which character the player has picked. Awake registers the first
 * instance and destroys any later one's GameObject. Start loads the Character catalogue and then
 * restores the selected ID from PlayerPrefs, or picks the first entry. The selection is kept as
 * both an ID and an array index, which SetCurCharacter updates together and saves to PlayerPrefs.
 * Members that read _characterList need Start to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterManager : MonoBehaviour
{
    // PlayerPrefs Keys
    private const string PrefKey_Character = "Character";
    private const string PrefKey_NewCharacter = "NewCharacterAvailable";

    // Character Form
    private int _curCharacterIndex;
    private string _curCharacterID;

    // Character List
    private Character _characterList;
    
    private static CharacterManager _instance;
    protected CharacterManager() { }

    public string CharacterID
    {
        get { return _curCharacterID; }
        // Assigning goes through SetCurCharacter, so the ID is saved and the index is looked up
        // again.
        set { SetCurCharacter(value); }
    }

    public Character CharacterList
    {
        get { return _characterList; }
    }

    public Character.CharacterInfo CurCharacterInfo
    {
        // Reads by index, not ID; an ID not in the catalogue maps to index 0, so this then returns
        // the first character.
        get { return _characterList.characters[_curCharacterIndex]; }
    }

    public int CurrentCharacterIndex
    {
        get { return _curCharacterIndex; }
    }

    public bool NewCharacterAvailable
    {
        // When the key has never been written this returns false; it is stored as 1 or 0.
        get { return PlayerPrefs.HasKey (PrefKey_NewCharacter) ? (PlayerPrefs.GetInt (PrefKey_NewCharacter) != 0): false; }
        set { PlayerPrefs.SetInt (PrefKey_NewCharacter, value ? 1 : 0); }
    }

    public static CharacterManager GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        // A second instance destroys its whole GameObject and returns before taking over
        // _instance.
        if ( _instance != null && _instance != this )
        {
            Destroy( this.gameObject );
            return;
        }
        _instance = this;
    }

	void Start ()
    {
        _characterList = Character.Load();

        if (PlayerPrefs.HasKey(PrefKey_Character))
        {
            _curCharacterID = PlayerPrefs.GetString(PrefKey_Character);
            _curCharacterIndex = CharIdToIndex(_curCharacterID);
        }
        else
        {
            Reset();
        }
	}

    private void SetCurCharacter(string ID)
    {
        _curCharacterID = ID;
        PlayerPrefs.SetString(PrefKey_Character, ID);
        _curCharacterIndex = CharIdToIndex(ID);
    }

    private int CharIdToIndex(string ID)
    {
        for (int i = 0; i < _characterList.characters.Length; i++)
        {
            if (ID == _characterList.characters[i].ID)
            {
                return i;
            }
        }

        // If we can't find it, just give the default character
        return 0;
    }

    public Character.CharacterInfo GetInfo(string ID)
    {
        for (int i = 0; i < _characterList.characters.Length; i++)
        {
            if (ID == _characterList.characters[i].ID)
            {
                return _characterList.characters[i];
            }
        }
        // Unlike CharIdToIndex, a missing ID gives null here rather than the first entry.
        return null;
    }

    public void Reset ()
    {
        // Needs at least one entry in the catalogue; selects the first and saves it.
        SetCurCharacter (_characterList.characters [0].ID);
    }
}
