/*
 * Plays hidden-object rounds in the portal scene with real taps and checks what a round leaves
 * behind. startPortal extracts the starter pack into a fresh folder and boots the start scene on
 * it. It then sets the play count pref, seeds Unity's Random and selects scene 0 before starting
 * the portal scene on the same folder, so each test controls difficulty and layout. findAll taps
 * the world centre of each item still to find. Tests cover winning with its rewards and music, the
 * lock after wrong taps, buttons that must not count as scene taps, difficulty, mirrored scenes,
 * map entry and the daily quest.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class PortalTests
    {
        /// <summary>
        /// Tapped where no item lies. The first tap of a round is not counted in _errorTouches, as
        /// the button test checks, but later ones are.
        /// </summary>
        private static readonly Vector3 EMPTY_SPOT = new Vector3(0.02f, 0.02f, 0);

        private static HiddenObjectGame startPortal(int a_plays = 0, int a_seed = 1)
        {
            string data = Play.Installed();
            Play.Start("start", a_dataPath: data);
            // The play count is set after the start scene boots and before the portal starts; the
            // difficulty test passes 0 and 10 here.
            PlayerPrefs.SetInt("plays_0_0", a_plays);
            Random.InitState(a_seed);
            CoreGameData.CurrentScene = 0;
            Play.Start(Example.Scenes.PORTAL, a_dataPath: data);
            return Play.Find<HiddenObjectGame>();
        }

        /// <summary>The volume of the one music that plays.</summary>
        private static float musicVolume()
        {
            // Single throws unless exactly one AudioSource holds a clip named music.
            return Play.Find<SoundController>().gameObject.GetComponents<AudioSource>().Single(s => s.clip != null && s.clip.name == "music").volume;
        }

        private static void findAll()
        {
            // Iterates over a copy, so the loop is unaffected if finding an item changes
            // ItemsToFind.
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
            // The won round counts one play for scene 0 and adds a star.
            Assert.Equal(1, Storage.getScenePlays(0));
            Assert.True(CoreGameData.StarAdded);
            Play.Run(4.5f);
            LevelEndScreenController levelEnd = Play.Find<LevelEndScreenController>();
            Assert.NotNull(levelEnd);
            Assert.True(Storage.Coins > coins);
            // Music is at 0 on the level end screen and returns to the stored setting 1.1 seconds
            // after reaching the map.
            Assert.Equal(0, musicVolume());
            Play.Click("GlobalUICanvas/LevelEndScreen/ContinueButton");
            Assert.Equal("map", SceneManager.GetActiveScene().name);
            Play.Run(1.1f);
            Assert.Equal(SettingsScreen.StoredMusicVolume, musicVolume());
            Play.NoExceptions();
        }

        [Fact]
        public void FiveQuickWrongTapsLockTheSceneForFiveSeconds()
        {
            startPortal();
            Play.Tap(EMPTY_SPOT);
            // Five more wrong taps in quick succession lock the scene and play the error sound at
            // pitch 1.2.
            for (int i = 0; i < 5; i++)
            {
                Play.Tap(EMPTY_SPOT);
            }
            Assert.True(Scene.Inst.locked);
            Assert.Contains("Sound: error volume 1 pitch 1.2", Engine.Log);
            Item item = Scene.Inst.ItemsToFind[0];
            Play.Tap(Scene.Inst.WorldCenter(item));
            // While the scene is locked, even a tap on the item's centre finds nothing; 5.1
            // seconds later the same tap works.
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
            // RingWater is pressed twice. None of these presses, nor the detail close or the pause
            // button, may count as a wrong touch.
            foreach (string ring in new[] { "RingFire", "RingWater", "RingEarth", "RingWind", "RingWater" })
            {
                Play.Click("GameCanvas/RingPanel/" + ring);
            }
            Play.Click("GlobalUICanvas/ItemDetail/Panel/CloseButton");
            Play.Click("GameCanvas/PauseButton");
            // Click sounds are counted before Continue, and exactly one more must follow it.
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
            // With 10 plays, 13 items are picked. The easy round still includes the largest item
            // and this one does not, and its items are smaller on average than the scene's.
            startPortal(10);
            Assert.Equal(13, Scene.Inst.ItemsToFind.Count);
            Assert.Equal(largest, easyLargest);
            Assert.True(Scene.Inst.ItemsToFind.Max(i => i.size()) < largest);
            Assert.True(Scene.Inst.ItemsToFind.Average(i => i.size()) < Scene.Inst.Items.Average(i => i.size()));
        }

        [Fact]
        public void MirroredSceneIsHitWhereTheMirroredItemLies()
        {
            // Finds the first seed from 0 to 99 whose first Random.value is below 0.33;
            // startPortal reseeds with it, and the test expects the flipped sprite.
            int seed = Enumerable.Range(0, 100).First(s => { Random.InitState(s); return Random.value < 0.33f; });
            startPortal(11, seed);
            Item item = Scene.Inst.ItemsToFind[0];
            SpriteRenderer shown = Scene.Inst.transform.Find(item.id).GetComponent<SpriteRenderer>();
            Assert.True(shown.flipX);
            Vector3 center = Scene.Inst.WorldCenter(item);
            // WorldCenter must match the flipped sprite's bounds to 3 decimals, so the tap lands
            // on the mirrored item.
            Assert.Equal(center.x, shown.bounds.center.x, 3);
            Assert.Equal(center.y, shown.bounds.center.y, 3);

            Play.Tap(EMPTY_SPOT);
            Play.Tap(center);
            Assert.True(item.isFound);
        }

        [Fact]
        public void MapEntryPlaysThatPortalAndAWinOpensTheNext()
        {
            Play.Start("start", a_dataPath: Play.Installed());
            Play.Run(0.1f);
            // Portal2 stays hidden until Portal1 is won.
            Assert.False(Engine.FindPath("MapCanvas/Portals/Portal2").activeSelf);
            Play.Click("MapCanvas/Portals/Portal1");
            Play.Run(2);
            Assert.Equal("Portal 1", HiddenObjectGame.Inst.Intro.PortalText.text);
            Play.Tap(EMPTY_SPOT);
            findAll();
            Play.Run(4.5f);
            Play.Click("GlobalUICanvas/LevelEndScreen/ContinueButton");
            Play.Run(0.1f);

            Play.Click("MapCanvas/Portals/Portal2");
            Play.Run(2);
            // CurrentScene is zero-based, so the second portal is scene 1.
            Assert.Equal(1, CoreGameData.CurrentScene);
            Assert.Equal("Portal 2", HiddenObjectGame.Inst.Intro.PortalText.text);
            Play.NoExceptions();
        }

        [Fact]
        public void DailyQuestPlaysAnotherLandRecordsNoPlayAndAWinBringsItsChest()
        {
            string data = Play.Installed();
            // land1.zip is unpacked over the starter pack in the same folder, so a second land is
            // present.
            ZipFile.ExtractToDirectory(Path.Combine(System.AppContext.BaseDirectory, "ContentServer", "land1.zip"), data);
            Play.Start("start", a_dataPath: data);
            Play.Run(0.1f);
            Play.Click("MapCanvas/DailyQuestButton");
            Play.Run(2);
            Assert.StartsWith("land1_", Scene.Inst.Background.texture.name);
            int scene = CoreGameData.CurrentScene;
            Play.Tap(EMPTY_SPOT);
            findAll();

            Assert.True(CoreGameData.LastGameWasWon);
            // A daily quest win counts no play for its scene and adds no star, but it logs
            // win_daily_quest_portal.
            Assert.Equal(0, Storage.getScenePlays(scene));
            Assert.False(CoreGameData.StarAdded);
            Assert.True(Play.Logged("win_daily_quest_portal"));
            Play.Run(4.5f);
            Play.Click("GlobalUICanvas/LevelEndScreen/ContinueButton");
            Play.Run(0.1f);
            Assert.NotNull(Play.Find<TreasureChestReward>());
            // Back on the map, the chest is typed as a daily quest reward.
            Assert.Equal(TreasureChestReward.RewardType.DailyQuest, TreasureChestReward.Type);
            Play.NoExceptions();
        }
    }
}
