/*
 * Plays the digging minigame end to end through the Play helpers and checks how a round closes.
 * Each test starts the scene and reads the game's private _rewards string by reflection to learn
 * the hidden prize order. It then digs tiles, clicking each one three times, until IsGameOver
 * turns true. A won round should show a banner, then the map scene with a chest and a logged win.
 * A lost round should log a loss and show a retry popup, and retrying should bring a fresh game.
 * Losing rounds come from reseeding Unity's Random on the same data folder until the prize string
 * suits.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DiggingTests
    {
        /// <summary>
        /// Click paths add a bracketed index to this to address one tile clone, as digUntilOver and
        /// the fence test do.
        /// </summary>
        private const string TILE = "DigCanvas/Content/DigTile(Clone)";

        private static string rewards(DiggingGame a_game)
        {
            // GetField returns null if the field is renamed, so the read then fails with a
            // NullReferenceException rather than a clear message.
            return (string)typeof(DiggingGame).GetField("_rewards", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a_game);
        }

        /// <summary>Digs tile after tile (three taps each) until the round ends.</summary>
        private static void digUntilOver(DiggingGame a_game)
        {
            // At most 49 tiles, indices 0 to 48, are tried. The loop stops early once the round
            // ends, and the assert fails if none of them ended it.
            for (int i = 0; i < 49 && !a_game.IsGameOver; i++)
            {
                for (int tap = 0; tap < 3; tap++)
                {
                    Play.Click(TILE + "[" + i + "]");
                }
            }
            Assert.True(a_game.IsGameOver);
        }

        /// <summary>A later visit whose round the monster ends.</summary>
        private static DiggingGame startLosingRound(string a_data)
        {
            for (int seed = 0; ; seed++)
            {
                Random.InitState(seed);
                Play.Start("minigame_digger", a_dataPath: a_data);
                DiggingGame game = Play.Find<DiggingGame>();
                // Accepts the first seed whose prize string has 'M' at an index below 2: "KMC"
                // gives 1 and is taken, while "KCM" gives 2 and the next seed is tried.
                if (rewards(game).IndexOf('M') < 2)
                {
                    Play.Run(3.1f);
                    return game;
                }
            }
        }

        [Fact]
        public void FirstVisitIsWonAndTheMapWaitsWithTheChest()
        {
            Play.Start("minigame_digger");
            DiggingGame game = Play.Find<DiggingGame>();
            // Both accepted orders put 'M' last, and this first round is expected to end in a win.
            Assert.Contains(rewards(game), new[] { "KCM", "CKM" });
            // The other tests call Storage.tutorialShown before starting; this one taps once
            // instead.
            Play.Tap(Vector3.zero);
            Play.Run(3.1f);
            Assert.False(game.IsGameOver);
            digUntilOver(game);

            Play.Run(2.1f);
            Assert.NotNull(Play.Find<Banner>());
            Play.Run(3.1f);
            Assert.Equal("map", SceneManager.GetActiveScene().name);
            Assert.NotNull(Play.Find<TreasureChestReward>());
            Assert.True(Play.Logged("digging_game {result=win}"));
            Play.NoExceptions();
        }

        [Fact]
        public void MonsterEndsTheRoundWithTheRetryPopupAndARetryReloads()
        {
            string data = Play.Start("minigame_digger");
            Storage.tutorialShown("dig_tutorial");
            DiggingGame game = startLosingRound(data);
            digUntilOver(game);
            Assert.True(Play.Logged("digging_game {result=lose}"));
            Play.Run(5.2f);
            Assert.NotNull(Play.Find<RetryPopup>());

            Play.Click("DigCanvas/RetryPopup/RetryButton");
            Assert.Equal("minigame_digger", SceneManager.GetActiveScene().name);
            // A different instance shows that the retry reloaded the scene rather than resetting
            // the old game.
            Assert.NotSame(game, Play.Find<DiggingGame>());
            Assert.Null(Play.Find<RetryPopup>());
        }

        [Fact]
        public void TapsOnAFenceOrAfterTheEndChangeNothing()
        {
            string data = Play.Start("minigame_digger");
            Storage.tutorialShown("dig_tutorial");
            DiggingGame game = startLosingRound(data);
            // Tile 0 is taken as a fence: clicking it must leave the very same Sprite object.
            Image fence = Engine.FindPath(TILE + "[0]").GetComponent<Image>();
            Sprite before = fence.sprite;
            Play.Click(TILE + "[0]");
            Assert.Same(before, fence.sprite);

            digUntilOver(game);
            // Picks the last tile strictly inside the border with its prize hidden; for a Size.x
            // of 7 that means x from 1 to 5.
            DigTile untouched = Engine.FindPath("DigCanvas/Content").GetComponentsInChildren<DigTile>()
                .Last(t => t.Position.x > 0 && t.Position.x < t.Size.x - 1 && t.Position.y > 0 && t.Position.y < t.Size.y - 1 && !t.Prize.enabled);
            untouched.OnTap();
            // After the round has ended, a direct OnTap leaves the sprite at entry 3 of Tiles.
            Assert.Same(untouched.Tiles[3], untouched.Image.sprite);
        }
    }
}
