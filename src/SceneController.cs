using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The map's controller: starts the map's parts, hands over a reward waiting from a minigame, and
/// pays rewards.
/// </summary>
public class SceneController : MonoBehaviour
{
    public static SceneController Inst;

    /// <summary>
    /// A reward a minigame leaves for the map, taken once when the map starts.
    /// </summary>
    public static string rewardOnLoadMap = string.Empty;

    public ShopController Shop;
    public TreasureChestReward TreasureChest;
    public RewardScreen RewardScreen;

    void Start()
    {
        Inst = this;
        GameController.Init();
        MapController.setBackButton();
        Shop.Init();
        // The music comes back after a won portal faded it out.
        SoundController.changeVolume("music", SettingsScreen.StoredMusicVolume, 1);
        // A won daily quest (HiddenObjectGame leaves its marker) earns the daily-quest chest.
        if (CoreGameData.LastGameWasWon && CoreGameData.CurrentScene == -2)
        {
            CoreGameData.LastGameWasWon = false;
            rewardOnLoadMap = RewardParser.makeItemReward("treasure_chest");
            TreasureChestReward.Type = TreasureChestReward.RewardType.DailyQuest;
        }
        if (rewardOnLoadMap == "item:treasure_chest")
        {
            rewardOnLoadMap = string.Empty;
            TreasureChest.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Pays a reward string: coins and energy into Storage, an item into the inventory (or, while
    /// the portal game takes items, to its listeners), the rune stone into the next portal.
    /// a_animObject, if given, flies away and goes.
    /// </summary>
    public static void ProcessReward(GameObject a_animObject, string a_reward)
    {
        Debug.Log("Reward: " + a_reward);
        string[] parts = a_reward.Split(':');
        switch (parts[0])
        {
            case "coins":
                Storage.Coins += int.Parse(parts[1]);
                break;
            case "energy":
                Storage.AddEnergy(int.Parse(parts[1]));
                break;
            case "item":
                CollectionItem item = ItemsAndCollections.getItem(parts[1]);
                if (item.id == "rune_stone")
                {
                    // The rune stone is used up at once: it opens the next locked portal.
                    Storage.unlockNextScene();
                    MapController.Inst.showPortals();
                    break;
                }
                if (CoreGameData.AddItem(item, a_animObject))
                {
                    return;
                }
                if (InventoryController.Inst != null)
                {
                    InventoryController.Inst.addItem(item, a_animObject);
                    return;
                }
                Storage.AddItem(item);
                break;
        }
        if (a_animObject != null)
        {
            a_animObject.transform.DOScale(0.0f, 0.5f).SetEase(Ease.InQuad).OnComplete(() => Destroy(a_animObject));
        }
    }

    public void showRewardScreen(string a_reward, RewardScreen.RewardSource a_source)
    {
        RewardScreen.Show(new List<string> { a_reward }, a_source);
    }

    public void showMultiRewardScreen(List<string> a_rewards, RewardScreen.RewardSource a_source)
    {
        RewardScreen.Show(a_rewards, a_source);
    }
}
