/// <summary>
/// One inventory slot: an item, the amount the player holds, and whether it is equipped.
/// </summary>
public class ItemInventory {

    public ItemData ItemData { get; set; }
    public int Amount { get; set; }
    public bool Equipped { get; set; }
}
