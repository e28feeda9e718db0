/*
 * Starts the game, lets it reach the map, then loads the digger minigame through Transition. It
 * checks that the Transition scene is loaded mid-wipe and unloaded afterwards, and that the music
 * keeps playing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SceneChangeWipesThroughTransitionAndUnloadsIt()
        {
            // Music is stopped before the run, and the check further down expects exactly one
            // "Sound: music" log line.
            SoundController.stopSound("music");
            Play.Start("start");
            Play.Run(0.1f);
            Assert.Equal("map", SceneManager.GetActiveScene().name);
            Assert.NotNull(Play.Find<FPSDisplay>());

            Transition.LoadScene("minigame_digger");
            // After 0.3 seconds the wipe is still running, so the Transition scene and its
            // SceneController are present; three more seconds let it finish.
            Play.Run(0.3f);
            Assert.Contains("Transition", Engine.LoadedSceneNames());
            Assert.NotNull(Play.Find<SceneController>());
            Play.Run(3);

            Assert.Equal(new[] { "minigame_digger" }, Engine.LoadedSceneNames().ToArray());
            Assert.Null(Play.Find<SceneController>());
            Assert.NotNull(Play.Find<DiggingGame>());
            Assert.True(Play.Logged("Sound: woosh"));
            // The music started with the game and plays on through the scene change.
            Assert.Single(Engine.Log, l => l.StartsWith("Sound: music"));
            Assert.True(SoundController.isSoundPlaying("music"));
            Play.NoExceptions();
        }
    }
}
