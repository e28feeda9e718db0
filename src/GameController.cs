using UnityEngine;

/// <summary>
/// The one-time start of the game's services for the data folder in use; every scene may call Init.
/// </summary>
public static class GameController
{
    private static string _initialisedFor;

    public static void Init()
    {
        if (_initialisedFor == Application.persistentDataPath)
        {
            return;
        }
        _initialisedFor = Application.persistentDataPath;
        DiskUtils.Init();
        Translations.Load();
        ItemsAndCollections.Load();
        Missions.Load();
    }
}
