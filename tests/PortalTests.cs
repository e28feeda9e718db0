using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class PortalTests
    {
        private static readonly Vector3 EMPTY_SPOT = new Vector3(0.02f, 0.02f, 0);

        private static HiddenObjectGame startPortal(int a_plays = 0, int a_seed = 1)
        {
            string data = Play.Installed();
            Play.Start("start", a_dataPath: data);
            PlayerPrefs.SetInt("plays_0_0", a_plays);
            Random.InitState(a_seed);
            CoreGameData.CurrentScene = 0;
            Play.Start(Example.Scenes.PORTAL, a_dataPath: data);
            return Play.Find<HiddenObjectGame>();
        }

        private static void findAll()
        {
            foreach (Item item in Scene.Inst.ItemsToFind.ToList())
            {
                Play.Tap(Scene.Inst.WorldCenter(item));
            }
        }

        [Fact]
        public void RoundFoundItemByItemEndsInLevelDoneAndRecordsAPlay()
        {
            startPortal();
            Play.Tap(EMPTY_SPOT);
            Assert.False(Scene.Inst.locked);
            int coins = Storage.Coins;
            findAll();

            Assert.True(CoreGameData.LastGameWasWon);
            Assert.True(Scene.Inst.locked);
            Assert.True(Play.Find<Fireworks>() != null);
            Assert.Equal(1, Storage.getScenePlays(0));
            Assert.True(CoreGameData.StarAdded);
            Play.Run(4.5f);
            LevelEndScreenController levelEnd = Play.Find<LevelEndScreenController>();
            Assert.NotNull(levelEnd);
            Assert.True(Storage.Coins > coins);
            Play.Click("GlobalUICanvas/LevelEndScreen/ContinueButton");
            Assert.Equal("map", SceneManager.GetActiveScene().name);
            Play.NoExceptions();
        }

        [Fact]
        public void FiveQuickWrongTapsLockTheSceneForFiveSeconds()
        {
            startPortal();
            Play.Tap(EMPTY_SPOT);
            for (int i = 0; i < 5; i++)
            {
                Play.Tap(EMPTY_SPOT);
            }
            Assert.True(Scene.Inst.locked);
            Assert.Contains("Sound: error volume 1 pitch 1.2", Engine.Log);
            Item item = Scene.Inst.ItemsToFind[0];
            Play.Tap(Scene.Inst.WorldCenter(item));
            Assert.False(item.isFound);
            Play.Run(5.1f);
            Assert.False(Scene.Inst.locked);
            Play.Tap(Scene.Inst.WorldCenter(item));
            Assert.True(item.isFound);
        }

        [Fact]
        public void PressesOnTheGamesButtonsAreNoTapsOnTheScene()
        {
            HiddenObjectGame game = startPortal();
            Play.Tap(EMPTY_SPOT);
            foreach (string ring in new[] { "RingFire", "RingWater", "RingEarth", "RingWind", "RingWater" })
            {
                Play.Click("GameCanvas/RingPanel/" + ring);
            }
            Play.Click("GlobalUICanvas/ItemDetail/Panel/CloseButton");
            Play.Click("GameCanvas/PauseButton");
            int clicks = Engine.Log.Count(l => l.StartsWith("Sound: click"));
            Play.Click("GlobalUICanvas/PauseScreen/ContinueButton");
            Play.Run(0.3f);
            Assert.Equal(clicks + 1, Engine.Log.Count(l => l.StartsWith("Sound: click")));
            Assert.Equal(0, Play.Field<int>(game, "_errorTouches"));
            Assert.False(Scene.Inst.locked);

            Play.Tap(EMPTY_SPOT);
            Assert.Equal(1, Play.Field<int>(game, "_errorTouches"));
        }

        [Fact]
        public void HigherDifficultyPicksSmallerItems()
        {
            startPortal(0);
            float easyLargest = Scene.Inst.ItemsToFind.Max(i => i.size());
            float largest = Scene.Inst.Items.Max(i => i.size());
            startPortal(10);
            Assert.Equal(13, Scene.Inst.ItemsToFind.Count);
            Assert.Equal(largest, easyLargest);
            Assert.True(Scene.Inst.ItemsToFind.Max(i => i.size()) < largest);
            Assert.True(Scene.Inst.ItemsToFind.Average(i => i.size()) < Scene.Inst.Items.Average(i => i.size()));
        }

        [Fact]
        public void MirroredSceneIsHitWhereTheMirroredItemLies()
        {
            int seed = Enumerable.Range(0, 100).First(s => { Random.InitState(s); return Random.value < 0.33f; });
            startPortal(11, seed);
            Item item = Scene.Inst.ItemsToFind[0];
            SpriteRenderer shown = Scene.Inst.transform.Find(item.id).GetComponent<SpriteRenderer>();
            Assert.True(shown.flipX);
            Vector3 center = Scene.Inst.WorldCenter(item);
            Assert.Equal(center.x, shown.bounds.center.x, 3);
            Assert.Equal(center.y, shown.bounds.center.y, 3);

            Play.Tap(EMPTY_SPOT);
            Play.Tap(center);
            Assert.True(item.isFound);
        }

        [Fact]
        public void DailyQuestRecordsNoPlay()
        {
            string data = Play.Installed();
            Play.Start("start", a_dataPath: data);
            CoreGameData.CurrentScene = -2;
            Play.Start(Example.Scenes.PORTAL, a_dataPath: data);
            int scene = CoreGameData.CurrentScene;
            Play.Tap(EMPTY_SPOT);
            findAll();

            Assert.True(CoreGameData.LastGameWasWon);
            Assert.Equal(0, Storage.getScenePlays(scene));
            Assert.False(CoreGameData.StarAdded);
            Assert.True(Play.Logged("win_daily_quest_portal"));
            CoreGameData.CurrentScene = -1;
        }
    }
}
