/*
 * Checks the map scene's treasure chest and progress popup through the Play helpers. The chest
 * test first sets the static SceneController.rewardOnLoadMap and TreasureChestReward.Type, then
 * loads the map and opens the chest, with or without the ad. It reads the chest's private _rewards
 * to work out the expected coins and item counts, collects from the reward screen and compares the
 * totals with Storage. The progress test seeds a data folder with two land folders, scene plays,
 * an item and a mission flag. It then restarts the map on that folder, checks the popup's texts
 * and weighted total, and reopens the popup after one more play.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        [Theory]
        [InlineData(false, 3)]
        [InlineData(true, 6)]
        public void ChestPaysThreePrizesOrSixWithTheAd(bool a_watchAd, int a_prizes)
        {
            // The map consumes this once on load, which the empty-string assert below checks.
            SceneController.rewardOnLoadMap = "item:treasure_chest";
            TreasureChestReward.Type = TreasureChestReward.RewardType.DiggingGame;
            Play.Start("map");
            Play.Run(0.1f);
            TreasureChestReward chest = Play.Find<TreasureChestReward>();
            Assert.NotNull(chest);
            Assert.Equal(string.Empty, SceneController.rewardOnLoadMap);
            // The open chest blocks the map's buttons.
            Play.Click("MapCanvas/ProgressButton");
            Play.Click("MapCanvas/ShopButton");
            Assert.Null(Play.Find<ProgressController>());
            Assert.False(GlobalUICanvas.Inst.IsPanelOpen("shop"));

            // X2Button is the ad path, and only that path gets the extra run and tap before the
            // prizes are read.
            Play.Click(a_watchAd ? "TreasureChest/ChestButtons/X2Button" : "TreasureChest/ChestButtons/OpenButton");
            if (a_watchAd)
            {
                Play.Run(2.1f);
                Play.Tap(Vector3.zero);
            }
            Play.Run(2.6f);
            // Only the first a_prizes entries pay out: 3 without the ad, 6 with it.
            List<string> rewards = Play.Field<List<string>>(chest, "_rewards").Take(a_prizes).ToList();
            // Substring(6) drops the "coins:" prefix, so "coins:25" adds 25 to the current
            // balance.
            int coins = Storage.Coins + rewards.Where(r => r.StartsWith("coins:")).Sum(r => int.Parse(r.Substring(6)));
            // Substring(5) drops "item:". Grouping means two "item:x" entries expect the current
            // count of x plus 2.
            Dictionary<string, int> items = rewards.Where(r => r.StartsWith("item:")).GroupBy(r => r.Substring(5)).ToDictionary(g => g.Key, g => Storage.CountInventoryItem(g.Key) + g.Count());
            Play.Tap(Vector3.zero);
            Assert.Null(Play.Find<TreasureChestReward>());
            RewardScreen screen = Play.Find<RewardScreen>();
            Assert.Equal(a_prizes, screen.Icons.Count(i => i.gameObject.activeSelf));

            Play.Click("GlobalUICanvas/RewardScreen/CollectButton");
            Assert.Equal(coins, Storage.Coins);
            Assert.All(items, i => Assert.Equal(i.Value, Storage.CountInventoryItem(i.Key)));
            // With the chest gone, the button that was blocked above now opens the popup.
            Play.Click("MapCanvas/ProgressButton");
            Assert.NotNull(Play.Find<ProgressController>());
            Play.NoExceptions();
        }

        [Fact]
        public void ProgressPopupWeighsStarsAtAThird()
        {
            string data = Play.Start("map");
            Directory.CreateDirectory(Path.Combine(data, "land0"));
            Directory.CreateDirectory(Path.Combine(data, "land1"));
            for (int play = 0; play < 4; play++)
            {
                Storage.addScenePlay(0);
            }
            Storage.addScenePlay(1);
            Storage.AddInventoryItem("moon_stone");
            PlayerPrefs.SetInt("mission_1", 1);
            // Restarting on the same data path keeps the folders, plays and item stored above.
            Play.Start("map", a_dataPath: data);
            Play.Run(0.1f);

            Play.Click("MapCanvas/ProgressButton");
            ProgressController progress = Play.Find<ProgressController>();
            Assert.Equal("3 / 20", progress.ThisLandPortals.text);
            Assert.Equal("4 / 60", progress.ThisLandStars.text);
            Assert.Equal("1 / 2", progress.ThisLandQuests.text);
            // Stars count at 0.33 in both sums. So done = 5 + 4 × 0.33 = 6.32 and all = 51 + 120 ×
            // 0.33 = 90.6, giving a total of about 0.0698, compared to 4 decimals.
            float done = 3 + 1 + 1 + 4 * 0.33f;
            float all = 40 + 8 + 3 + 120 * 0.33f;
            Assert.Equal(done / all, progress.TotalProgress, 4);
            Assert.Equal(done / all, progress.TotalCompleteBar.fillAmount, 4);

            Play.Click("GlobalUICanvas/BackKey");
            Play.Run(0.5f);
            Assert.Null(Play.Find<ProgressController>());

            // Reopened, the bar counts afresh.
            Storage.addScenePlay(2);
            Play.Click("MapCanvas/ProgressButton");
            // One more scene play adds 1 and one star at 0.33: (6.32 + 1.33) / 90.6 ≈ 0.0844, so
            // the bar is recomputed on each opening rather than kept from the first.
            Assert.Equal((done + 1 + 0.33f) / all, Play.Find<ProgressController>().TotalCompleteBar.fillAmount, 4);
        }
    }
}
