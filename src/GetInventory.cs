/*
 * Shows an inventory count in the UILabel on the same object, reading the Inventory component on
 * "/Inventory". It refreshes at Start and on each ForceUpdate call.
 */
using UnityEngine;

public sealed class GetInventory : MonoBehaviour
{
    /// <summary>
    /// Any of the four token ids makes the label show the combined token total.
    /// </summary>
    public TileId Item;
    
    // Use this for initialization
    void Start()
    {
        // Update the item
        OnUpdateInventory();
    }

    // Use this to ensure the inventory is up to date
    public void ForceUpdate()
    {
        // Lets other code refresh the label after the inventory changes, since Start runs only
        // once.
        OnUpdateInventory();
    }

    void OnUpdateInventory()
    {
        UILabel label = GetComponent<UILabel>();
        // Without a UILabel, nothing is read or written.
        if (label != null)
        {
            Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
            
            int count = inventory.GetItemCount(Item);
            
            // With 5 Token, 2 Token_Reward, 1 Token_Purchase and 4 Token_Event, the label shows 8
            // offline and 12 when the connection state is true.
            if (Item == TileId.Token || Item == TileId.Token_Reward || Item == TileId.Token_Purchase || Item == TileId.Token_Event)
            {
                count = inventory.GetItemCount(TileId.Token);
                count += inventory.GetItemCount(TileId.Token_Reward);
                count += inventory.GetItemCount(TileId.Token_Purchase);
                
                if (scNetConnetced.GetState())
                {
                	count += inventory.GetItemCount(TileId.Token_Event);
                }
            }
            
            label.text = count.ToString();
        }
    }
}
