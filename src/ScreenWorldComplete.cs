/*
 * Shows the selected character's 3D model on the world-complete screen and returns to the title
 * screen on exit. Start finds the index of the character matching the current selection.
 * ShowCharacter instantiates that character's prefab on the "3D UI" layer and triggers its select
 * animation. OnButtonExit fades to black, then StartLoading destroys the model and moves to
 * "title".
 */
using UnityEngine;
using System;

public sealed class ScreenWorldComplete : ScreenBase
{
	private Character _characterList;
	public GameObject CharacterModel;
	public AudioSource sndSource;


	void Start()
	{
		_characterList = CharacterManager.GetInstance().CharacterList;
		int selected = -1;

		// Keeps the last index whose ID matches; selected stays -1 if no ID matches.
		for (int i=0; i<_characterList.characters.Length; i++)
		{
			if(IsCharacterSelected(_characterList.characters[i].ID))	{
				selected = i;
			}
		}

		ShowCharacter(selected);		

		sndSource.volume = SoundManager.GetSfxVolume();

		scGameAnalytics.GAnaEventWithTimeElapsed("screen:doneworld");

	}

	
	private bool IsCharacterSelected(string id)
	{
		Character.CharacterInfo charInfo = CharacterManager.GetInstance().CurCharacterInfo;
		return (id == charInfo.ID);
	}

	public void ShowCharacter(int index)
	{
		Character.CharacterInfo charInfo = _characterList.characters[index];
		Vector3 position = new Vector3(0.0f, 0.1f, 2.0f);
		Quaternion rotation = new Quaternion ();
		rotation.eulerAngles = new Vector3 (3.0f, 0.0f, 0.0f);
		
		
		UnityEngine.GameObject prefab = Resources.Load ("DE_Default/Prefabs/" + charInfo.prefab) as UnityEngine.GameObject;
		CharacterModel = Instantiate(prefab, position, rotation) as UnityEngine.GameObject;
		CharacterModel.transform.localScale = new Vector3 (1.6f, 1.6f, 1.6f);
		
		// Sets the layer recursively, so each child of the model renders on the "3D UI" layer as
		// well.
		MoveToLayer(CharacterModel.transform, LayerMask.NameToLayer("3D UI"));
		
		UnityEngine.Animator animator = (Animator)CharacterModel.GetComponentInChildren(typeof(Animator));
		animator.SetTrigger("CharacterSelect");
	}
	
	private void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		
		for (int i = 0; i < root.childCount; i++)
		{
			MoveToLayer(root.GetChild(i), layer);
		}
	}

	
	public override void OnNetworkError(string reason, Action callback)
	{
	}
	
	public void OnButtonExit()
	{
		UIController.GetInstance().FadeToBlack (StartLoading);
	}
	
	public void StartLoading()
	{
		Destroy(CharacterModel);
		MoveForward ("title");
	}
	
}
