using UnityEngine;

/// <summary>
/// Reward strings: "item:id", "coins:N", "energy:N".
/// </summary>
public class RewardParser : MonoBehaviour
{
    public static string makeItemReward(string a_id)
    {
        return "item:" + a_id;
    }

    public static string makeEnergyReward(int a_amount)
    {
        return "energy:" + a_amount;
    }

    /// <summary>
    /// An item's icon, or the icon of coins or energy.
    /// </summary>
    public Sprite GetSpriteForReward(string a_reward)
    {
        string[] parts = a_reward.Split(':');
        return ItemsInAtlas.Inst.getItemSprite(parts[0] == "item" ? parts[1] : parts[0]);
    }
}
