/// <summary>
/// Portal numbering as the player sees it: twenty portals a land, counted from 1 across all lands.
/// </summary>
public class Portal
{
    public const int PORTALS_PER_LAND = 20;

    public static int RealPortalNumber(int a_scene)
    {
        return Storage.CurrentLand * PORTALS_PER_LAND + a_scene + 1;
    }
}
