/*
 * Base class for boss enemies. It sets the boss up as a moving, gravity-free enemy body, counts
 * sword hits against health, and on the killing hit runs a death sequence before flagging the
 * level or act as finished. Subclasses put their behavior in BossUpdate and Hit and use the
 * movement and screen-edge helpers. DoSomething is sealed: once health is zero it stops calling
 * BossUpdate and only runs the blood effect until it completes. Each accepted hit sets invincible,
 * which makes DrawSomething flash the tint; in this class only Reset clears it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    abstract class BaseBossActor : BaseActor, ResetsOnDeath
    {
        /// <summary>
        /// DeathBlow passes these to the level; the list stays empty unless a subclass adds
        /// captions.
        /// </summary>
        protected List<Level.Caption> deathCaptions = new List<Level.Caption>();

        protected bool invincible;
        /// <summary>
        /// CheckForSwordStrike lowers this by one per accepted hit, and DoSomething treats exactly
        /// zero as dead.
        /// </summary>
        protected int health;

        protected PlayerActor player;

        protected bool flashAlternate;

        /// <summary>
        /// OrientToPlayer sets this and TouchesOppositeEdge reads it.
        /// </summary>
        protected bool playerLeft;

        /// <summary>
        /// DrawSomething resets this to white at the start of every call.
        /// </summary>
        protected Color tintColor;

        private BloodEffect bloodEffect;

        protected bool simulatehit = false;

        public BaseBossActor(Level level, Vector2 position) :
            base(level, 87, 126, position, null)
        {
            StartupActor = true;
            unmanaged = true;
            body.CollisionNumber = CollisionBody.CollisionType.Enemy;

            body.NoCollisionWith.Add(CollisionBody.CollisionType.Collision);
            body.NoCollisionWith.Add(CollisionBody.CollisionType.NegativeObject);
            body.NoCollisionWith.Add(CollisionBody.CollisionType.Enemy);

            player = this.Level.PlayerOne;

            body.IsStatic = false;
            body.IgnoreXGravity = true;
            body.IgnoreYGravity = true;

            // The effect starts idle with Complete true and only runs once DeathBlow calls its
            // Reset.
            bloodEffect = new BloodEffect(level.Handler.GraphicsDevice, 20, 5f, 4f, 50, Color.Red);
            bloodEffect.SprayDistancePower = 60;

            Instantiate();

        }

        /// <summary>
        /// Runs after each accepted sword hit, once invincible is already true; it is empty here.
        /// </summary>
        protected virtual void Hit()             
        {
           
        
        }

        /// <summary>
        /// Moves the body back to initialPosition and ends invincibility; health and the other
        /// fields keep their current values.
        /// </summary>
        public virtual void Reset()
        {
            body.MoveToVector2(initialPosition);
            invincible = false;
        }

        /// <summary>
        /// Returns false for a PlayerSword body and true for any other body. A sword contact while
        /// invincible is ignored but still returns false. For example, health 3 takes three
        /// accepted hits to reach 0 and trigger DeathBlow.
        /// </summary>
        protected bool CheckForSwordStrike(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            if (body2.CollisionNumber == CollisionBody.CollisionType.PlayerSword)
            {
                if (!invincible)
                {
                    AudioHandler.PlaySoundEffect("bosshit");
                    health--;
                    // DeathBlow runs before Hit, so on the killing blow Hit sees health already at
                    // 0.
                    if (health == 0)
                    {
                        DeathBlow();
                    }
                    invincible = true;
                    Hit();
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Queues the death captions, restarts the blood effect, removes the other enemies and
        /// disables the boss body.
        /// </summary>
        public void DeathBlow()
        {
            foreach (Level.Caption caption in deathCaptions)
            {
                level.AddCaption(caption);
                
            }

            bloodEffect.Reset();
            // BloodEffect reads Position when it spawns particles in its Update, so setting it
            // after Reset still takes effect.
            bloodEffect.Position = body.Position;
            AudioHandler.PlaySoundEffect("bigexplosion");
            level.WipeEnemies();
            
            body.Disabled = true;

        }

        protected sealed override void DoSomething(GameTime gameTime)
        {
            if (health == 0)
            {
                bloodEffect.Update(gameTime);
               
                if (bloodEffect.Complete)
                {
                    // LevelCount 5 marks the whole level complete; any other count marks only the
                    // act. Complete stays true once reached, so this flag is set again on every
                    // later frame.
                    if (LevelHandler.LevelCount == 5)
                    {
                        level.LevelComplete = true;
                        
                    }
                    else
                    {
                        level.ActComplete = true;
                        
                    }
                    
                }

            }
            else
            {
                BossUpdate(gameTime);
            }
            
        }
        protected virtual void BossUpdate(GameTime gameTime)
        {
            

        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            tintColor = Color.White;

            // The flag flips on every draw call, so an invincible boss alternates red and black
            // frame by frame.
            if(invincible)
            {
                flashAlternate = !flashAlternate;

                if(flashAlternate)
                {
                    tintColor = Color.Red;
                }

                else
                {
                    tintColor = Color.Black;
                }
            }

            if (bloodEffect != null)
            {
                bloodEffect.Draw(spriteBatch);
            }

            base.DrawSomething(spriteBatch, gameTime);

        }

        /// <summary>
        /// Moves a fraction of the gap, not a fixed step: a 300 px gap with speed 10 moves 30 px.
        /// The cast truncates, so once the gap is under speed pixels on an axis, movement on that
        /// axis stops.
        /// </summary>
        protected void MoveToPlayer(int speed)
        {
            Vector2 vec = (player.Body.Position - body.Position) / speed;
            body.Move((int)vec.X, (int)vec.Y);
        }

        /// <summary>
        /// Moves a fixed step of speed along the direction to the player. The int cast truncates
        /// each axis, so speeds below 1 do not move the boss.
        /// </summary>
        protected void NormalizedMoveToPlayer(float speed)
        {
            Vector2 vec = player.Body.Position - body.Position;
            vec.Normalize();
            vec *= speed;
            body.Move((int)vec.X, (int)vec.Y);
        }

        /// <summary>
        /// Same fixed-step move as above, but toward an arbitrary point instead of the player.
        /// </summary>
        protected void MoveToVector2(float speed, Vector2 vec)
        {
            Vector2 v = vec - body.Position;
            v.Normalize();
            v *= speed;
            body.Move((int)v.X, (int)v.Y);
        }

        /// <summary>
        /// Returns true exactly when TouchesTop, TouchesBottom or TouchesSides would, because it
        /// uses the same limits.
        /// </summary>
        protected bool TouchesEdge()
        {
            if (body.Rectangle.Bottom <= 720 && body.Rectangle.Top >= 0 && body.Rectangle.Left >= -Tile.Width && body.Rectangle.Right <= 1296 + Tile.Width)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        protected bool TouchesTop()
        {
            if (body.Rectangle.Top < 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected bool TouchesBottom()
        {
            if (body.Rectangle.Bottom > 720)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected bool TouchesSides()
        {
            if (body.Rectangle.Left < -Tile.Width || body.Rectangle.Right > 1296 + Tile.Width)
            {
                return true;
            }
            else
            {
                return false;
            }
        }  

        /// <summary>
        /// A tie on X counts as the player being on the right.
        /// </summary>
        protected void OrientToPlayer()
        {
            if (player.Body.Position.X < body.Position.X)
            {
                playerLeft = true;
            }
            else
            {
                playerLeft = false;
            }
        }

        /// <summary>
        /// Tests the side recorded by the last OrientToPlayer call: the left limit if the player
        /// was to the left, otherwise the right limit.
        /// </summary>
        protected bool TouchesOppositeEdge()
        {
            if (playerLeft)
            {
                if (body.Rectangle.Left < -Tile.Width)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (body.Rectangle.Right > 1296 + Tile.Width)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// The comparison is strict, so a point exactly distance away does not count as close.
        /// </summary>
        protected bool CloseTo(Vector2 vec, double distance = 10)
        {
            if (Vector2.Distance(body.Position, vec) < distance)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


    }
}
