/*
 * Exercises two shared services on a booted scene. TutorialPopup.show returns whether it opened,
 * and it calls its callback on close, or at once when the tutorial was already seen.
 * SoundController is checked through the engine log and screen lines for repeats, fades, muting
 * and group volume.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void TutorialShowsOnceAndCallsBackOnClose()
        {
            Play.Start("map");
            Play.Run(0.1f);
            int closed = 0;
            Assert.True(TutorialPopup.Inst.show("dig_tutorial", () => closed++));
            Play.Run(0.1f);
            Assert.True(GlobalUICanvas.Inst.AnyPanelsOpen);
            Assert.Equal(0, closed);
            Play.Tap(Vector3.zero);
            Assert.Equal(1, closed);
            Assert.False(GlobalUICanvas.Inst.AnyPanelsOpen);

            Assert.False(TutorialPopup.Inst.show("dig_tutorial", () => closed++));
            Assert.Equal(2, closed);
            Assert.False(TutorialPopup.Inst.Panel.activeSelf);
        }

        [Fact]
        public void SoundLoopsFadesMutesAndScalesByGroup()
        {
            Play.Start("start");
            // Three repeats log three click lines, and after two seconds none of them is playing.
            SoundController.playSound("click", 3);
            Play.Run(2);
            Assert.Equal(3, Engine.Log.FindAll(l => l.StartsWith("Sound: click")).Count);
            Assert.False(SoundController.isSoundPlaying("click"));

            SoundController.playSound("music");
            // A one-second stop: the music still plays at 0.5 s and has stopped by 1.1 s.
            SoundController.stopSound("music", 1);
            Play.Run(0.5f);
            Assert.True(SoundController.isSoundPlaying("music"));
            Play.Run(0.6f);
            Assert.False(SoundController.isSoundPlaying("music"));

            SoundController.MuteGroup("sfx");
            SoundController.SetGroupVolume("all", 0.5f);
            // The mute and group volume are static, so finally resets them even when an assert
            // fails, and later tests are unaffected.
            try
            {
                SoundController.playSound("bell");
                // A muted sound is still logged, marked (muted), at the group's 0.5 volume.
                Assert.Contains("Sound: bell (muted) volume 0.5", Engine.Log);
                // A fade-in rises to the clip's volume times the group's, once.
                SoundController.playSound("music", 1, -1, 0.5f);
                Play.Run(0.6f);
                Assert.Contains(Engine.ScreenLines(), l => l.EndsWith("plays music volume 0.5"));
            }
            finally
            {
                SoundController.ResetMute();
                SoundController.SetGroupVolume("all", 1);
            }
            SoundController.playSound("bell");
            // After the reset the same sound logs at full volume.
            Assert.Contains("Sound: bell volume 1", Engine.Log);
        }
    }
}
