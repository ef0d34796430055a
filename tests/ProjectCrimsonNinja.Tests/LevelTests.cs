/*
 * Plays stages through the shared GameFixture and checks what loading a stage, finishing it and
 * beating a boss leave in LevelHandler, SaveHandler and AudioHandler. Each test starts a stage
 * with game.Play, drives or forces it through the fixture, and reads private fields by name with
 * GameFixture.Private, so renaming such a field breaks these tests only when they run. All tests
 * share one running game, so each one ends with game.Home() and restores any save setting it
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    /// <summary>
    /// Sharing the Game collection makes xUnit run these tests one after another against the one
    /// GameFixture, which is why no test may leave a stage running or a changed save behind.
    /// </summary>
    [Collection("Game")]
    public class LevelTests
    {
        readonly GameFixture game;
        public LevelTests(GameFixture game) { this.game = game; }

        /// <summary>One stage for each way the loader goes: ordinary, each boss, flood, black background, the last.</summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(0, 4)]
        [InlineData(1, 6)]
        [InlineData(2, 7)]
        [InlineData(3, 7)]
        [InlineData(4, 8)]
        [InlineData(5, 8)]
        [InlineData(2, 2)]
        [InlineData(2, 3)]
        [InlineData(5, 9)]
        public void EveryStageLoadsWithItsPlayerBossAndMusicAndStaysUp(int l, int c)
        {
            // Dialogue off keeps captions from holding the stage still while it is checked, and
            // the finally block turns it back on even when an assertion fails.
            game.Do(() => SaveHandler.GameSaveData.dialogueDisabled = true);
            try
            {
                Level level = game.Play(l, c);
                Assert.Equal((l, c), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
                Assert.NotNull(level.PlayerOne);
                bool boss = (l, c) is (0, 4) or (1, 6) or (2, 7) or (3, 7) or (4, 8) or (5, 8);
                Assert.Equal(boss, GameFixture.Private(level, "boss") != null);
                // Expected track: 5-9 always plays 10, and a plain stage plays its act number, so
                // (2, 3) plays 2. A boss stage plays 8 in act 3, 9 in act 5 and 6 otherwise, so
                // (0, 4) plays 6 and (5, 8) plays 9.
                int track = (l, c) == (5, 9) ? 10 : !boss ? l : l == 3 ? 8 : l == 5 ? 9 : 6;
                Assert.Equal(track, AudioHandler.CurrentBGTrack);
                game.Frames(20);
                Assert.Same(game.Levels, game.Top);
                Assert.Same(level, game.Level);
            }
            finally
            {
                game.Do(() => SaveHandler.GameSaveData.dialogueDisabled = false);
                game.Home();
            }
        }

        [Fact]
        public void MissingStageFallsBackToTheNearestEarlierOne()
        {
            game.Play(0, 7);
            // The level select lists five stages for act 0, chapters 0 to 4, so a request for
            // chapter 7 must end on 0-4.
            Assert.Equal((0, 4), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
            game.Home();
        }

        [Fact]
        public void CompletingAStageRecordsTimeAndCoinAndLoadsTheNextChapter()
        {
            Level level = game.Play(0, 1);
            game.Do(() =>
            {
                SaveHandler.GameSaveData = new SaveHandler.saveData();
                // 600 frames are recorded as 10 seconds, the same TimeCounter / 60 truncation that
                // the last-stage test checks.
                level.TimeCounter = 600;
                level.IsCoinCollected = true;
                level.LevelComplete = true;
            });
            game.Wait(() => game.Level != level, 10);
            Assert.Equal((0, 2), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
            Assert.True(SaveHandler.GameSaveData.ContainsCollectible(0, 1));
            Assert.False(SaveHandler.GameSaveData.ContainsCollectible(0, 2));
            Assert.Equal(10, SaveHandler.GameSaveData.ReturnTime(0, 1));
            Assert.True(SaveHandler.GameSaveData.ContainsLevel(0, 2));
            Assert.Equal(2, SaveHandler.GameSaveData.LastChapter);
            game.Home();
        }

        [Theory]
        [InlineData(0, 4, 1, 0)]
        [InlineData(1, 6, 2, 0)]
        [InlineData(2, 7, 3, 0)]
        [InlineData(3, 7, 4, 0)]
        [InlineData(4, 8, 5, 0)]
        [InlineData(5, 8, 5, 9)]
        public void DefeatedBossShowsItsCaptionsThenEndsTheAct(int l, int c, int nextLevel, int nextChapter)
        {
            Level level = game.Play(l, c);
            // The list is fetched once and then read live through game.Get, so each B press
            // shrinks it. This loop clears the stage's opening captions before the fight.
            List<Level.Caption> captions = (List<Level.Caption>)GameFixture.Private(level, "captionList");
            while (game.Get(() => captions.Count) > 0) game.Press(Buttons.B);
            game.Frames(60);

            // Set-up: one hit left (the Demon dies only through its heart); the hit comes from the sword on the pad.
            BaseBossActor boss = (BaseBossActor)GameFixture.Private(level, "boss");
            CollisionBody target = boss is BossDemon ? (CollisionBody)GameFixture.Private(GameFixture.Private(boss, "heart"), "body") : boss.Body;
            FieldInfo health = typeof(BaseBossActor).GetField("health", BindingFlags.NonPublic | BindingFlags.Instance);
            // Makes up to 20 strikes and stops once the death captions appear. Health is set back
            // to 1 before each strike so that a single hit kills, while the Demon's health is left
            // alone.
            for (int tries = 0; tries < 20 && game.Get(() => captions.Count) == 0; tries++)
            {
                if (!(boss is BossDemon)) game.Do(() => health.SetValue(boss, 1));
                game.Strike(level, target);
            }
            Assert.Equal(2, game.Get(() => captions.Count));
            game.Frames(30);
            Assert.Same(level, game.Level);
            while (game.Get(() => captions.Count) > 0) game.Press(Buttons.B);
            // The explosion sounds once, not on every frame of the blood effect.
            game.Frames(20);
            List<Cue> effects = (List<Cue>)GameFixture.Private(typeof(AudioHandler), "soundEffectList");
            Assert.InRange(game.Get(() => effects.FindAll(cue => cue.Name == "bigexplosion").Count), 0, 1);
            game.Wait(() => game.Level != level, 400);
            // Bosses of acts 0 to 4 lead to chapter 0 of the next act, and the act 5 boss leads on
            // to 5-9.
            Assert.Equal((nextLevel, nextChapter), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
            game.Home();
        }

        [Fact]
        public void DeathOnTheLastStageCompletesTheGameAndRollsTheCredits()
        {
            Level level = game.Play(5, 9);
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            // With a fresh save, holding right runs the player to a death on 5-9. The wait ends
            // once the credits sit at the bottom of the component stack.
            game.Hold(Buttons.DPadRight, true);
            game.Wait(() => game.Stack[0] is CreditsComponent, 300);
            game.Hold(Buttons.DPadRight, false);
            Assert.True(SaveHandler.GameSaveData.GameComplete);
            Assert.False(MenuHandler.GameInProgress);
            Assert.Equal(10, AudioHandler.CurrentBGTrack);
            Assert.Equal(1, SaveHandler.GameSaveData.AmountOfTimeRecords);
            // The recorded time is TimeCounter divided by 60 and truncated, and it is the only
            // time record in the fresh save.
            Assert.Equal((int)(level.TimeCounter / 60), SaveHandler.GameSaveData.ReturnTime(5, 9));
            Assert.True(level.PlayerOne.Dead);
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            game.Home();
        }
    }
}
