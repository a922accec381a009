// Stands in for the NGUI toolkit: UILocalize, which shows the text of its key in the current language on the
// label of its object, when it starts and again on OnLocalize (sent after the language changes).
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void Start() { OnLocalize(); }

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}
}
