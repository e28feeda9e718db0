using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's saved state, kept in PlayerPrefs. Portal plays, stars and unlocks are per land; a
/// portal earns a star for each of its first three plays.
/// </summary>
public static class Storage
{
    public const int START_COINS = 100;
    public const int START_ENERGY = 50;
    public const int MAX_ENERGY = 100;
    public const int MAX_STARS_PER_PORTAL = 3;
    public const float POTION_MINUTES = 30;

    public static int Coins
    {
        get { return PlayerPrefs.GetInt("coins", START_COINS); }
        set { PlayerPrefs.SetInt("coins", value); }
    }

    public static int Energy
    {
        get { return PlayerPrefs.GetInt("energy", START_ENERGY); }
        set { PlayerPrefs.SetInt("energy", Mathf.Min(value, MAX_ENERGY)); }
    }

    public static bool IsEnergyFull
    {
        get { return HasUnlimitedEnergy || Energy >= MAX_ENERGY; }
    }

    public static bool HasUnlimitedEnergy
    {
        get { return PlayerPrefs.GetInt("unlimited_energy") == 1; }
        set { PlayerPrefs.SetInt("unlimited_energy", value ? 1 : 0); }
    }

    public static bool HasNoAds
    {
        get { return PlayerPrefs.GetInt("no_ads") == 1; }
        set { PlayerPrefs.SetInt("no_ads", value ? 1 : 0); }
    }

    public static int ScenesStarted
    {
        get { return PlayerPrefs.GetInt("scenes_started"); }
        set { PlayerPrefs.SetInt("scenes_started", value); }
    }

    public static int CurrentLand
    {
        get { return PlayerPrefs.GetInt("current_land"); }
    }

    /// <summary>
    /// The number of lands whose content is installed in the data folder, counted from land 0.
    /// </summary>
    public static int setCount
    {
        get
        {
            int count = 0;
            while (Directory.Exists(DiskUtils.PersistentDataPath + "land" + count))
            {
                count++;
            }
            return count;
        }
    }

    // Inventory: mission items are kept apart from the other items.

    private static string inventoryKey(string a_id)
    {
        CollectionItem item = ItemsAndCollections.getItem(a_id);
        return (item != null && item.type == ItemType.missionitem ? "mission_inventory_" : "inventory_") + a_id;
    }

    public static void AddInventoryItem(string a_id)
    {
        string key = inventoryKey(a_id);
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
    }

    public static void RemoveInventoryItem(string a_id)
    {
        string key = inventoryKey(a_id);
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - 1);
    }

    /// <summary>
    /// Mission items count only when a_includeMissionItems is set.
    /// </summary>
    public static int CountInventoryItem(string a_id, bool a_includeMissionItems = false)
    {
        int count = PlayerPrefs.GetInt("inventory_" + a_id);
        if (a_includeMissionItems)
        {
            count += PlayerPrefs.GetInt("mission_inventory_" + a_id);
        }
        return count;
    }

    public static bool HasInventoryItem(string a_id)
    {
        return CountInventoryItem(a_id) > 0;
    }

    /// <summary>
    /// Adds what the catalogue's item gives: coins for "coins:N", otherwise the item named in its
    /// reward.
    /// </summary>
    public static void AddItem(CollectionItem a_item)
    {
        string[] reward = a_item.reward.Split(':');
        if (reward[0] == "coins")
        {
            Coins += int.Parse(reward[1]);
        }
        else
        {
            AddInventoryItem(reward.Length > 1 ? reward[1] : a_item.id);
        }
    }

    public static void AddElement(string a_id)
    {
        AddInventoryItem(a_id);
    }

    public static void AddEnergy(int a_amount)
    {
        Energy += a_amount;
    }

    // Potions: one of each kind can be active at a time.

    public static bool canAddPotion(string a_id)
    {
        return PotionEndsAt(a_id) <= DateTime.UtcNow;
    }

    public static void ActivatePotion(string a_id)
    {
        PlayerPrefs.SetString("potion_" + a_id, DateTime.UtcNow.AddMinutes(POTION_MINUTES).Ticks.ToString());
    }

    public static DateTime PotionEndsAt(string a_id)
    {
        long ticks;
        return long.TryParse(PlayerPrefs.GetString("potion_" + a_id), out ticks) ? new DateTime(ticks, DateTimeKind.Utc) : DateTime.MinValue;
    }

    // Portals of the current land.

    public static int getScenePlays(int a_scene)
    {
        return getScenePlays(CurrentLand, a_scene);
    }

    private static int getScenePlays(int a_land, int a_scene)
    {
        return PlayerPrefs.GetInt("plays_" + a_land + "_" + a_scene);
    }

    /// <summary>
    /// Records a play; a play of the highest unlocked portal unlocks the next one.
    /// </summary>
    public static void addScenePlay(int a_scene)
    {
        PlayerPrefs.SetInt("plays_" + CurrentLand + "_" + a_scene, getScenePlays(a_scene) + 1);
        if (a_scene == getHighestUnlockedScene())
        {
            unlockNextScene();
        }
    }

    /// <summary>
    /// Opens the next locked portal of the current land, if it has one.
    /// </summary>
    public static void unlockNextScene()
    {
        PlayerPrefs.SetInt("unlocked_" + CurrentLand, Mathf.Min(getHighestUnlockedScene() + 1, Portal.PORTALS_PER_LAND - 1));
    }

    public static int getStarsForPortal(int a_scene)
    {
        return getStarsForPortal(CurrentLand, a_scene);
    }

    private static int getStarsForPortal(int a_land, int a_scene)
    {
        return Mathf.Min(getScenePlays(a_land, a_scene), MAX_STARS_PER_PORTAL);
    }

    public static int StarsForLand()
    {
        return starsForLand(CurrentLand);
    }

    private static int starsForLand(int a_land)
    {
        int stars = 0;
        for (int scene = 0; scene < Portal.PORTALS_PER_LAND; scene++)
        {
            stars += getStarsForPortal(a_land, scene);
        }
        return stars;
    }

    public static int TotalStars
    {
        get
        {
            int stars = 0;
            for (int land = 0; land < setCount; land++)
            {
                stars += starsForLand(land);
            }
            return stars;
        }
    }

    /// <summary>
    /// The first portal of the current land is always open.
    /// </summary>
    public static int getHighestUnlockedScene()
    {
        return PlayerPrefs.GetInt("unlocked_" + CurrentLand);
    }

    /// <summary>
    /// Unlocked portals over all installed lands; a land counts its first portal once it is reached.
    /// </summary>
    public static int getUnlockedSceneCount()
    {
        int count = 0;
        for (int land = 0; land < setCount; land++)
        {
            if (land <= CurrentLand || PlayerPrefs.HasKey("unlocked_" + land))
            {
                count += PlayerPrefs.GetInt("unlocked_" + land) + 1;
            }
        }
        return count;
    }

    public static bool areAllPortalsUnlocked()
    {
        return getHighestUnlockedScene() >= Portal.PORTALS_PER_LAND - 1;
    }

    /// <summary>
    /// The catalogue's collectables of a portal of the current land that the player does not hold
    /// yet.
    /// </summary>
    public static List<string> getPortalRewards(int a_scene)
    {
        List<string> rewards = new List<string>();
        foreach (CollectionItem item in ItemsAndCollections.getItemsOfType(ItemType.collectable))
        {
            if (item.land == CurrentLand && item.portal == a_scene && CountInventoryItem(item.id) == 0)
            {
                rewards.Add(item.reward);
            }
        }
        return rewards;
    }

    // Missions and quests: progress by id (-2 is the daily quest).

    public static int GetMissionProgress(int a_missionId)
    {
        return PlayerPrefs.GetInt("mission_" + a_missionId);
    }

    public static bool hasTutorialBeenShown(string a_id)
    {
        return PlayerPrefs.GetInt("tutorial_" + a_id) == 1;
    }

    public static void tutorialShown(string a_id)
    {
        PlayerPrefs.SetInt("tutorial_" + a_id, 1);
    }
}
