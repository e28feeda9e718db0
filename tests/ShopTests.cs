/*
 * Drives the map's shop through clicks. openShop starts the map, opens the shop, taps once and
 * optionally picks a tab. entryOf turns an item id into the click path of its ShopEntry clone,
 * using the clone's index under SubShop. Tests cover coin purchases with too few coins, using
 * items, a money purchase through the Store test switch, an ad-paid item with SkipRewardedAd, a
 * rune stone collected from the reward screen and a mission item listed only while held. Static
 * switches are reset in finally blocks so later tests start from their defaults.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        private const string ENTRY = "MapCanvas/Shop/Store/SubShop/ShopEntry(Clone)";

        private static ShopController openShop(string a_tab = null)
        {
            Play.Start("map");
            Play.Run(0.1f);
            Play.Click("MapCanvas/ShopButton");
            Play.Tap(Vector3.zero);
            if (a_tab != null)
            {
                Play.Click("MapCanvas/Shop/Store/" + a_tab);
            }
            return Play.Find<ShopController>();
        }

        private static string entryOf(string a_id)
        {
            ShopEntryController[] entries = Engine.FindPath("MapCanvas/Shop/Store/SubShop").GetComponentsInChildren<ShopEntryController>();
            // FindIndex gives -1 when no entry has the id, and the assert reports that case by
            // name.
            int index = entries.ToList().FindIndex(e => e.Item.id == a_id);
            Assert.True(index >= 0, a_id + " is not listed");
            return ENTRY + "[" + index + "]";
        }

        [Fact]
        public void BuyingWithCoinsAndWithTooFew()
        {
            openShop();
            Play.Click(entryOf("ring_fire") + "/BuyButton");
            // ring_fire costs 50 of the starting coins, and the entry's badge then shows 1x.
            Assert.Equal(Storage.START_COINS - 50, Storage.Coins);
            Assert.Equal(1, Storage.CountInventoryItem("ring_fire"));
            Assert.Equal("1x", Engine.FindPath(entryOf("ring_fire") + "/CounterBadge/Counter").GetComponent<TMPro.TextMeshProUGUI>().text);

            Play.Click("MapCanvas/Shop/Store/tab_potions");
            Play.Click(entryOf("potion_luck") + "/BuyButton");
            // The potion purchase is refused: coins and the potion's count stay where they were.
            Assert.Equal(Storage.START_COINS - 50, Storage.Coins);
            Assert.Equal(0, Storage.CountInventoryItem("potion_luck"));
            Assert.Contains(ItemType.currency, Play.Find<ShopController>().shop.itemTypes);
            Play.Run(1);
            Play.NoExceptions();
        }

        [Fact]
        public void UsingAnItemTakesItFromTheInventory()
        {
            openShop();
            // Coins are raised to 200 so the potion can be bought.
            Storage.Coins = 200;
            Play.Click("MapCanvas/Shop/Store/tab_potions");
            Play.Click(entryOf("potion_luck") + "/BuyButton");
            Assert.Equal(1, Storage.CountInventoryItem("potion_luck"));
            Play.Click(entryOf("potion_luck") + "/UseButton");
            Assert.Equal(0, Storage.CountInventoryItem("potion_luck"));
            // After use, the potion cannot be added again and its Use button is hidden.
            Assert.False(Storage.canAddPotion("potion_luck"));
            Assert.False(Engine.FindPath(entryOf("potion_luck") + "/UseButton").activeSelf);

            Play.Click(entryOf("energy_50") + "/BuyButton");
            Play.Click(entryOf("energy_50") + "/UseButton");
            Assert.Equal(0, Storage.CountInventoryItem("energy_50"));
            // Using energy_50 adds 50 to the starting energy and logs the item use.
            Assert.Equal(Storage.START_ENERGY + 50, Storage.Energy);
            Assert.True(Play.Logged("use_item {type=energy, item=energy_50}"));
            Play.NoExceptions();
        }

        [Fact]
        public void MoneyPurchaseFailsThroughTheBillingStandIn()
        {
            openShop("tab_currency");
            // With the switch at its default the purchase fails: no receipt, no coins and a
            // purchase_failed log.
            Assert.False(IAP.GetProduct("coins_500").hasReceipt);
            Play.Click(entryOf("coins_500") + "/BuyButton");
            Assert.Equal(Storage.START_COINS, Storage.Coins);
            Assert.True(Play.Logged("purchase_failed {reward=coins_500}"));

            // The finally block turns the switch off again even if the click fails.
            Store.SetPurchasesSucceedForTest(true);
            try
            {
                Play.Click(entryOf("coins_500") + "/BuyButton");
            }
            finally
            {
                Store.SetPurchasesSucceedForTest(false);
            }
            Assert.Equal(Storage.START_COINS + 500, Storage.Coins);
        }

        [Fact]
        public void AdItemPaysItsRewardOnlyWhenWatched()
        {
            openShop("tab_currency");
            // With the ad skipped nothing is paid; the second click, with the ad watched, pays
            // 100.
            FGLEnhance.SkipRewardedAd = true;
            try
            {
                Play.Click(entryOf("coins_100") + "/BuyButton");
            }
            finally
            {
                FGLEnhance.SkipRewardedAd = false;
            }
            Assert.Equal(Storage.START_COINS, Storage.Coins);
            Play.Click(entryOf("coins_100") + "/BuyButton");
            Assert.Equal(Storage.START_COINS + 100, Storage.Coins);
        }

        [Fact]
        public void RuneStoneBoughtAsARewardOpensTheNextPortalWhenCollected()
        {
            openShop("tab_items");
            Storage.Coins = 200;
            Play.Click("MapCanvas/Shop/Store/tab_items");
            Play.Click(entryOf("rune_stone") + "/BuyButton");
            Play.Click("GlobalUICanvas/RewardScreen/CollectButton");
            // The rune stone costs all 200 coins. Collecting it raises the highest unlocked scene
            // to 1, shows Portal2 and leaves no stone in the inventory.
            Assert.Equal(0, Storage.Coins);
            Assert.Equal(1, Storage.getHighestUnlockedScene());
            Assert.True(Engine.FindPath("MapCanvas/Portals/Portal2").activeSelf);
            Assert.Equal(0, Storage.CountInventoryItem("rune_stone"));
            Play.NoExceptions();
        }

        [Fact]
        public void MissionItemsShowOnlyWhenHeld()
        {
            openShop("tab_items");
            // map_piece is not listed until the inventory holds one; the tab is clicked again
            // before looking it up.
            Assert.DoesNotContain(Engine.FindPath("MapCanvas/Shop/Store/SubShop").GetComponentsInChildren<ShopEntryController>(), e => e.Item.id == "map_piece");
            Storage.AddInventoryItem("map_piece");
            Play.Click("MapCanvas/Shop/Store/tab_items");
            Play.Click(entryOf("map_piece") + "/UseButton");
            // Using the map piece opens a mission popup whose text mentions sailor.
            Assert.Contains("sailor", Play.Find<MissionPopup>().Text.text);
            Assert.Equal(1, Storage.CountInventoryItem("map_piece", true));
        }
    }
}
