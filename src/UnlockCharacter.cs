/*
 * Shows a newly unlocked character. SetInfo replaces the current model with a scaled instance of
 * the character's prefab on the 3D UI layer, writes the message and logs the character's list
 * index. ActionSwitchCharacter makes that character current, and both it and the back event
 * destroy the model and unload the screen.
 */
using UnityEngine;

public sealed class UnlockCharacter : MonoBehaviour
{
	public GameObject CharacterModel;
	public UILabel MainText;
	
	/// <summary>
	/// Set by SetInfo and read by ActionSwitchCharacter, so SetInfo must run first.
	/// </summary>
	string _characterID;
	/// <summary>
	/// Stays 0 if characterID is not found in the character list.
	/// </summary>
	int _charIndex;

	void Start()
	{
		// Subscribed here and removed in OnDestroy, so back presses reach this screen while it
		// exists.
		InputCtrl.backPressedEvent += ActionBack;
	}

	void ActionBack()
	{
		Destroy(CharacterModel);
		UIController.GetInstance().UnloadUnlockCharacter();
	}
	
	public void SetInfo(string characterID, string charm)
	{
		_characterID = characterID;
		
		// Load model
		GameObject oldModel = CharacterModel;
		
		Character.CharacterInfo info = CharacterManager.GetInstance().GetInfo(characterID);
		GameObject source = Resources.Load("DE_Default/Prefabs/" + info.prefab) as GameObject;
		
		Vector3 position = CharacterModel.transform.position;
		// The new model keeps the old model's x and y but sits at a fixed depth of 2.
		position.z = 2.0f;
		
		// The old model's transform is read here, before that model is destroyed below.
		CharacterModel = Instantiate(source, position, CharacterModel.transform.rotation) as GameObject;
		CharacterModel.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		
		// Set recursively so every child object joins the layer, not only the root.
		MoveToLayer(CharacterModel.transform, LayerMask.NameToLayer ("3D UI"));
		
		Animator anim = CharacterModel.GetComponentInChildren(typeof(Animator)) as Animator;
		
		anim.SetTrigger("CharacterSelect");
		
		if(oldModel != null)
		{
			Destroy(oldModel);
		}
		
		string str = Localization.Get("STR_UNLOCKED_CHAR_MESSAGE");
		MainText.text = string.Format(str, charm, Localization.Get(info.displayName));
		
		
		// Track how many char of type have been unlocked.
		Character characters = CharacterManager.GetInstance().CharacterList;
		// Linear search by ID; the first match's index goes to analytics and _charIndex.
		for(int i=0; i<characters.characters.Length; i++)
		{
			if(characters.characters[i].ID == characterID)
			{
				scGameAnalytics.GAnaEventWithValue("hero:unlock:charm", i);
				_charIndex = i;
				break;
			}
		}
	}
	
	public void ActionSwitchCharacter()
	{
		scGameAnalytics.GAnaEventWithValue("hero:switch:unlock", _charIndex);
		
		// Selects the unlocked character before ActionBack tears the screen down.
		CharacterManager.GetInstance().CharacterID = _characterID;
		ActionBack();
	}
	

	/// <summary>
	/// Depth-first recursion over the whole transform hierarchy.
	/// </summary>
	void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		
		for(int i=0; i<root.childCount; i++)
			MoveToLayer(root.GetChild(i), layer);
	}
	
	void OnDestroy()
	{
		InputCtrl.backPressedEvent -= ActionBack;
	}
}
