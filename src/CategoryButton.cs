/*
 * Toggle button for one NGUI category: initialization sets its label, ID and selection, and each
 * click plays a sound, flips the selection, sets opacity to 1 when selected or 0.5 when not, and
 * reports itself to parent objects.
 */
using UnityEngine;

public class CategoryButton : MonoBehaviour {
	public bool   bIsSelected = false;
	public string sCategory = string.Empty;
	public string sCategoryID      = string.Empty;
	
	public void InitializeCategoryButton(string sCategoryName, string sCategoryID, bool bIsActive)
	{
		sCategory     = sCategoryName;
		this.sCategoryID    = sCategoryID;
		bIsSelected    = bIsActive;
		this.transform.FindChild("lbCategory").GetComponent<UILabel>().text = sCategory;
		this.GetComponent<UISprite>().alpha = (bIsActive) ? 1.0f : 0.5f;
	}
	
	//========================================================================
	// Event Handlers (NGUI specific)
	//========================================================================
	void OnClick() {
		SoundManager.PlaySfx("UI/SFX/Select");
		bIsSelected = !bIsSelected;
		this.GetComponent<UISprite>().alpha = (bIsSelected) ? 1.0f : 0.5f;
		// Sends the button's own GameObject so an ancestor handler can read its fields; if no
		// ancestor has a receiver, the message is dropped silently.
		SendMessageUpwards("ActionMBJCategoryClick", this.gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
