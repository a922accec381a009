using UnityEngine;

/// <summary>
/// A number shown over a lit dynamite stick for one second of its fuse.
/// </summary>
public sealed class CountdownBubble : MonoBehaviour
{
    public UILabel Count;
    public float Lifetime = 1.0f;

    void Start()
    {
        Destroy(gameObject, Lifetime);
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void SetCount(int count)
    {
        Count.text = count.ToString();
    }
}
