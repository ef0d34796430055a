using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using OgmoXNA;
using OgmoXNA.Layers;
using OgmoXNA.Values;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    [Collection("Game")]
    public class LevelTests
    {
        readonly GameFixture game;
        public LevelTests(GameFixture game) { this.game = game; }

        public static IEnumerable<object[]> Stages()
        {
            int[] chapters = { 5, 7, 8, 8, 9, 10 };
            for (int l = 0; l < 6; l++)
                for (int c = 0; c < chapters[l]; c++)
                    yield return new object[] { l, c };
        }

        [Fact]
        public void ReaderBuildsLayersValuesObjectsNodesAndTiles()
        {
            OgmoLevel level = game.Get(() => game.Game.Content.Load<OgmoLevel>("levels/level-1-1"));
            Assert.Equal("Lifts", level.GetValue<OgmoStringValue>("LevelName").Value);
            Assert.False(level.GetValue<OgmoBooleanValue>("FloodSequence").Value);
            Assert.Null(level.GetValue<OgmoIntegerValue>("LevelName"));
            Assert.Null(level.GetValue<OgmoBooleanValue>("Missing"));

            int[,] grid = level.GetLayer<OgmoGridLayer>("CollisionGrid").RawData;
            Assert.Equal(27, grid.GetLength(0));
            Assert.Equal(15, grid.GetLength(1));
            Assert.Equal(1, grid[26, 5]);
            Assert.Equal(0, grid[5, 13]);
            Assert.Null(level.GetLayer<OgmoTileLayer>("CollisionGrid"));
            Assert.Null(level.GetLayer<OgmoObjectLayer>("Missing"));

            OgmoObject[] objects = level.GetLayer<OgmoObjectLayer>("ActorLayer").Objects;
            OgmoObject lift = objects.First(o => o.Name == "ObjectActor_MovingPlatform");
            Assert.Equal(new Vector2(432, 528), lift.Position);
            Assert.Equal(2, lift.GetValue<OgmoIntegerValue>("Speed").Value);
            Assert.Equal(new Vector2(720, 528), Assert.Single(lift.Nodes).Position);
            Assert.Empty(objects.Last(o => o.Name == "ObjectActor_Spinner").Nodes);
            Assert.Equal("True", objects.Last().GetValue<OgmoBooleanValue>("Vertical").Value.ToString());

            OgmoTile[] walls = level.GetLayer<OgmoTileLayer>("SecondLayer").Tiles;
            Assert.Equal(27 * 2 + 13 * 2, walls.Length);
            Assert.Equal(new Vector2(48, 0), walls[1].Position);
            Assert.Equal(Point.Zero, walls[1].TextureOffset);
            OgmoTile decoration = level.GetLayer<OgmoTileLayer>("FrontLayer").Tiles[0];
            Assert.Equal(new Point(48, 0), decoration.TextureOffset);
            Assert.Equal(48, decoration.Tileset.TileWidth);
            Assert.NotNull(decoration.Tileset.Texture);
        }

        [Theory]
        [MemberData(nameof(Stages))]
        public void EveryStageLoadsWithItsPlayerBossAndMusicAndStaysUp(int l, int c)
        {
            game.Do(() => SaveHandler.GameSaveData.dialogueDisabled = true);
            try
            {
                Level level = game.Play(l, c);
                Assert.Equal((l, c), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
                Assert.NotNull(level.PlayerOne);
                bool boss = (l, c) is (0, 4) or (1, 6) or (2, 7) or (3, 7) or (4, 8) or (5, 8);
                Assert.Equal(boss, GameFixture.Private(level, "boss") != null);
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
            List<Level.Caption> captions = (List<Level.Caption>)GameFixture.Private(level, "captionList");
            while (game.Get(() => captions.Count) > 0) game.Press(Buttons.B);
            game.Frames(60);

            object boss = GameFixture.Private(level, "boss");
            object sword = GameFixture.Private(GameFixture.Private(level.PlayerOne, "weapon"), "weapon");
            game.Do(() =>
            {
                if (boss is BossDemon)
                {
                    object heart = GameFixture.Private(boss, "heart");
                    heart.GetType().GetMethod("AfterCollision").Invoke(heart, new[] { null, sword, Vector2.Zero });
                }
                else
                {
                    BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                    typeof(BaseBossActor).GetField("health", hidden).SetValue(boss, 1);
                    typeof(BaseBossActor).GetField("invincible", hidden).SetValue(boss, false);
                    typeof(BaseBossActor).GetMethod("CheckForSwordStrike", hidden).Invoke(boss, new[] { ((BaseActor)boss).Body, sword, Vector2.Zero });
                }
            });
            Assert.Equal(2, game.Get(() => captions.Count));
            game.Frames(30);
            Assert.Same(level, game.Level);
            while (game.Get(() => captions.Count) > 0) game.Press(Buttons.B);
            game.Wait(() => game.Level != level, 400);
            Assert.Equal((nextLevel, nextChapter), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
            game.Home();
        }

        [Fact]
        public void DeathOnTheLastStageCompletesTheGameAndRollsTheCredits()
        {
            Level level = game.Play(5, 9);
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            game.Do(() => level.PlayerOne.FatalBlow());
            game.Wait(() => game.Stack[0] is CreditsComponent, 30);
            Assert.True(SaveHandler.GameSaveData.GameComplete);
            Assert.False(MenuHandler.GameInProgress);
            Assert.Equal(10, AudioHandler.CurrentBGTrack);
            Assert.True(SaveHandler.GameSaveData.ReturnTime(5, 9) >= 0 && SaveHandler.GameSaveData.AmountOfTimeRecords == 1);
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            game.Home();
        }
    }
}
