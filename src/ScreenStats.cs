/*
 * Fills the stats screen with one Stat Container prefab under Grid for each charm whose type flags
 * include UNLOCKCAVE or UNLOCKSKIN. An empty spacer child is added before the treasure-map charm.
 * The back button and ActionBack return to the previous screen.
 */
using UnityEngine;
using static MysteryBox;

public sealed class ScreenStats : ScreenBase
{
    public UIGrid Grid;

    /// <summary>
    /// Sized for every charm, but only indices below the count of qualifying charms are filled; the
    /// rest stay null.
    /// </summary>
    GameObject[] _panels;

    // Use this for initialization
    void Start()
    {
        PopulateCharms();
        scGameAnalytics.GAnaEventWithTimeElapsed("screen:stats");

        InputCtrl.backPressedEvent += new InputCtrl.BackPressedDelegate( ActionBack );
    }

    void PopulateCharms()
    {
        GameObject goPrefab = (GameObject)Resources.Load("UI/Prefabs/Stat Container", typeof(GameObject));
        CharmInfo[] charms = GachaManager.GetInstance().GetCharms();

        _panels = new GameObject[charms.Length];

        int j = 0;
        for (int i = 0; i < _panels.Length; i++)
        {
            if (charms[i].ID == "Charm_TreasureMap")
            {
                // Add an empty object to pad off the bottom right
                GameObject go = new GameObject();
                NGUITools.AddChild(Grid.gameObject, go);
                // AddChild placed a copy under the grid; the original is not kept at the scene root.
                Destroy(go);
            }

            // A charm qualifies if either flag bit is set.
            bool add = false;
            if ((charms[i].type & BoxAttribute.UNLOCKCAVE) != 0)
            {
                add = true;
            }
            if ((charms[i].type & BoxAttribute.UNLOCKSKIN) != 0)
            {
                add = true;
            }

            if (add)
            {
                _panels[j] = NGUITools.AddChild(Grid.gameObject, goPrefab);
                StatContainer sc = _panels[j].GetComponent<StatContainer>();
                // Receives the compacted index j rather than the charm index i. If charms 0 and 2
                // qualify, they get indices 0 and 1.
                sc.SetCollection(j, charms[i].reward);
                j++;
            }
        }
    }

    public override void OnNetworkError(string reason, System.Action callback) { }

    public void ActionBack()
    {
        MoveBackward();
    }

    public void ActionStore()
    {
        MoveForward("store");
    }

    void OnDestroy()
    {
        InputCtrl.backPressedEvent -= new InputCtrl.BackPressedDelegate( ActionBack );
    }
}
