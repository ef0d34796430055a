/*
 * Checks the start-up state the fixture leaves behind, then the audio handler: the level music
 * that plays, every sound effect cue, the rest of the music cues in the sound bank, and the
 * volumes the Options menu sets. AudioHandler's private fields and the audio categories' volumes
 * are read by reflection through GameFixture.Private. Both tests end on the home screen with a
 * fresh save.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;
        public StartTests(GameFixture game) { this.game = game; }

        [Fact]
        public void StartUpShowsLogoThenTitleAndReachesTheMainMenuThroughTheStorageDevice()
        {
            // The fixture started the game, waited out the logo and pressed A on the title.
            Assert.True(SaveHandler.Loaded);
            Assert.True(SaveHandler.SaveDevice.IsReady);
            Assert.True(MenuHandler.GameHasBegun);
            game.Home();
            // On the main menu the background track is 9.
            Assert.Equal(9, AudioHandler.CurrentBGTrack);
        }

        [Fact]
        public void AudioHandlerPlaysMusicAndEveryEffectCue()
        {
            game.Play(3, 0);
            game.Frames(3);
            Cue music = (Cue)GameFixture.Private(typeof(AudioHandler), "currentBackgroundMusic");
            // Loading level (3, 0) leaves cue track3 playing after three frames.
            Assert.Equal("track3", music.Name);
            Assert.True(music.IsPlaying);

            List<Cue> effects = (List<Cue>)GameFixture.Private(typeof(AudioHandler), "soundEffectList");
            game.Do(() =>
            {
                foreach (string cue in new[] { "menuup", "menudown", "menuselect", "jump", "slice", "death", "lasershot", "arrow", "spikefall",
                    "squidmove", "gravity", "bosshit", "bigexplosion", "coin", "crumble", "checkpoint", "warp" })
                {
                    AudioHandler.PlaySoundEffect(cue);
                    // The check reads the last entry of soundEffectList, so it relies on each
                    // played cue being added at the end of that list.
                    Assert.True(effects[effects.Count - 1].IsPlaying, cue);
                }
            });
            game.Frames(3);
            SoundBank bank = (SoundBank)GameFixture.Private(typeof(AudioHandler), "soundBank");
            foreach (int track in new[] { 0, 1, 2, 4, 5, 6, 8, 9, 10 })
            {
                // GetCue creates a cue from the bank by name, so this proves only that each track
                // cue exists there.
                Assert.Equal("track" + track, bank.GetCue("track" + track).Name);
            }

            // The Music and Sound FX options set the categories' volumes.
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            game.Home();
            // Four presses down from the top of the main menu reach Options.
            game.Press(Buttons.DPadDown, 4);            // Options
            game.Press(Buttons.A);
            game.Press(Buttons.DPadDown);               // Music: 75%, 50%
            game.Press(Buttons.A, 2);
            game.Press(Buttons.DPadDown);               // Sound FX: 75%
            game.Press(Buttons.A);
            AudioEngine engine = (AudioEngine)GameFixture.Private(typeof(AudioHandler), "audioEngine");
            // _volume is a private array of the category, read by reflection; element 0 holds the
            // volume the option set.
            Assert.Equal(0.5f, ((float[])GameFixture.Private(engine.GetCategory("Music"), "_volume"))[0]);
            Assert.Equal(0.75f, ((float[])GameFixture.Private(engine.GetCategory("SFX"), "_volume"))[0]);
            // A fresh save and the home screen leave the shared state for the next test.
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            game.Home();
        }
    }
}
