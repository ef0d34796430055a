/*
 * A configurable enemy whose per-frame behaviour, contact reaction and reset hook come from three
 * delegates. The constructor attaches empty defaults to them, and the public EnemyAI_,
 * EnemyContact_ and EnemyReset_ methods are the other handlers that fit them. While it is alive,
 * each update runs the attack delegate. A hit from a player sword or a negative object starts the
 * blood and split effects, and the enemy's own projectiles and level parts are updated and drawn
 * alongside it. Behaviour methods build their state lazily on first call, guarded by
 * specificEnemyStart, in name-keyed dictionaries that Reset clears so that setup runs again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OgmoXNA.Values;

namespace ProjectCrimsonNinja
{
    class BaseEnemyActor : BaseActor, ResetsOnDeath
    {
        /// <summary>
        /// Invoked with internalData once per frame from EnemyLoop, and only while the enemy is not
        /// defeated, dead or dying.
        /// </summary>
        public VoidDelegate AttackScript;
        /// <summary>
        /// Invoked from AfterCollision on every collision of the body, including the one that
        /// delivers the fatal blow.
        /// </summary>
        public VoidDelegate ContactScript;
        /// <summary>
        /// Invoked by Reset after the enemy's state has been cleared, so a handler can restore a
        /// look or a collision type over the cleared state.
        /// </summary>
        public VoidDelegate ResetScript;

        /// <summary>
        /// True from FatalBlow until both death effects report complete; while it is set, the
        /// effects are updated and drawn instead of the sprite.
        /// </summary>
        private bool dying;
        private Color currentColor;
        public Texture2D image;
        public Animation animation;

        private PlayerActor player;

        public BloodEffect bloodEffect;
        /// <summary>
        /// Set by DyingAnimation and cleared only by Reset, so a killed enemy stays inert and
        /// invisible after its effects finish.
        /// </summary>
        private bool dead;
        /// <summary>
        /// When set, sword and negative-object contacts no longer trigger FatalBlow; the hazard
        /// behaviours set it during their setup.
        /// </summary>
        private bool invincible;

        public SplitEffect splitEffect;

        /// <summary>
        /// Passed to every script; HatMummy, Magician and FastDog use it as the number of pixels
        /// moved per frame.
        /// </summary>
        private int internalData;

         

        private bool facingLeft;
        /// <summary>
        /// Scratch state for whichever behaviour runs, keyed by name; setup code uses Add, which
        /// only works because Reset clears these before setup runs again.
        /// </summary>
        private Dictionary<string, bool> boolList;
        private Dictionary<string, int> intList;
        private Dictionary<string, Texture2D> textureList;
        private List<Projectile> projectileList;

        /// <summary>
        /// Parts owned by the enemy (the flamethrower's Flame), updated in DoSomething and drawn in
        /// DrawSomething.
        /// </summary>
        private Dictionary<string, LevelPart> levelPartList;

        /// <summary>
        /// False until a behaviour's first call has run its setup block; Reset clears it so the
        /// setup repeats after the state is wiped.
        /// </summary>
        private bool specificEnemyStart;

        public bool Dead { get { return dead; } }
        /// <summary>
        /// False after construction and after Reset; the first EnemyLoop frame turns on the body's
        /// gravity and collision and sets it true.
        /// </summary>
        public bool Active;

        public delegate void VoidDelegate(int data);

        /// <summary>
        /// Once true, Reset leaves the enemy untouched, and DoSomething deinstantiates it as soon
        /// as both effects are complete.
        /// </summary>
        public bool Defeated;

        private int width, height;

        /// <summary>
        /// Recomputed each EnemyLoop frame from the body rectangle and the camera rectangle;
        /// behaviours use it to gate movement, firing and sounds.
        /// </summary>
        private bool onscreen;
        private bool crumples;

        public BaseEnemyActor(Level level, Vector2 position,int width,int height,OgmoXNA.OgmoObject objectData,int internalData)
            : base(level, width, height, position, objectData)
        {
            unmanaged = true;
            currentColor = Color.White;
            // Gravity stays off until the first EnemyLoop frame, where the Active check switches
            // it on.
            body.IgnoreYGravity = true;
            body.IgnoreXGravity = true;
          
            body.AfterCollision += this.AfterCollision;
            ContactScript += this.DefaultContactScript;
            AttackScript += this.DefaultAttackScript;
            ResetScript += this.DefaultResetScript;
            body.IsStatic = false;
            body.CollisionNumber = CollisionBody.CollisionType.Enemy;
            this.internalData = internalData;

            boolList = new Dictionary<string, bool>();
            intList = new Dictionary<string, int>();
            textureList = new Dictionary<string, Texture2D>();
            projectileList=new List<Projectile>();
            levelPartList = new Dictionary<string, LevelPart>();
            this.width = width; this.height = height;
           
        }

        public override void Initialize()
        {
            // The player is cached here, so Initialize must run before any behaviour that reads
            // player.Body.
            player = level.PlayerOne;
            base.Initialize();
        }

        protected override void DoSomething(GameTime gameTime)
        {
            base.DoSomething(gameTime);
            if (!Defeated && !dead && !dying)
            {
                this.EnemyLoop(gameTime);
            }
            // Both effects must be assigned before the first update. A SplitEffect starts out
            // complete, so a defeated enemy whose blood effect is also complete is removed on the
            // next frame.
            if (bloodEffect.Complete&&splitEffect.Complete && Defeated)
            {
                complete = true; this.Deinstantiate();
            }

            if (dying)
            {
                DyingAnimation(gameTime);
            }

            // Each projectile is updated and then dropped from the list as soon as it reports a
            // collision.
            for (int i = 0; i < projectileList.Count; i++)
            {
                projectileList[i].Update();
                if (projectileList[i].Collided)
                {
                    projectileList.RemoveAt(i);
                }
            }

            foreach (LevelPart part in levelPartList.Values)
            {
                part.Update(gameTime);
            }
         }

        private void EnemyLoop(GameTime gameTime)
        {
            body.InCollisionStep();
            if (body.Rectangle.Intersects(Level.LevelCamera.CameraRectangle))
            {
                onscreen = true;
            }
            else
            {
                onscreen = false;
            }
            // Re-enables physics after construction or Reset. Behaviour setup then runs on the
            // same frame and may switch gravity off again or make the body static.
            if (!Active)
            {
                body.IgnoreXGravity = false; body.IgnoreYGravity = false; body.Disabled = false; body.IsStatic = false;
                Active = true;
            }
            if (animation != null)
            {
                animation.Update(gameTime);
            }
            // Runs after onscreen and the animation have been updated, so behaviours see this
            // frame's visibility.
            AttackScript.Invoke(internalData);
        }

        private void DyingAnimation(GameTime gameTime)
        {
            // Freezes the body and marks the enemy dead on the first dying frame. Dying ends once
            // both effects finish, but dead stays set.
            body.IsStatic = true; body.Disabled = true;
            dead = true;
            bloodEffect.Update(gameTime);
            splitEffect.Update(gameTime);
            if (bloodEffect.Complete&&splitEffect.Complete) { dying = false;  }
        }

        private void AfterCollision(CollisionBody body1, CollisionBody body2, Vector2 difference)
        {
            // crumples is never set here, so this branch only matters if something else sets it.
            if (crumples)
            {
                Defeated = true;
            }
            // Kills only when the enemy isn't already dying and isn't invincible, and only when
            // the other body is a player sword or a negative object.
            if (!dying && !invincible && (body2.CollisionNumber == CollisionBody.CollisionType.PlayerSword||body2.CollisionNumber==CollisionBody.CollisionType.NegativeObject))
            {
                this.FatalBlow();
            }
            ContactScript.Invoke(internalData);
        }

        /// <summary>
        /// Restarts both effects at the body's current position; DoSomething then drives them
        /// through DyingAnimation.
        /// </summary>
        private void FatalBlow()
        {
            AudioHandler.PlaySoundEffect("death");
            dying = true;
            bloodEffect.Reset();
            bloodEffect.Position = body.Position;

            splitEffect.Reset();
            splitEffect.Position = body.Position;
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.DrawSomething(spriteBatch, gameTime);
            if (!dying && !dead)
            {
                    if (animation != null)
                    {
                        animation.DrawPriority = .3f;
                        animation.Draw(spriteBatch, currentColor, !facingLeft, Animation.AnimationLocation.Center);
                    }
                    else
                    {
                        // The origin at half the width and height centres the texture on
                        // body.Position, so it rotates and flips about the body's centre.
                        spriteBatch.Draw(image, body.Position, null, currentColor, body.Rotation,
                        new Vector2(width / 2, height / 2), 1, facingLeft == false ? SpriteEffects.None : SpriteEffects.FlipHorizontally,
                        .3f);
                    }
            }
            // The effects are drawn only while dying, so they vanish once they complete and dying
            // clears.
            if (dying)
            {
                bloodEffect.Draw(spriteBatch);
                splitEffect.Draw(spriteBatch);
            }
         
            foreach (Projectile projectile in projectileList)
            {
                projectile.Draw(spriteBatch);
            }
            foreach(LevelPart part in levelPartList.Values)
            {
                part.Draw(spriteBatch);
            }
        }
        /// <summary>
        /// Returns a live or killed enemy to its start. The lists are cleared and the position and
        /// flags are restored, then ResetScript runs and the actor is deinstantiated. Defeated
        /// enemies are skipped.
        /// </summary>
        public void Reset()
        {
            if (!Defeated)
            {
                boolList.Clear();
                textureList.Clear();
                intList.Clear();
                projectileList.Clear();
                levelPartList.Clear();
                body.MoveToVector2(initialPosition);
                body.IsStatic = false;
                dead = false; dying = false; specificEnemyStart = false; Active = false;
                ResetScript.Invoke(internalData);
                this.Deinstantiate();
            }
        }

        public void DefaultAttackScript(int data)
        { 
        }

        /// <summary>
        /// Follows the player like HatMummy and runs a shot cycle on an on-screen frame counter.
        /// Going off screen resets the counter to 0 before the increment, so it reads 1. Frames 180
        /// to 239 tint the sprite red, and frame 240 fires a projectile at the player and restarts
        /// the count.
        /// </summary>
        public void EnemyAI_Magician(int data)
        {
            if (!specificEnemyStart)
            {

                body.PlayerHasFrameAdvantage = true;
                intList.Add("Counter",0);
                specificEnemyStart = true;
            }
            // Setup has already set specificEnemyStart, so HatMummy skips its own setup and only
            // moves.
            this.EnemyAI_HatMummy(data);
            if (!onscreen)
            {
                intList["Counter"]=0;
            }
            intList["Counter"]+=1;

            if (intList["Counter"] >= 180 && intList["Counter"]<240)
            {
                currentColor = Color.Red;
            }
            else
            {
                currentColor = Color.White;
            }

            if (intList["Counter"]==240)
            {
                // The unit vector toward the player sets the direction of the shot, which travels
                // at speed 6.
                Vector2 directionVec = player.Body.Position - body.Position;
                directionVec.Normalize();
                if (onscreen)
                {
                    AudioHandler.PlaySoundEffect("lasershot");
                    Projectile proj = new Projectile(level, 40, 40, body.Position, directionVec);
                    proj.DisableIfOffscreen = true;
                    proj.Speed = 6;
                    proj.Body.NoCollisionWith.Add(CollisionBody.CollisionType.Enemy);
                    proj.Body.NoCollisionWith.Add(CollisionBody.CollisionType.Collision);
                    proj.Body.NoCollisionWith.Add(CollisionBody.CollisionType.NegativeObject);
                    proj.Body.IsStatic = true;
                    projectileList.Add(proj);
                }
                intList["Counter"] = 0;

            }
        }

        /// <summary>
        /// Shares its timing with every other timed hazard through Level.WorldSyncCounter modulo
        /// 211, which gives values 0 to 210. The On texture shows from 180 to 209, and an arrow
        /// fires at 210 if the shooter is on screen.
        /// </summary>
        public void EnemyAI_ArrowShooter(int data)
        {
            if (!specificEnemyStart)
            {
                // As written, a FacingLeft value of false sets facingLeft, and facingLeft then
                // selects RIGHT below; a value of true leaves facingLeft false and selects LEFT.
                if ( !objectData.GetValue<OgmoBooleanValue>("FacingLeft").Value)
                {
                    facingLeft = true;
                }
                invincible = true;
                boolList.Add("Status", false);
                textureList.Add("Off", level.ContentManager.Load<Texture2D>("assets/actor_enemies/actor_enemy_arrowshoot/enemy_arrowshooter_off"));
                textureList.Add("On", level.ContentManager.Load<Texture2D>("assets/actor_enemies/actor_enemy_arrowshoot/enemy_arrowshooter_on"));
                body.IsStatic = true;
                // Reclassified from Enemy to Collision and made static, so it no longer takes the
                // enemy's collision type.
                body.CollisionNumber = CollisionBody.CollisionType.Collision;
                specificEnemyStart = true;
            }
            int counter = Level.WorldSyncCounter % 211;

            if (counter>=180&&counter<210)
            {
                image = textureList["On"];
            }
            else
            {
                image = textureList["Off"];
            }
            if (counter==210)
            {
                Vector2 direction;
                if (facingLeft)
                {
                    direction = Tools.VecDirection.RIGHT;
                }
                else
                {
                    direction = Tools.VecDirection.LEFT;
                }
                if (onscreen)
                {
                    AudioHandler.PlaySoundEffect("arrow");
                    // The arrow starts one tile ahead of the shooter in the firing direction.
                    Projectile proj = new Projectile(level,ImageBank.textureBank["Arrow_Texture"],body.Position+direction*Tile.Width,direction);
                    proj.Speed = 10;
                    proj.Body.NoCollisionWith.Add(CollisionBody.CollisionType.Enemy);
                    projectileList.Add(proj);
                }
            }
        }

        /// <summary>
        /// Setup measures the free tiles toward the nearest tile in the configured direction. It
        /// builds a Flame of that length, offset from the body by half of (distance+1) tiles. For
        /// example, if RIGHT returns 5, the distance is 4 and the flame is shifted 2.5 tile widths
        /// right.
        /// </summary>
        public void EnemyAI_Flamethrower(int data)
        {
            if (!specificEnemyStart)
            {
                Direction direction = (Direction)objectData.GetValue<OgmoIntegerValue>("Direction").Value;
                int distance = level.TileManager.NearestTileAndDistance(body, direction) - 1;
                boolList.Add("Firing", false);
               
               

                Vector2 orientationVector = Vector2.Zero; ;
                Flame.Orientation orientation;
                if (direction == Direction.DOWN || direction == Direction.UP)
                {
                    orientation = Flame.Orientation.Vertical;
                    orientationVector = new Vector2(0, Tile.Height);
                }
                else
                {
                    orientation = Flame.Orientation.Horizontal;
                    orientationVector = new Vector2(Tile.Width, 0);
                }
                int sign=0;
                if (direction == Direction.DOWN|| direction == Direction.RIGHT)
                {
                    sign = 1;
                }
                else
                {
                    sign = -1;
                }
                 levelPartList.Add("flame", new Flame(level, body.Position + (orientationVector*(distance+1))*sign/2, orientation, distance));
                levelPartList["flame"].Disable();
                invincible = true;
                body.CollisionNumber = CollisionBody.CollisionType.Collision;
                body.IsStatic = true;
                specificEnemyStart = true;
               
                switch (direction)
                {
                    case Direction.LEFT:
                        // Rotation turns the sprite to face the firing direction; DOWN keeps
                        // rotation 0.
                        body.Rotation = MathHelper.ToRadians(90);
                        break;
                    case Direction.RIGHT:
                        body.Rotation = MathHelper.ToRadians(270);
                        break;
                    case Direction.UP:
                        body.Rotation = MathHelper.ToRadians(180);
                        break;
                    default:
                        break;
                }
            }
           
            // In the 211-frame world cycle, 120 to 149 shows the On texture as a warning. At 150
            // the flame is enabled if the thrower is on screen. From 151 to 209, Firing keeps
            // whatever was set at 150, and 210 disables the flame.
            int counter = Level.WorldSyncCounter % 211;
            if (counter >= 120 && counter < 150)
            {
                image=ImageBank.textureBank["Flamethrower_On_Texture"];
                boolList["Firing"] = true;
            }
            else
            {
                 if (counter == 150)
                {
                    if (onscreen)
                    {
                        AudioHandler.PlaySoundEffect("lasershot");
                        levelPartList["flame"].Enable();
                        boolList["Firing"] = true;
                    }
                    else
                    {
                        boolList["Firing"] = false;
                    }
                }
                if (counter == 210)
                {
                    levelPartList["flame"].Disable(); boolList["Firing"] = false;
                }
                if (boolList["Firing"])
                {
                    image= ImageBank.textureBank["Flamethrower_On_Texture"];
                }
                else
                {
                    image= ImageBank.textureBank["Flamethrower_Off_Texture"];
                }
            }
           
        }

        /// <summary>
        /// An invincible hazard that ignores sword contact. It floats for its first 30 frames after
        /// setup and then falls under gravity. Its NegativeObject type triggers FatalBlow in other
        /// BaseEnemyActors that touch it.
        /// </summary>
        public void EnemyAI_SpikeBall(int data)
        {
            if (!specificEnemyStart)
            {
                body.NoCollisionWith.Add(CollisionBody.CollisionType.PlayerSword);
                body.CollisionNumber = CollisionBody.CollisionType.NegativeObject;
                invincible = true;
                intList.Add("counter", 0);
                specificEnemyStart = true;
                body.IgnoreYGravity = true;
                body.IgnoreXGravity = true;
            }
            intList["counter"]++;
            if (intList["counter"] > 30)
            {
                body.IgnoreYGravity = false;
                body.IgnoreXGravity = false;
            }
        }

        /// <summary>
        /// Walks toward the player at data pixels per frame, and only while on screen. It stops
        /// when the two are within 2 pixels horizontally or when the grid mesh reads 0 at the
        /// leading bottom corner. Facing still updates even when the step is 0.
        /// </summary>
        public void EnemyAI_HatMummy(int data)
        {
            if (!specificEnemyStart)
            {
                body.PlayerHasFrameAdvantage = true;
                specificEnemyStart = true;
            }
            if (onscreen)
            {
                int toFollowPlayer = data;
                if (Math.Abs(player.Body.Position.X - body.Position.X) < 2)
                {
                    toFollowPlayer = 0;
                }

                if (facingLeft)
                {
                    // The grid is indexed with the body rectangle's pixel edges for the corner on
                    // the current facing side.
                    if (level.TileManager.ReturnGridMesh()[body.Rectangle.Left, body.Rectangle.Bottom] == 0)
                    {
                        toFollowPlayer = 0;
                    }
                }
                if (!facingLeft)
                {
                    if (level.TileManager.ReturnGridMesh()[body.Rectangle.Right, body.Rectangle.Bottom] == 0)
                    {
                        toFollowPlayer = 0;
                    }
                }




                if (player.Body.Position.X < body.Position.X)
                {
                    body.Move(-toFollowPlayer, 0);
                    facingLeft = true;
                }
                else
                {
                    body.Move(toFollowPlayer, 0);
                    facingLeft = false;
                }
            }
        }

        /// <summary>
        /// Locks a direction toward the player once, at setup, and then moves that way every frame
        /// at data pixels, whether or not it is on screen.
        /// </summary>
        public void EnemyAI_FastDog(int data)
        {
            if (!specificEnemyStart)
            {
                body.PlayerHasFrameAdvantage = true;
                boolList.Add("direction", false);
                if (player.Body.Position.X < body.Position.X)
                {
                    boolList["direction"] = false;
                }
                else
                {
                    boolList["direction"] = true;
                }
                specificEnemyStart = true;
            }
            int toFollowPlayer = data;
            if (!boolList["direction"])
            {
                body.Move(-toFollowPlayer, 0);
                facingLeft = true;
            }
            else
            {
                body.Move(toFollowPlayer, 0);
                facingLeft = false;
            }

        }

        public void EnemyAI_FallingSpike(int data)
        {
            if (!specificEnemyStart)
            {
                invincible = true;
                body.IgnoreYGravity = true;
                body.IgnoreXGravity = true;
                boolList.Add("Collided", false);
                boolList.Add("Falling", false);
                intList.Add("Counter", 0);
                specificEnemyStart = true;
            }
            // The detection strip starts at the body position and reaches a screen height
            // downward, half the body width wide. The player entering it latches Falling.
            Rectangle detectionRectangle = new Rectangle((int)body.Position.X, (int)body.Position.Y, body.Width / 2, ProjectCrimsonNinja.ScreenHeight);
            if (detectionRectangle.Intersects(player.Body.Rectangle))
            {
                // The sound plays only on the frame Falling first becomes true.
                if (!boolList["Falling"])
                {
                    AudioHandler.PlaySoundEffect("spikefall");
                    
                }
                boolList["Falling"] = true;
            }
            if (boolList["Falling"])
            {
                intList["Counter"]++;
                // Gravity on Y starts on the fifth falling frame; X gravity stays off, so the
                // spike drops straight down.
                if (intList["Counter"] >= 5)
                {
                    body.IgnoreYGravity = false;
                }
            }
            // Once its contact script marks a collision, the spike turns white and becomes static
            // Collision.
            if (boolList["Collided"])
            {
                image = ImageBank.textureBank["FallingSpike_White_Texture"];
                body.CollisionNumber = CollisionBody.CollisionType.Collision;
                body.IsStatic = true;
            }
            
        }

        /// <summary>
        /// Each frame it moves one thirtieth of the offset to the player, truncated toward zero, so
        /// it eases in and stops short. For example, an offset of (90, -20) gives a move of (3, 0).
        /// </summary>
        public void EnemyAI_DeathBall(int data)
        {
            if (!specificEnemyStart)
            {
                body.PlayerHasFrameAdvantage = true;
                body.NoCollisionWith.Add(CollisionBody.CollisionType.Collision);
                body.NoCollisionWith.Add(CollisionBody.CollisionType.Enemy);
                body.IgnoreYGravity = true;
                body.IgnoreXGravity = true;
                specificEnemyStart = true;
            }
            Vector2 direction = (player.Body.Position - body.Position)/30f;
            body.Move((int)direction.X,(int)direction.Y);
        }

        public void DefaultContactScript(int data)
        {
        }

        /// <summary>
        /// Records any contact; FallingSpike then turns the spike into a static collision block.
        /// </summary>
        public void EnemyContact_FallingSpike(int data)
        {
            boolList["Collided"] = true;
        }

        public void DefaultResetScript(int data)
        {
        }

        /// <summary>
        /// Undoes FallingSpike's contact change, because Reset clears boolList and Collided starts
        /// false again.
        /// </summary>
        public void EnemyReset_FallingSpike(int data)
        {
            image = ImageBank.textureBank["FallingSpike_Red_Texture"];
            body.CollisionNumber = CollisionBody.CollisionType.Enemy;
            body.IsStatic = false;
        }

        



        #region Level Parts

        /// <summary>
        /// A strip of parts tiles by 24 pixels that uses the NegativeObject type, so enemy actors
        /// touching it take a fatal blow. While enabled it alternates between red and black each
        /// frame and runs its collision step; while disabled it neither collides through that step
        /// nor draws.
        /// </summary>
        class Flame : LevelPart
        {
            
            public bool Disabled { get { return disabled; } }
            private bool disabled;

            private Color currentColor;
            public enum Orientation { Horizontal, Vertical };
            private Level level;
            private CollisionBody body;
            public Flame(Level level,Vector2 position, Orientation orientation, int parts)
            {
                this.level = level;
                currentColor = Color.Red;
                int width=0;int height=0;
                if (orientation == Orientation.Horizontal)
                {
                    width = Tile.Width*parts;
                    height = 24;
                }
                else
                {
                    width = 24;
                    height = Tile.Height * parts;
                }
                body = new CollisionBody(level.CollisionEngine, width, height, position);
                body.CollisionNumber = CollisionBody.CollisionType.NegativeObject;
            }

            public void Disable()
            {
                disabled = true;
            }

            public void Enable()
            {
                disabled = false;
            }

            public void Reset()
            {
               
            }

            public void Update(GameTime gameTime)
            {
                if (!disabled)
                {
                    if (currentColor == Color.Red)
                    {
                        currentColor = Color.Black;
                    }
                    else
                    {
                        currentColor = Color.Red;
                    }
                    body.InCollisionStep();
                }
            }

            public void Draw(SpriteBatch spriteBatch)
            {
                if (!disabled)
                {
                    // The body rectangle is both the destination and the source rectangle, so the
                    // collision texture is sampled in the same region.
                    spriteBatch.Draw(level.ContentManager.Load<Texture2D>("assets/etc/collision"), body.Rectangle,
                        body.Rectangle, currentColor, 0, Vector2.Zero, SpriteEffects.None, .9f);    
                }
                
            }
        }
        #endregion
    }
}
