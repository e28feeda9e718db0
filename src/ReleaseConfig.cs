/// <summary>
/// What this release of the game includes.
/// </summary>
public static class ReleaseConfig
{
    /// <summary>
    /// The creature card game is not part of this release, so creature cards stay locked.
    /// </summary>
    public static readonly bool UseCreatureGame = false;
}
