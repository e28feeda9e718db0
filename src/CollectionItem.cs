/// <summary>
/// One entry of the item catalogue. A price of -2 is paid by watching an ad, -3 with money (its
/// dollars); reward is what the item gives ("item:id" or "coins:N"). Collectables belong to a land
/// and a portal.
/// </summary>
public class CollectionItem
{
    public string id;
    public ItemType type;
    public int price;
    public string dollars = string.Empty;
    public string reward;
    public int land = -1;
    public int portal = -1;

    public string name
    {
        get { return Translations.translate("item_" + id); }
    }

    public string description
    {
        get { return Translations.translate("item_" + id + "_desc"); }
    }

    public bool hasPrice
    {
        get { return price != 0; }
    }

    public int InventoryCount
    {
        get { return Storage.CountInventoryItem(id, true); }
    }
}
