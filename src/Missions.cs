using System.Collections.Generic;

/// <summary>
/// A land's mission: it needs one mission item, and is complete once its progress is recorded.
/// </summary>
public class Mission
{
    public int id;
    public int land;
    public string item;

    public bool IsCompleted
    {
        get { return Storage.GetMissionProgress(id) > 0; }
    }

    /// <summary>
    /// Open missions of the land being played show on the map.
    /// </summary>
    public bool ShouldShowOnMap
    {
        get { return !IsCompleted && land == Storage.CurrentLand; }
    }
}

/// <summary>
/// The missions, from Resources/missions: one a line, tab-separated: id, land, item.
/// </summary>
public static class Missions
{
    private static List<Mission> _missions = new List<Mission>();

    public static void Load()
    {
        _missions = new List<Mission>();
        foreach (string[] f in ItemsAndCollections.readTable("missions", 3))
        {
            _missions.Add(new Mission { id = int.Parse(f[0]), land = int.Parse(f[1]), item = f[2] });
        }
    }

    /// <summary>
    /// The missions of a land (-1: the current land, -2: all lands).
    /// </summary>
    public static List<Mission> getLandMissions(int a_land = -1)
    {
        int land = a_land == -1 ? Storage.CurrentLand : a_land;
        return _missions.FindAll(m => land == -2 || m.land == land);
    }

    public static List<Mission> getCompletedMissions(int a_land = -1)
    {
        return getLandMissions(a_land).FindAll(m => m.IsCompleted);
    }

    /// <summary>
    /// The first open mission that needs the item, or null.
    /// </summary>
    public static Mission MissionNeedsItem(string a_itemId)
    {
        return _missions.Find(m => m.item == a_itemId && !m.IsCompleted);
    }
}
