using UnityEngine;

/// <summary>
/// Forwards an NGUI click as a SendMessageUpwards call named by sFunctionName, passing this
/// GameObject.
/// </summary>
public sealed class scSimpleButton : MonoBehaviour
{
	public string sFunctionName;
	
	public AudioClip	sndOverride;
	
	void OnClick()
	{
		if (null != sndOverride)
		{
			// This is a hack but saves us injecting sound components everywhere on our menu's.
			AudioSource snd = GameObject.Find("/Audio (SFX)").GetComponent<AudioSource>();
			snd.clip = sndOverride;
			snd.Play();
		}
		else
		{
			SoundManager.PlaySfx("UI/SFX/Select");
		}
		
		SendMessageUpwards(sFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
