using UnityEngine;

//*************************************
//
//	Spooky Corporate Warfare
//
//	scFacebookInvite - a class for Facebook Invite panel
//
//*************************************

public class scFacebookInvite : MonoBehaviour {
	//************************************
	// Variables
	//
	//	Type	Name	Description
	//	GameObject	goFriendReference	reference GameObject is used in here

    public GameObject goFriendReference;	//reference GameObject is used in here
    //
    //************************************

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
