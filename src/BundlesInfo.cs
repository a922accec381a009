using System;
using UnityEngine;

/// <summary>
/// The bundles of Game/Bundles.txt: sets of items that a completed charm collection rewards.
/// </summary>
public sealed class BundlesInfo
{
    public class BundleItem
    {
        /// <summary>
        /// A TileId name, e.g. "Dynamite" or "Premium".
        /// </summary>
        public string item;
        public int amount;
    }

    public class BundleInfo
    {
        public string ID;
        public string displayName;
        /// <summary>
        /// Picture under UI/Preview/UD/.
        /// </summary>
        public string fileName;
        public BundleItem[] items = new BundleItem[0];
    }

    public BundleInfo[] bundles = new BundleInfo[0];

    public static BundlesInfo Load()
    {
        return ResourceManager.DeserializeFromTextFile<BundlesInfo>("Game/Bundles.txt");
    }

    /// <returns>The bundle, or null for an unknown id.</returns>
    public BundleInfo GetBundle(string id)
    {
        for (int i = 0; i < bundles.Length; i++)
        {
            if (bundles[i].ID == id)
            {
                return bundles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the bundle's items to the Inventory; an unknown id gives nothing.
    /// </summary>
    public void RewardBundle(string id)
    {
        BundleInfo bundle = GetBundle(id);
        if (bundle == null)
        {
            return;
        }

        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        for (int i = 0; i < bundle.items.Length; i++)
        {
            TileId tileId = (TileId)Enum.Parse(typeof(TileId), bundle.items[i].item);
            inventory.AddItem(tileId, bundle.items[i].amount);
        }
    }
}
