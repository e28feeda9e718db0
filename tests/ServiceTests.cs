using Assets.SimpleLocalization.Scripts;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void StorageKeepsItsRulesThroughAReload()
        {
            string data = Play.Start("start");
            Storage.Coins -= 30;
            Storage.Coins += 5;
            Storage.AddInventoryItem("ring_fire");
            Storage.AddInventoryItem("ring_fire");
            Storage.RemoveInventoryItem("ring_fire");
            Storage.AddInventoryItem("map_piece");
            for (int play = 0; play < 5; play++)
            {
                Storage.addScenePlay(3);
            }
            Storage.addScenePlay(4);
            Storage.tutorialShown("dig_tutorial");

            Play.Start("start", a_dataPath: data);
            Assert.Equal(Storage.START_COINS - 25, Storage.Coins);
            Assert.Equal(1, Storage.CountInventoryItem("ring_fire"));
            Assert.Equal(0, Storage.CountInventoryItem("map_piece"));
            Assert.Equal(1, Storage.CountInventoryItem("map_piece", true));
            Assert.Equal(5, Storage.getScenePlays(3));
            Assert.Equal(Storage.MAX_STARS_PER_PORTAL, Storage.getStarsForPortal(3));
            Assert.Equal(1, Storage.getStarsForPortal(4));
            Assert.Equal(4, Storage.StarsForLand());
            Assert.True(Storage.hasTutorialBeenShown("dig_tutorial"));
            Assert.False(Storage.hasTutorialBeenShown("match3_tutorial"));
        }

        [Fact]
        public void TranslateFillsArgumentsAndShowsAMissingKeyAsItself()
        {
            Play.Start("start");
            Assert.Equal("Portal 7", Translations.translate("ho_intro_portal", new[] { "7" }));
            Assert.Equal("Match the monsters! Collect 25 keys to win the chest.", Translations.translate("match3_description", "25"));
            Assert.Equal("no_such_text", Translations.translate("no_such_text"));
        }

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
            SoundController.playSound("click", 3);
            Play.Run(2);
            Assert.Equal(3, Engine.Log.FindAll(l => l.StartsWith("Sound: click")).Count);
            Assert.False(SoundController.isSoundPlaying("click"));

            SoundController.playSound("music");
            SoundController.stopSound("music", 1);
            Play.Run(0.5f);
            Assert.True(SoundController.isSoundPlaying("music"));
            Play.Run(0.6f);
            Assert.False(SoundController.isSoundPlaying("music"));

            SoundController.MuteGroup("sfx");
            SoundController.SetGroupVolume("all", 0.5f);
            try
            {
                SoundController.playSound("bell");
                Assert.Contains("Sound: bell (muted) volume 0.5", Engine.Log);
            }
            finally
            {
                SoundController.ResetMute();
                SoundController.SetGroupVolume("all", 1);
            }
            SoundController.playSound("bell");
            Assert.Contains("Sound: bell volume 1", Engine.Log);
        }
    }
}
