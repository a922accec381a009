/*
 * On Start, loads a Texture2D from Resources at Path + "UD/" + Filename into the sibling
 * UITexture, keeping the current texture if none is found. On destroy it clears the texture
 * reference.
 */
using UnityEngine;

public sealed class LoadResolution : MonoBehaviour
{
    public string Filename = string.Empty;
    public string Path = string.Empty;

    void Start()
    {
        UITexture uiTexture = base.GetComponent<UITexture>();
        if (uiTexture != null)
        {
            string sTarget = this.Path + "UD/" + this.Filename;
            Texture2D texture = (Texture2D)UnityEngine.Resources.Load(sTarget, typeof(Texture2D));
            if (texture != null)
            {
                uiTexture.mainTexture = texture;
            }
        }
    }

    void OnDestroy()
    {
        UITexture uiTexture = base.GetComponent<UITexture>();
        if (uiTexture != null)
        {
            uiTexture.mainTexture = null;
        }
    }
}
