/*
 * Shows an unlocked-bundle popup: SetInfo loads the bundle preview, fills the message and takes
 * input focus; ActionBack releases focus, hides the popup and unloads that texture.
 */
using UnityEngine;


public sealed class UnlockBundle : MonoBehaviour
{
	public UITexture Texture;
	public UILabel MainText;

	public void SetInfo(string bundleID, string charm)
	{
		BundlesInfo.BundleInfo info = BundlesInfo.Load().GetBundle(bundleID);

		Texture2D texture = (Texture2D) Resources.Load("UI/Preview/UD/" + info.fileName, typeof (Texture2D));
		Texture.mainTexture = texture;

		string str = Localization.Get("STR_UNLOCKED_BUNDLE_MESSAGE");
		// The localized string takes the charm as {0} and the bundle's display name as {1}.
		MainText.text = string.Format(str, charm, Localization.Get(info.displayName));

		SoundManager.PlaySfx("DE_Default/SFX/BDGui_Applause");
		SoundManager.PlaySfx("UI/SFX/BDAud_Fanfare");

		InputCtrl.PushWindowFocus(transform);
	}
	
	public void ActionBack()
	{
		UIController.GetInstance().UnloadUnlockBundle();
		
		InputCtrl.PopWindowFocus(transform);
		
		gameObject.SetActive(false);
		
		if(null != Texture.mainTexture)
		{
			Resources.UnloadAsset(Texture.mainTexture);
			Texture.mainTexture = null;
		}
	}
}
