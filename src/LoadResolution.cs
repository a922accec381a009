using UnityEngine;

public sealed class LoadResolution : MonoBehaviour
{
    public string Filename = string.Empty;
    public string Path = string.Empty;

    void Start()
    {
        UITexture uIt = base.GetComponent<UITexture>();
        if (uIt != null)
        {
            // With Path "Bg/" and Filename "sky", this loads "Bg/UD/sky" from Resources. If
            // nothing is found, the existing texture stays.
            string sTarget = this.Path + "UD/" + this.Filename;
            Texture2D ttexture = (Texture2D)UnityEngine.Resources.Load(sTarget, typeof(Texture2D));
            if (ttexture != null)
            {
                uIt.mainTexture = ttexture;
            }
        }
    }

    void OnDestroy()
    {
        UITexture uIt = base.GetComponent<UITexture>();
        if (uIt != null)
        {
            // Drops the texture reference when the object is destroyed.
            uIt.mainTexture = null;
        }
    }
}
