/// <summary>
/// Creature cards: locked unless the release has the creature game. Eggs wait in a few slots until
/// they hatch into cards.
/// </summary>
public static class CardsInfo
{
    public const int EGG_SLOTS = 3;

    public static bool IsCreatureCardsLocked
    {
        get { return !ReleaseConfig.UseCreatureGame; }
    }

    public static bool FreeSlotsAvailable
    {
        get { return Storage.CountInventoryItem("card_egg") < EGG_SLOTS; }
    }

    /// <summary>
    /// This release ships no creature cards.
    /// </summary>
    public static int TotalCards
    {
        get { return 0; }
    }

    public static int UniqueCardsCollected
    {
        get { return 0; }
    }
}
