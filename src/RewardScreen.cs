/*
 * Lists won reward strings in a fixed row of icon slots. Show copies the strings, fills one icon
 * and label per reward, hides the unused slots and opens the screen. OnCollect later hides it and
 * hands each stored string to SceneController.ProcessReward, so nothing is paid until the player
 * collects.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows won rewards; they are paid when the player collects them.
/// </summary>
public class RewardScreen : MonoBehaviour
{
    public enum RewardSource
    {
        shop,
        chest
    }

    public TextMeshProUGUI Title;
    public Image[] Icons;
    public TextMeshProUGUI[] Labels;

    private List<string> _rewards = new List<string>();

    public void Show(List<string> a_rewards, RewardSource a_source)
    {
        // Copied, so later changes to the caller's list do not alter what OnCollect pays.
        _rewards = new List<string>(a_rewards);
        Title.text = Translations.translate("reward_screen_" + a_source);
        RewardParser parser = GameObject.Find("RewardParser").GetComponent<RewardParser>();
        for (int i = 0; i < Icons.Length; i++)
        {
            bool used = i < _rewards.Count;
            Icons[i].gameObject.SetActive(used);
            if (used)
            {
                Icons[i].sprite = parser.GetSpriteForReward(_rewards[i]);
                Labels[i].text = describe(_rewards[i]);
            }
        }
        gameObject.SetActive(true);
    }

    private static string describe(string a_reward)
    {
        string[] parts = a_reward.Split(':');
        if (parts[0] == "item")
        {
            return ItemsAndCollections.getItem(parts[1]).name;
        }
        // For example "coins:50" reads as 50 followed by the translation of reward_coins.
        return parts[1] + " " + Translations.translate("reward_" + parts[0]);
    }

    /// <summary>
    /// The collect button: pays every reward shown and closes.
    /// </summary>
    public void OnCollect()
    {
        gameObject.SetActive(false);
        foreach (string reward in _rewards)
        {
            SceneController.ProcessReward(null, reward);
        }
        // Emptied so a second collect pays nothing more.
        _rewards.Clear();
    }
}
