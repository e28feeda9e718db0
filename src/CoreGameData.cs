using UnityEngine;

/// <summary>
/// Values shared by the running game's scenes. CurrentScene holds the portal played, or a marker:
/// -2 daily quest, -3 egg quest, -4 digging game, -5 match-three.
/// </summary>
public static class CoreGameData
{
    public static int CurrentScene = -1;
    public static bool LastGameWasWon;
    public static bool SkipCoreGame;
    public static bool StarAdded;

    /// <summary>
    /// Raised for an item won while a listener (the portal game's ring panel) takes items in place of
    /// the inventory.
    /// </summary>
    public static event System.Action<CollectionItem, GameObject> ItemAdded;

    /// <summary>
    /// Hands the item to the ItemAdded listeners; returns false when there are none.
    /// </summary>
    internal static bool AddItem(CollectionItem a_item, GameObject a_imageObject)
    {
        if (ItemAdded == null)
        {
            return false;
        }
        ItemAdded(a_item, a_imageObject);
        return true;
    }
}
