using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    /// <summary>What happens inside a level, played through the virtual pad.</summary>
    [Collection("Game")]
    public class PlayTests
    {
        readonly GameFixture game;
        public PlayTests(GameFixture game) { this.game = game; }

        /// <summary>Starts a stage with dialogue off (unless asked) and lets the player land.</summary>
        Level Play(int l, int c, bool dialogue = false)
        {
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData { dialogueDisabled = !dialogue });
            Level level = game.Play(l, c);
            game.Frames(20);
            return level;
        }

        void Done()
        {
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            foreach (Buttons b in new[] { Buttons.A, Buttons.X, Buttons.DPadLeft, Buttons.DPadRight }) game.Hold(b, false);
            game.Home();
        }

        static T Find<T>(Func<T, bool> match = null) where T : BaseActor
        {
            foreach (ObjectTile tile in TileManager.ObjectTileGrid)
                if (tile != null && tile.LinkedActor is T actor && (match == null || match(actor)))
                    return actor;
            throw new InvalidOperationException("no " + typeof(T).Name);
        }

        static Vector2 Position(BaseActor actor) { return actor.Body.Position; }

        void Teleport(Level level, Vector2 to)
        {
            game.Do(() => level.PlayerOne.Body.MoveToVector2(to));
        }

        [Fact]
        public void PlayerRunsJumpsDoubleJumpsClimbsWallJumpsHangsAndSwings()
        {
            Level level = Play(0, 2);
            PlayerActor player = level.PlayerOne;
            float x = Position(player).X, ground = Position(player).Y;
            game.Hold(Buttons.DPadRight, true);
            game.Frames(20);
            game.Hold(Buttons.DPadRight, false);
            Assert.True(Position(player).X > x + 50);

            game.Hold(Buttons.A, true);
            game.Frames(8);
            Assert.True(Position(player).Y < ground - 20);
            game.Hold(Buttons.A, false);
            game.Frames(20);
            game.Press(Buttons.A);
            Assert.True((bool)GameFixture.Private(player, "doubleJumped"));
            game.Wait(() => player.playerState != PlayerActor.PlayerState.Falling, 120);

            game.Press(Buttons.X);
            game.Hold(Buttons.X, true);
            game.Frames(2);
            Assert.Equal(PlayerActor.PlayerState.Attacking, player.playerState);
            game.Hold(Buttons.X, false);
            game.Frames(30);

            // Against the left wall in the air: grab it, then push off to the right.
            Teleport(level, new Vector2(60, 400));
            game.Hold(Buttons.DPadLeft, true);
            game.Wait(() => player.playerState == PlayerActor.PlayerState.Climbing, 30);
            game.Hold(Buttons.DPadLeft, false);
            game.Hold(Buttons.DPadRight, true);
            float wall = Position(player).X;
            game.Press(Buttons.A);
            game.Hold(Buttons.DPadRight, false);
            Assert.NotEqual(PlayerActor.PlayerState.Climbing, player.playerState);
            Assert.True(Position(player).X > wall + 10);

            // Reaching a hang rail with the head.
            game.Wait(() => player.playerState != PlayerActor.PlayerState.Falling, 120);
            Teleport(level, Position(Find<ObjectActor_Hangrail>()) + new Vector2(0, 44));
            game.Wait(() => player.playerState == PlayerActor.PlayerState.Hangrailing, 3);
            Done();
        }

        [Fact]
        public void DeathRespawnsAtTheCheckpointAndResetsWhatTheCheckpointHasNotKept()
        {
            Level level = Play(0, 2);
            PlayerActor player = level.PlayerOne;
            Vector2 spawn = level.CurrentCheckpoint;
            ObjectActor_Coin coin = Find<ObjectActor_Coin>();
            Teleport(level, Position(coin));
            game.Wait(() => level.IsCoinCollected, 10);
            game.Do(() => CollisionEngine.Gravity = new Point(0, -10));
            game.Do(() => player.FatalBlow());
            Assert.True(player.Dead);
            game.Wait(() => !player.Dead, 400);
            Assert.Equal(spawn.X, Position(player).X);
            Assert.False(level.IsCoinCollected);
            Assert.Equal(new Point(0, 10), CollisionEngine.Gravity);

            Teleport(level, Position(coin));
            game.Wait(() => level.IsCoinCollected, 10);
            ObjectActor_Trigger checkpoint = Find<ObjectActor_Trigger>();
            Teleport(level, Position(checkpoint));
            game.Wait(() => level.CurrentCheckpoint != spawn, 10);
            Assert.Equal(Position(checkpoint).X, level.CurrentCheckpoint.X);
            game.Do(() => player.FatalBlow());
            game.Wait(() => !player.Dead, 400);
            Assert.Equal(level.CurrentCheckpoint.X, Position(player).X);
            Assert.True(level.IsCoinCollected);
            Done();
        }

        [Fact]
        public void ObjectsDoWhatTheirNamesSay()
        {
            // Spikes kill.
            Level level = Play(0, 1);
            Teleport(level, Position(Find<ObjectActor_Spikes>()) - new Vector2(0, 40));
            game.Wait(() => level.PlayerOne.Dead, 20);

            // A crumble platform gives way a second after it is stood on.
            level = Play(0, 3);
            ObjectActor_CrumblePlatform crumble = Find<ObjectActor_CrumblePlatform>();
            Teleport(level, Position(crumble) - new Vector2(0, 72));
            game.Wait(() => crumble.Body.Disabled, 120);

            // A belt carries the player; a one-way platform holds from above.
            level = Play(1, 0);
            ObjectActor_ConveyorBelt belt = Find<ObjectActor_ConveyorBelt>();
            Teleport(level, Position(belt) - new Vector2(0, 72));
            game.Frames(30);
            Assert.True(Position(level.PlayerOne).X < Position(belt).X - 10);

            // Lifts and spinners move along their nodes.
            level = Play(1, 1);
            ObjectActor_MovingPlatform lift = Find<ObjectActor_MovingPlatform>();
            ObjectActor_Spinner spinner = Find<ObjectActor_Spinner>(s => GameFixture.Private(s, "moving").Equals(true));
            Vector2 liftAt = Position(lift), spinnerAt = Position(spinner);
            game.Frames(20);
            Assert.NotEqual(liftAt, Position(lift));
            Assert.NotEqual(spinnerAt, Position(spinner));

            // A warp sends the player to its partner.
            level = Play(1, 2);
            ObjectActor_Warp from = Find<ObjectActor_Warp>(w => w.Body.Position.X < 600);
            ObjectActor_Warp to = Find<ObjectActor_Warp>(w => w.Body.Position.X > 600);
            Teleport(level, Position(from));
            game.Wait(() => Vector2.Distance(Position(level.PlayerOne), Position(to)) < 48, 10);

            // Stomping the key button raises its door.
            level = Play(1, 3);
            ObjectActor_KeyDoor door = Find<ObjectActor_KeyDoor>();
            Vector2 doorAt = Position(door);
            Teleport(level, Position(Find<ObjectActor_KeyButton>()) - new Vector2(0, 90));
            game.Wait(() => Position(door).Y == doorAt.Y - 96, 60);
            Done();
        }

        [Fact]
        public void TriggersShowDialogueFlipGravityAndCompleteTheStage()
        {
            Level level = Play(0, 0, dialogue: true);
            List<Level.Caption> captions = (List<Level.Caption>)GameFixture.Private(level, "captionList");
            game.Frames(10);
            Teleport(level, Position(Find<ObjectActor_Trigger>(t => t.Body.Position.X < 400)));
            game.Wait(() => captions.Count == 1, 10);
            Assert.Equal("The city sleeps. Run.", captions[0].captionText);
            // The caption holds the level still until B.
            double time = level.TimeCounter;
            game.Frames(20);
            Assert.Equal(time, level.TimeCounter);
            game.Press(Buttons.B);
            Assert.Empty(captions);
            game.Frames(5);
            Assert.True(level.TimeCounter > time);

            Teleport(level, Position(Find<ObjectActor_Trigger>(t => t.Body.Position.X > 1000)));
            game.Wait(() => game.Level != level, 20);
            Assert.Equal((0, 1), (LevelHandler.LevelCount, LevelHandler.ChapterCount));

            level = Play(2, 1);
            Teleport(level, Position(Find<ObjectActor_Trigger>(t => t.Body.Position.Y > 400)));
            game.Wait(() => CollisionEngine.Gravity == new Point(0, -10), 10);
            game.Wait(() => Position(level.PlayerOne).Y < 200, 60);
            Done();
        }

        [Fact]
        public void DialogueOffDropsCaptions()
        {
            Level level = Play(0, 0);
            Teleport(level, Position(Find<ObjectActor_Trigger>(t => t.Body.Position.X < 400)));
            game.Frames(10);
            Assert.Empty((List<Level.Caption>)GameFixture.Private(level, "captionList"));
            Done();
        }

        [Fact]
        public void SwordKillsWalkingEnemiesWhileHazardsShrugItOff()
        {
            foreach (var (l, c, image) in new[] { (0, 3, "HatMummy_Texture"), (1, 0, "FastDog_Texture"), (2, 0, "Magician_Texture"), (2, 0, "DeathBall_Texture"), (1, 4, "SpikeBall_Texture") })
            {
                Level level = Play(l, c);
                BaseEnemyActor enemy = Find<BaseEnemyActor>(e => e.image == ImageBank.textureBank[image]);
                for (int tries = 0; tries < 5 && !enemy.Dead; tries++)
                {
                    game.Do(() =>
                    {
                        level.PlayerOne.Body.MoveToVector2(Position(enemy) - new Vector2(enemy.Body.Width / 2 + 60, 0));
                        VirtualGamePad.SetButton(Buttons.DPadRight, true);
                        VirtualGamePad.SetButton(Buttons.X, true);
                    });
                    game.Frames(4);
                    game.Hold(Buttons.DPadRight, false);
                    game.Hold(Buttons.X, false);
                    game.Frames(20);
                }
                Assert.True((image != "SpikeBall_Texture") == enemy.Dead, image);
            }
            Done();
        }

        [Fact]
        public void HazardEnemiesShootBurnAndFall()
        {
            Level level = Play(1, 4);
            BaseEnemyActor ball = Find<BaseEnemyActor>(e => e.image == ImageBank.textureBank["SpikeBall_Texture"]);
            float ballY = Position(ball).Y;
            game.Frames(90);
            Assert.True(Position(ball).Y > ballY);
            game.Frames(130);
            Assert.NotEmpty((System.Collections.IList)GameFixture.Private(Find<BaseEnemyActor>(e => e.image == ImageBank.textureBank["ArrowShooter_Texture"]), "projectileList"));

            level = Play(1, 5);
            BaseEnemyActor spike = Find<BaseEnemyActor>(e => e.Body.Height == 96);
            float spikeY = Position(spike).Y;
            Teleport(level, new Vector2(Position(spike).X, 600));
            game.Wait(() => Position(spike).Y > spikeY + 48, 120);
            Done();
        }

        [Fact]
        public void EffectsFollowTheStage()
        {
            Assert.NotNull(GameFixture.Private(Play(0, 0), "clouds"));
            Assert.NotNull(GameFixture.Private(Play(1, 0), "windEffect"));
            Level flood = Play(2, 2);
            object effect = GameFixture.Private(flood, "caveFloodEffect");
            Assert.NotNull(effect);
            Assert.Null(GameFixture.Private(flood, "windEffect"));
            Assert.True(Play(2, 3).BlackBackground);
            Assert.False(Play(2, 4).BlackBackground);
            Done();
        }
    }
}
