/*
 * Tests the game's rules through the running game fixture: medal conditions against a hand-built
 * save, the timer's ticks and limit, and the camera's following and clamping. The medal and camera
 * tests replace SaveHandler.GameSaveData, which is static and shared by every test in the "Game"
 * collection, so each puts the kept or a fresh save back before it ends. The timer test uses only
 * standalone timers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    /// <summary>The rules play rests on: medals, timers and the camera.</summary>
    [Collection("Game")]
    public class RuleTests
    {
        readonly GameFixture game;
        public RuleTests(GameFixture game) { this.game = game; }

        [Fact]
        public void MedalConditionsCountDistinctProgressAndNeedEveryTimeForTheClock()
        {
            game.Do(() =>
            {
                // The shared save is kept and restored in finally, so a failing assert cannot
                // leave this test's save in place for later tests.
                SaveHandler.saveData kept = SaveHandler.GameSaveData;
                try
                {
                    List<MedalHandler.Medal> medals = MedalHandler.medalList;
                    SaveHandler.saveData data = new SaveHandler.saveData();
                    SaveHandler.GameSaveData = data;
                    // i / 10 and i % 10 turn i into the pairs (0,0) to (2,1), 22 distinct levels,
                    // which keep medal 0 locked; the new pair (5,5) makes 23 and unlocks it.
                    for (int i = 0; i < 22; i++) data.ImprintLevel(i / 10, i % 10);
                    Assert.False(medals[0].Condition());
                    data.ImprintLevel(5, 5);
                    Assert.True(medals[0].Condition());

                    Assert.False(medals[1].Condition());
                    data.GameComplete = true;
                    Assert.True(medals[1].Condition());

                    // 3600 is 60 s per record, as the comments count; 46 records keep medal 2
                    // locked, and adding (9,9) as one more record unlocks it, while those 60 s
                    // records are too slow for medal 3.
                    for (int i = 0; i < 46; i++) data.AddTime(i / 10, i % 10, 3600);   // 60 s each
                    Assert.False(medals[2].Condition());
                    data.AddTime(9, 9, 3600);                                          // 47 records, 2820 s
                    Assert.True(medals[2].Condition());
                    Assert.False(medals[3].Condition());
                    // 2600 truncates to 43 s, and rewriting the records from (0,0) onward with it
                    // lowers the total enough that medal 3 unlocks where the 60 s times did not.
                    for (int i = 0; i < 47; i++) data.AddTime(i / 10, i % 10, 2600);   // 43 s each: 2021 s
                    data.AddTime(9, 9, 2600);
                    Assert.True(medals[3].Condition());

                    // The 19 distinct collectibles (0,0) to (1,8) keep medal 4 locked; repeating
                    // (0,0) adds nothing, and (9,9), the 20th distinct one, unlocks it.
                    for (int i = 0; i < 19; i++) data.ImprintCollectible(i / 10, i % 10);
                    Assert.False(medals[4].Condition());
                    data.ImprintCollectible(0, 0);
                    data.ImprintCollectible(0, 0);
                    Assert.False(medals[4].Condition());
                    data.ImprintCollectible(9, 9);
                    Assert.True(medals[4].Condition());
                    Assert.False(medals[5].Condition());
                    // The pairs (2,0) to (3,9) are 20 new collectibles, bringing the distinct
                    // count to 40 for medal 5.
                    for (int i = 20; i < 40; i++) data.ImprintCollectible(i / 10, i % 10);
                    Assert.True(medals[5].Condition());
                }
                finally
                {
                    SaveHandler.GameSaveData = kept;
                }
            });
        }

        [Fact]
        public void TimerTicksAtEvenFractionsAndFiresOnceAtItsLimit()
        {
            // With a 1.0 s limit and 0.125 s steps the limit falls on step 8 (8 × 0.125), which
            // fires once; the two later steps leave CurrentTime at 0.25, so firing restarts the
            // count. Ticks at 0, 1/3 and 2/3 s land on steps 1, 3 (1/3 s lies between 0.25 and
            // 0.375) and 6 (2/3 s lies between 0.625 and 0.75).
            Tools.Timer timer = new Tools.Timer(1.0, 3, 0);
            GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.125));
            List<int> ticks = new List<int>();
            List<int> fired = new List<int>();
            for (int i = 1; i <= 10; i++)
            {
                if (timer.UpdateTimerAndCheck(step)) fired.Add(i);
                // i < 8 drops the ticks of the count that restarts after the timer fires.
                if (timer.TickReached() && i < 8) ticks.Add(i);
            }
            Assert.Equal(new[] { 1, 3, 6 }, ticks);
            Assert.Equal(new[] { 8 }, fired);
            Assert.Equal(0.25, timer.CurrentTime);

            // The frames, out of the given number of steps, on which a tick is reported.
            List<int> Ticks(Tools.Timer t, double seconds, int frames)
            {
                List<int> reached = new List<int>();
                for (int i = 1; i <= frames; i++)
                {
                    // The same timer carries its time from frame to frame, so each call adds
                    // another step.
                    t.UpdateTimerAndCheck(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
                    if (t.TickReached()) reached.Add(i);
                }
                return reached;
            }

            // A tick length keeps each tick raised for that long.
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 7 }, Ticks(new Tools.Timer(1.0, 3, 0.25), 0.125, 7));

            // Three ticks are all: progress at 99.75 percent, short of the limit, raises no fourth.
            Assert.Equal(new[] { 1, 2, 4 }, Ticks(new Tools.Timer(2.0, 3, 0), 0.3325, 6));
        }

        [Fact]
        public void CameraFollowsThePlayerButStaysInsideTheLevel()
        {
            // The save is replaced before the level starts so the level opens with
            // dialogueDisabled set.
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData { dialogueDisabled = true });
            Level level = game.Play(5, 8);
            game.Do(() => level.PlayerOne.Body.MoveToVector2(new Vector2(3300, 1400)));
            // The 90 frames give the camera time to ease to its new target after the player is
            // moved.
            game.Frames(90);
            // Near the lower right the camera stops at (3456 − 664, 1584 − 384) = (2792, 1200)
            // instead of centring on the player at (3300, 1400).
            Assert.Equal(new Vector2(72 * 48 - 640 - 24, 33 * 48 - 360 - 24), Level.LevelCamera.CurrentPosition);
            game.Do(() => level.PlayerOne.Body.MoveToVector2(new Vector2(1500, 700)));
            game.Frames(90);
            // Inside the level the camera centres near the player's x of 1500; the range allows
            // for easing that has not fully settled.
            Assert.InRange(Level.LevelCamera.CurrentPosition.X, 1450, 1550);
            game.Do(() => level.PlayerOne.Body.MoveToVector2(new Vector2(60, 100)));
            game.Frames(90);
            // At the left edge X clamps to 640 − 24 = 616, the same offsets the right bound
            // subtracts.
            Assert.Equal(640 - 24, Level.LevelCamera.CurrentPosition.X);
            // Rotation and zoom ease to their targets and settle on them.
            game.Do(() => { Level.LevelCamera.RotateScreen(0.5f, 1); Level.LevelCamera.ScaleScreen(2, 1); });
            game.Frames(100);
            Assert.Equal((0.5f, 2f), game.Get(() => (Level.LevelCamera.Rotation, Level.LevelCamera.Scale)));
            // A fresh save and the home screen leave the shared state ready for the next test in
            // the collection.
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            game.Home();
        }
    }
}
