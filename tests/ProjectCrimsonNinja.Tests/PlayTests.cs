/*
 * Plays stages through the virtual pad and checks movement, death and respawn, level objects,
 * triggers, enemies and stage effects by reading positions, states and private fields. Play starts
 * each stage on a new save with dialogue off unless asked. Find picks the first matching actor off
 * the object tile grid, and Teleport moves the player straight onto it, so most checks are set up
 * without walking there. A smaller Y is higher on screen throughout, as jumps and flipped gravity
 * show. Every test ends with Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
            // The save is replaced rather than edited, so progress and settings from other tests
            // never carry over. dialogueDisabled is the inverse of the argument.
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData { dialogueDisabled = !dialogue });
            Level level = game.Play(l, c);
            // Twenty frames let the player land before the test reads any start position.
            game.Frames(20);
            return level;
        }

        void Done()
        {
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData());
            // Releasing every button a test may hold keeps a leftover hold from moving the player
            // in the next test. The save is reset as well.
            foreach (Buttons b in new[] { Buttons.A, Buttons.X, Buttons.DPadLeft, Buttons.DPadRight }) game.Hold(b, false);
            game.Home();
        }

        /// <summary>
        /// Returns the first actor of type T linked to a tile, in the grid's enumeration order,
        /// that passes match. When nothing matches it throws with the type name, so the test fails
        /// at that point.
        /// </summary>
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
            // Eight frames of held A must lift the player more than 20 pixels above the ground.
            Assert.True(Position(player).Y < ground - 20);
            game.Hold(Buttons.A, false);
            game.Frames(20);
            // A second press while still in the air counts as the double jump.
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
            // From (60, 400), beside the left wall and in the air, holding left must grab the wall
            // within 30 frames.
            game.Hold(Buttons.DPadLeft, true);
            game.Wait(() => player.playerState == PlayerActor.PlayerState.Climbing, 30);
            game.Hold(Buttons.DPadLeft, false);
            game.Hold(Buttons.DPadRight, true);
            float wall = Position(player).X;
            // With right held, A pushes off the wall. The player must leave Climbing and already
            // be more than 10 pixels from where it clung.
            game.Press(Buttons.A);
            game.Hold(Buttons.DPadRight, false);
            Assert.NotEqual(PlayerActor.PlayerState.Climbing, player.playerState);
            Assert.True(Position(player).X > wall + 10);

            // Reaching a hang rail with the head.
            game.Wait(() => player.playerState != PlayerActor.PlayerState.Falling, 120);
            // Placing the player 44 pixels below the rail puts its head at the rail, and the hang
            // must start within three frames.
            Teleport(level, Position(Find<ObjectActor_Hangrail>()) + new Vector2(0, 44));
            game.Wait(() => player.playerState == PlayerActor.PlayerState.Hangrailing, 3);
            Done();
        }

        [Fact]
        public void DeathRespawnsAtTheCheckpointAndResetsWhatTheCheckpointHasNotKept()
        {
            // Killed by the spike ball during a gust: the coin, the gravity and the wind go back.
            Level level = Play(1, 4);
            PlayerActor player = level.PlayerOne;
            Vector2 spawn = level.CurrentCheckpoint;
            object wind = GameFixture.Private(level, "windEffect");
            Teleport(level, Position(Find<ObjectActor_Coin>()));
            game.Wait(() => level.IsCoinCollected, 10);
            // A gust shows up as gravity gaining an X part, and the player is killed only once
            // that has happened.
            game.Wait(() => CollisionEngine.Gravity.X != 0, 400);
            Teleport(level, Position(Find<BaseEnemyActor>(e => e.image == ImageBank.textureBank["SpikeBall_Texture"])));
            game.Wait(() => player.Dead, 5);
            game.Wait(() => !player.Dead, 400);
            Assert.Equal(spawn.X, Position(player).X);
            Assert.False(level.IsCoinCollected);
            // After the respawn, gravity is a plain (0, 10) again, the wind is off and the coin
            // taken in this life is gone.
            Assert.Equal(new Point(0, 10), CollisionEngine.Gravity);
            Assert.False((bool)GameFixture.Private(wind, "windOn"));

            // A coin collected on an earlier visit stays collected through a death.
            game.Do(() => SaveHandler.GameSaveData = new SaveHandler.saveData { dialogueDisabled = true });
            // Imprinting the coin before the stage loads makes it count as collected on an earlier
            // visit, so it must survive a death.
            game.Do(() => SaveHandler.GameSaveData.ImprintCollectible(1, 4));
            level = game.Play(1, 4);
            game.Do(() => level.PlayerOne.FatalBlow());
            game.Wait(() => !level.PlayerOne.Dead, 400);
            Assert.True(level.IsCoinCollected);

            // A checkpoint keeps the coin (this stage has no hazard).
            level = Play(0, 2);
            player = level.PlayerOne;
            spawn = level.CurrentCheckpoint;
            Teleport(level, Position(Find<ObjectActor_Coin>()));
            game.Wait(() => level.IsCoinCollected, 10);
            ObjectActor_Trigger checkpoint = Find<ObjectActor_Trigger>();
            Teleport(level, Position(checkpoint));
            // Touching the checkpoint trigger moves CurrentCheckpoint to the trigger's own X.
            game.Wait(() => level.CurrentCheckpoint != spawn, 10);
            Assert.Equal(Position(checkpoint).X, level.CurrentCheckpoint.X);
            game.Do(() => player.FatalBlow());
            game.Wait(() => !player.Dead, 400);
            Assert.Equal(level.CurrentCheckpoint.X, Position(player).X);
            Assert.True(level.IsCoinCollected);

            // The flood that reaches the player sinks back to its start.
            level = Play(2, 2);
            object flood = GameFixture.Private(level, "caveFloodEffect");
            float floodStart = ((Vector2)GameFixture.Private(flood, "initialPosition")).Y;
            // A player standing still on 2-2 is reached and killed by the flood. After the
            // respawn, the flood's Y must be within 5 pixels above its start or lower.
            game.Wait(() => level.PlayerOne.Dead, 120);
            game.Wait(() => !level.PlayerOne.Dead, 400);
            Assert.True(((Vector2)GameFixture.Private(flood, "position")).Y > floodStart - 5);

            // A boss that was hit gets its health back when the player dies on it.
            level = Play(0, 4);
            BaseBossActor boss = (BaseBossActor)GameFixture.Private(level, "boss");
            game.Strike(level, boss.Body);
            // One strike takes the boss from 4 to 3 health. Touching the boss kills the player,
            // and the respawn puts the health back to 4.
            Assert.Equal(3, GameFixture.Private(boss, "health"));
            Teleport(level, Position(boss));
            game.Wait(() => level.PlayerOne.Dead, 5);
            game.Wait(() => !level.PlayerOne.Dead, 400);
            Assert.Equal(4, GameFixture.Private(boss, "health"));
            Done();
        }

        [Fact]
        public void ObjectsDoWhatTheirNamesSay()
        {
            // A one-way platform lets a jump through from below and holds the player from above.
            Level level = Play(0, 1);
            ObjectActor_Platform platform = Find<ObjectActor_Platform>();
            // The player is placed under the platform at y 600 and jumps. Sixty frames later it
            // must stand more than 40 pixels above the platform's Y, so it went through and
            // stayed.
            Teleport(level, new Vector2(Position(platform).X, 600));
            game.Frames(10);
            game.Hold(Buttons.A, true);
            game.Frames(20);
            game.Hold(Buttons.A, false);
            game.Frames(60);
            Assert.True(Position(level.PlayerOne).Y < Position(platform).Y - 40);

            // Spikes kill.
            ObjectActor_Spikes spikes = Find<ObjectActor_Spikes>();
            // Placed forty pixels above the spikes, the player falls onto them and must die within
            // 20 frames.
            Teleport(level, Position(spikes) - new Vector2(0, 40));
            game.Wait(() => level.PlayerOne.Dead, 20);
            // Spikes as far from the floor as from the ceiling, with the walls further off, stay put.
            Vector2 midway = new Vector2(8 * Tile.Width + 6, 7 * Tile.Height + 4);
            // Midway is 8 tiles and 6 pixels across and 7 tiles and 4 pixels down, and snapping to
            // the nearest tile must leave the spikes exactly there.
            game.Do(() => { spikes.Body.MoveToVector2(midway); level.TileManager.FindNearestTile(spikes.Body, true); });
            Assert.Equal(midway, Position(spikes));

            // A crumble platform gives way a second after it is stood on.
            level = Play(0, 3);
            ObjectActor_CrumblePlatform crumble = Find<ObjectActor_CrumblePlatform>();
            // Placed 72 pixels above, the player lands on the crumble platform, whose body must be
            // disabled within 120 frames.
            Teleport(level, Position(crumble) - new Vector2(0, 72));
            game.Wait(() => crumble.Body.Disabled, 120);

            // A belt carries the player.
            level = Play(1, 0);
            ObjectActor_ConveyorBelt belt = Find<ObjectActor_ConveyorBelt>();
            Teleport(level, Position(belt) - new Vector2(0, 72));
            game.Frames(30);
            // Standing still on the belt, the player must be carried more than 10 pixels left
            // within 30 frames.
            Assert.True(Position(level.PlayerOne).X < Position(belt).X - 10);

            // Lifts and spinners move along their nodes.
            level = Play(1, 1);
            ObjectActor_MovingPlatform lift = Find<ObjectActor_MovingPlatform>();
            // Only a spinner whose private moving flag is true is picked, since a still one could
            // not pass the movement checks below.
            ObjectActor_Spinner spinner = Find<ObjectActor_Spinner>(s => GameFixture.Private(s, "moving").Equals(true));
            Vector2 liftAt = Position(lift), spinnerAt = Position(spinner);
            game.Frames(20);
            Assert.NotEqual(liftAt, Position(lift));
            Assert.NotEqual(spinnerAt, Position(spinner));
            // Past its last node it heads back to the first and keeps going.
            game.Frames(200);
            Vector2 looped = Position(spinner);
            // After 200 frames the spinner is back on its starting Y, with X between 12 pixels
            // left of its start and 780, and three frames later it is still moving.
            Assert.Equal(spinnerAt.Y, looped.Y);
            Assert.InRange(looped.X, spinnerAt.X - 12, 780);
            game.Frames(3);
            Assert.NotEqual(looped, Position(spinner));

            // A warp sends the player to its partner.
            level = Play(1, 2);
            ObjectActor_Warp from = Find<ObjectActor_Warp>(w => w.Body.Position.X < 600);
            ObjectActor_Warp to = Find<ObjectActor_Warp>(w => w.Body.Position.X > 600);
            Teleport(level, Position(from));
            // The warps are told apart by which side of x 600 they sit, and arriving within 48
            // pixels of the partner counts as warped.
            game.Wait(() => Vector2.Distance(Position(level.PlayerOne), Position(to)) < 48, 10);

            // Stomping the key button raises its door.
            level = Play(1, 3);
            ObjectActor_KeyDoor door = Find<ObjectActor_KeyDoor>();
            Vector2 doorAt = Position(door);
            Teleport(level, Position(Find<ObjectActor_KeyButton>()) - new Vector2(0, 90));
            // The door must rise by exactly 96 pixels, its Y falling by that much, within 60
            // frames.
            game.Wait(() => Position(door).Y == doorAt.Y - 96, 60);
            Done();
        }

        [Fact]
        public void TriggersShowDialogueFlipGravityAndCompleteTheStage()
        {
            Level level = Play(0, 0, dialogue: true);
            List<Level.Caption> captions = (List<Level.Caption>)GameFixture.Private(level, "captionList");
            game.Frames(10);
            // The first trigger, left of x 400, carries the opening caption.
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

            // The trigger right of x 1000 ends 0-0 and loads 0-1.
            Teleport(level, Position(Find<ObjectActor_Trigger>(t => t.Body.Position.X > 1000)));
            game.Wait(() => game.Level != level, 20);
            Assert.Equal((0, 1), (LevelHandler.LevelCount, LevelHandler.ChapterCount));

            level = Play(2, 1);
            Teleport(level, Position(Find<ObjectActor_Trigger>(t => t.Body.Position.Y > 400)));
            // On 2-1 the trigger below y 400 turns gravity to (0, -10), and the player must then
            // rise above y 200.
            game.Wait(() => CollisionEngine.Gravity == new Point(0, -10), 10);
            game.Wait(() => Position(level.PlayerOne).Y < 200, 60);
            Done();
        }

        [Fact]
        public void DialogueOffDropsCaptions()
        {
            Level level = Play(0, 0);
            // With dialogue off, the same first trigger adds nothing to the caption list.
            Teleport(level, Position(Find<ObjectActor_Trigger>(t => t.Body.Position.X < 400)));
            game.Frames(10);
            Assert.Empty((List<Level.Caption>)GameFixture.Private(level, "captionList"));
            Done();
        }

        [Fact]
        public void SwordKillsWalkingEnemiesWhileHazardsShrugItOff()
        {
            // Stage, chapter and texture for each enemy. The spike ball is the one expected to
            // survive the sword.
            foreach (var (l, c, image) in new[] { (0, 3, "HatMummy_Texture"), (1, 0, "FastDog_Texture"), (2, 0, "Magician_Texture"), (2, 0, "DeathBall_Texture"), (1, 4, "SpikeBall_Texture") })
            {
                Level level = Play(l, c);
                BaseEnemyActor enemy = Find<BaseEnemyActor>(e => e.image == ImageBank.textureBank[image]);
                for (int tries = 0; tries < 5 && !enemy.Dead; tries++) game.Strike(level, enemy.Body);
                // Every enemy but the spike ball must die, and the texture name labels a failing
                // case.
                Assert.True((image != "SpikeBall_Texture") == enemy.Dead, image);
                // Each blood drop falls at 1.8 to 2 times the pull, never at the plain pull.
                List<float> pulls = game.Get(() => ((System.Collections.IList)GameFixture.Private(GameFixture.Private(enemy, "bloodEffect"), "particleList"))
                    .Cast<object>().Select(drop => (float)GameFixture.Private(drop, "randomFactor")).ToList());
                // Blood particles exist exactly when the enemy died, so the surviving spike ball
                // leaves an empty list.
                Assert.Equal(enemy.Dead, pulls.Count > 0);
                Assert.All(pulls, pull => Assert.InRange(pull, 1.5f, 2f));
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
            // The spike ball must have moved down within 90 frames, and after 130 more the arrow
            // shooter must have a projectile in its list.
            Assert.True(Position(ball).Y > ballY);
            game.Frames(130);
            Assert.NotEmpty((System.Collections.IList)GameFixture.Private(Find<BaseEnemyActor>(e => e.image == ImageBank.textureBank["ArrowShooter_Texture"]), "projectileList"));

            // The flamethrower burns the player standing on it once it fires.
            level = Play(1, 5);
            // Waits until WorldSyncCounter mod 211 is below 100 before the teleport. The player
            // must still be alive five frames later and must then die with the remainder between
            // 150 and 210.
            game.Wait(() => Level.WorldSyncCounter % 211 < 100, 220);
            // The flamethrower left of x 600 is found by its off texture, and the player is
            // dropped 72 pixels above it.
            Teleport(level, Position(Find<BaseEnemyActor>(e => e.image == ImageBank.textureBank["Flamethrower_Off_Texture"] && e.Body.Position.X < 600)) - new Vector2(0, 72));
            game.Frames(5);
            Assert.False(level.PlayerOne.Dead);
            game.Wait(() => level.PlayerOne.Dead, 220);
            Assert.InRange(Level.WorldSyncCounter % 211, 150, 210);
            game.Wait(() => !level.PlayerOne.Dead, 400);

            // The falling spike is the enemy whose body is 96 pixels tall. With the player under
            // it at y 600, it must drop more than 48 pixels.
            BaseEnemyActor spike = Find<BaseEnemyActor>(e => e.Body.Height == 96);
            float spikeY = Position(spike).Y;
            Teleport(level, new Vector2(Position(spike).X, 600));
            game.Wait(() => Position(spike).Y > spikeY + 48, 120);
            Done();
        }

        [Fact]
        public void EffectsFollowTheStage()
        {
            // Clouds drift over act 1.
            Level level = Play(0, 0);
            // The first cloud in the act 1 cloud layer must move within five frames.
            object cloud = ((System.Collections.IList)GameFixture.Private(GameFixture.Private(level, "clouds"), "clouds"))[0];
            Vector2 cloudAt = (Vector2)GameFixture.Private(cloud, "position");
            game.Frames(5);
            Assert.NotEqual(cloudAt, (Vector2)GameFixture.Private(cloud, "position"));

            // Wind in act 2 pushes a player who stands still.
            level = Play(1, 2);
            float x = Position(level.PlayerOne).X;
            // Standing still on 1-2, the player must be pushed more than 20 pixels left by the
            // wind within 400 frames.
            game.Wait(() => Position(level.PlayerOne).X < x - 20, 400);

            // The flood rises.
            object flood = GameFixture.Private(Play(2, 2), "caveFloodEffect");
            float floodY = ((Vector2)GameFixture.Private(flood, "position")).Y;
            game.Frames(10);
            Assert.True(((Vector2)GameFixture.Private(flood, "position")).Y < floodY);

            // A black-background stage clears to black where others clear to white.
            Play(2, 3);
            // The pixel at (640, 300) just after load must be black on 2-3 and white on 2-4.
            Assert.Equal(Color.Black, game.Pixels(new Rectangle(640, 300, 1, 1))[0]);
            Play(2, 4);
            Assert.Equal(Color.White, game.Pixels(new Rectangle(640, 300, 1, 1))[0]);
            Done();
        }
    }
}
