using UnityEngine;

/// <summary>
/// Shows how far the player is with the charm collection that unlocks a reward (a cave, a
/// character or a bundle): the charm's icon, the reward's name and the collected count.
/// </summary>
public sealed class StatContainer : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Name;
    public UILabel Count;
    public GameObject Complete;
    public UIGrid Grid;

    /// <param name="index">The container's place in its list; it names the object, so a sorted
    /// grid keeps the list order.</param>
    /// <param name="rewardId">The reward the collection unlocks.</param>
    public void SetCollection(int index, string rewardId)
    {
        gameObject.name = "Stat " + index.ToString("D3");

        string file;
        int required;
        int collected;
        bool unlocked = GachaManager.GetInstance().IsRewardUnlocked(rewardId, out file, out required, out collected);

        Icon.spriteName = file;
        Name.text = Localization.Get(GachaManager.GetInstance().GetRewardName(rewardId));
        // Never more than required, e.g. 7 of 5 (a bought character) shows "5/5".
        Count.text = Mathf.Min(collected, required).ToString() + "/" + required.ToString();
        if (Complete != null)
        {
            Complete.SetActive(unlocked);
        }
    }

    public void RefreshLayout()
    {
        if (Grid != null)
        {
            Grid.Reposition();
        }
    }
}
