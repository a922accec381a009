using UnityEngine;

/// <summary>
/// Shows the little rising bubbles of a level: the points of a pickup (a PointsBubble on the UI,
/// Game/Prefabs/PointsBubble) and the flash of a collected token (Game/Prefabs/TokenBubble, in
/// the level). Each bubble removes itself after BubbleLifetime seconds.
/// </summary>
public sealed class BubbleManager
{
    private const float BubbleLifetime = 1.5f;

    private static BubbleManager _instance;

    private GameObject _scorePrefab;
    private GameObject _tokenPrefab;

    public static BubbleManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BubbleManager();
        }
        return _instance;
    }

    private BubbleManager()
    {
        _scorePrefab = Resources.Load("Game/Prefabs/PointsBubble", typeof(GameObject)) as GameObject;
        _tokenPrefab = Resources.Load("Game/Prefabs/TokenBubble", typeof(GameObject)) as GameObject;
    }

    public void CreateScoreBubble(int score, Vector3 pos, int bonus, int maxBonus, int multiplier)
    {
        GameObject bubble = NGUITools.AddChild(UIController.GetInstance().RootPanel.gameObject, _scorePrefab);
        bubble.GetComponent<PointsBubble>().SetScore(score, bonus, maxBonus, multiplier, pos);
        Object.Destroy(bubble, BubbleLifetime);
    }

    public void CreateTokenBubble(Vector3 pos)
    {
        GameObject bubble = (GameObject)Object.Instantiate(_tokenPrefab, pos, Quaternion.identity);
        Object.Destroy(bubble, BubbleLifetime);
    }
}
