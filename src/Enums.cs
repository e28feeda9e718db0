/// <summary>
/// The catalogue's item kinds; shop tabs list items by these.
/// </summary>
public enum ItemType
{
    egg,
    ring,
    currency,
    potion,
    energy,
    missionitem,
    element,
    collectable
}

/// <summary>
/// Mirrored portals show the scene flipped left to right.
/// </summary>
public enum PlayMode
{
    normal,
    mirror
}

/// <summary>
/// How the items to find are listed: their pictures, their black shadows, or their names.
/// </summary>
public enum SearchMode
{
    images,
    shadows,
    words
}
