/*
 * Wraps the XACT audio engine as a game component. LoadContent creates the engine and both banks
 * and starts the first music cue. Each Update then restarts background music when its cue stops,
 * disposes finished sound effects, reapplies the saved volumes and updates the engine. All state
 * is static, so the static helpers share it with the component, but they depend on LoadContent
 * having created the banks and list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace ProjectCrimsonNinja
{
    public class AudioHandler : DrawableGameComponent
    {
        static AudioEngine audioEngine;

        static SoundBank soundBank;
        static WaveBank waveBank;

        static List<Cue> soundEffectList;

        static Cue currentBackgroundMusic;
        /// <summary>
        /// Number of the track Update plays next; the cue name is "track" followed by this number.
        /// </summary>
        static int currentBGTrack;

        public static int CurrentBGTrack { get { return currentBGTrack; } }

        static bool mute;

        public AudioHandler(Game game)
            : base(game)
        {


        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            audioEngine = new AudioEngine(@"Content/audio/ProjectCrimsonNinja.xgs");
            waveBank = new WaveBank(audioEngine, @"Content/audio/Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content/audio/Sound bank.xsb");

            soundEffectList = new List<Cue>();

            // Set the title screen song
            currentBackgroundMusic = soundBank.GetCue("track0");
            currentBackgroundMusic.Play();
            // Once track0 finishes, Update starts track9 unless PlayImmediately has set another
            // number first.
            currentBGTrack = 9;

            base.LoadContent();
        }

        /// <summary>
        /// Runs every frame, so a changed saved volume takes effect at once; the Music category is
        /// forced to 0 while muted, and the SFX category is never muted here.
        /// </summary>
        void CheckVolume()
        {
            

            AudioCategory sfx = audioEngine.GetCategory("SFX");
            
            sfx.SetVolume(SaveHandler.GameSaveData.currentSFXVolume);
            
            if (mute == false)
            {
                AudioCategory music = audioEngine.GetCategory("Music");
                music.SetVolume(SaveHandler.GameSaveData.currentBGVolume);
            }
            else
            {
                // Set the volume to 0 if muted
                AudioCategory music = audioEngine.GetCategory("Music");
                music.SetVolume(0f);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Music is muted while the Guide overlay is shown or while the game does not hold
            // media control, such as when the user's own music is playing.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == true || Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl == false) 
                mute = true;
            else
                mute = false;

            // Handle background music...
            if (currentBackgroundMusic.IsPlaying == false)
            {
                // Select new background music
                currentBackgroundMusic.Dispose();
                currentBackgroundMusic = soundBank.GetCue("track" + currentBGTrack);
                currentBackgroundMusic.Play();
            }

            // Clear up sound effects list...
            TidyUpSoundEffects();

            // Set the volume of the audio to the saved level.
            CheckVolume();

            // The XACT engine has to be updated every frame for cues to play and for category
            // volume changes to apply.
            audioEngine.Update();

            

            base.Update(gameTime);
        }


        void TidyUpSoundEffects()
        {
            // Handle sound stuff...
            for (int i = 0; i < soundEffectList.Count; i++)
            {
                if (soundEffectList[i].IsPlaying == false)
                {
                    soundEffectList[i].Dispose();
                    soundEffectList.RemoveAt(i);
                    // Step back so the element that RemoveAt shifted into slot i is not skipped.
                    i--;
                }
            }
        }


        public static void StopImmediately()
        {
            if (currentBackgroundMusic != null) currentBackgroundMusic.Stop(AudioStopOptions.Immediate);

        }
        /// <summary>
        /// Does not start the song itself: it stops the current cue, and the next Update finds it
        /// not playing and starts the new track. Asking for the track already set does nothing.
        /// </summary>
        public static void PlayImmediately(int song)
        {
            if (currentBGTrack != song)
            {
                StopImmediately();

                // Set the new current bg track
                currentBGTrack = song;
            }
        }

        public static void PlaySoundEffect(string audioString)
        {
            Cue newSoundEffect = soundBank.GetCue(audioString);
            soundEffectList.Add(newSoundEffect);
            soundEffectList[soundEffectList.Count - 1].Play();
        }
    }
}
