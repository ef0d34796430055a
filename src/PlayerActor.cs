/*
 * Runs the player character: it reads pad input each frame, moves a collision body, and switches
 * among standing, running, wall climbing, falling, attacking and rail hanging. DoSomething calls
 * Input every frame while the player is alive. Input reads contact flags that the AfterCollision
 * handler set since the previous call, then clears them at its end, so collision results feed the
 * next frame's decisions. A collection of short timers provides takeoff grace, slow starts, hovers
 * and attack length. A hazard hit routes through FatalBlow into a death state, which DoSomething
 * ends by respawning the player at the level checkpoint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectCrimsonNinja
{
    class PlayerActor : BaseActor
    {
        /// <summary>
        /// SPEED is the normal horizontal step in pixels per frame; the wall-jump kick and the
        /// death split effect are derived from it.
        /// </summary>
        private const int SPEED = 5;
        /// <summary>
        /// True while a jump's rise is in progress; JumpCode then moves the body upward until
        /// jumpingTimer expires.
        /// </summary>
        private bool jumping;
        private bool canDoubleJump;
        private bool doubleJumped;
        /// <summary>
        /// Set by AfterCollision and cleared at the end of every Input call, so these flags
        /// describe only contacts reported since the last frame.
        /// </summary>
        private bool touchedGround;
        private bool touchedSides;
        private bool touchedHangrail;

        private Tools.Timer jumpingTimer;
        private Tools.Timer attackTimer;

        private Texture2D t2d_Standing;
        private Texture2D t2d_Attacking;

        private Animation anim_Running;
        private Animation anim_Climbing;
        private Animation anim_Jumping;
        private Animation anim_Hanging;

        /// <summary>
        /// The setter also resizes the body. Entering Falling from any state except Attacking
        /// shrinks it to 46 tall. Other changes made while not jumping, or a switch to Attacking
        /// during a jump, restore 92, move the position down by 23 and set pushDown. The resize
        /// runs on every assignment, including one that repeats the current state.
        /// </summary>
        public PlayerState playerState
        {
            get
            {
                return currentPlayerState;
            }
            set
            {
                if (value == PlayerState.Falling && playerState != PlayerState.Attacking)
                {
                    if (body.Height != 46)
                    {
                        body.Height = 46;
                        body.UpdateRectangle();
                    }
                }
                else if ((!jumping) || (jumping && value == PlayerState.Attacking))
                {
                    if (body.Height != 92)
                    {
                        body.Height = 92;
                        body.MoveToVector2(new Vector2(body.Position.X, body.Position.Y + 23));
                        pushDown = true;
                        body.UpdateRectangle();
                    }
                }
                if(currentPlayerState != value)
                {
                    currentPlayerState = value;
                }
            }
        }

        public enum PlayerState
        {
            Standing,
            Running,
            Climbing,
            Falling,
            Attacking,
            Hangrailing
        }

        private PlayerState currentPlayerState;
        /// <summary>
        /// facingLeft also sets the side the sword swings toward and which wall the body presses
        /// into while climbing.
        /// </summary>
        private bool facingLeft; //True = Left, False = Right
        private Tools.Timer cannotClimbTimer;

        private bool dead;
        public bool Dead
        {
            get
            {
                return dead;
            }
        }

        /// <summary>
        /// canJumpTimer gives a 0.0645 second grace period after walking off a ledge in which a
        /// ground jump is still accepted.
        /// </summary>
        private Tools.Timer canJumpTimer;

        /// <summary>
        /// While slowMovementTimer is set, movement uses small steps: 1 pixel on the ground, 3 in
        /// the air, and 1 while climbing. It runs for 0.15 seconds after a turn or the start of a
        /// run or climb.
        /// </summary>
        private Tools.Timer slowMovementTimer;
        /// <summary>
        /// suspendTimer holds the body without gravity for 0.1 seconds after a jump peaks or hits a
        /// ceiling.
        /// </summary>
        private Tools.Timer suspendTimer;

        private Weapon weapon;

        private BloodEffect effect_BloodEffect;
        private SplitEffect effect_PlayerSplit;
        private Tools.Timer deathPauseTimer;

        private bool pushDown;
        private bool cheat_invincible;
        /// <summary>
        /// frameAdvantage stays set for 15 Input calls after an attack starts. During that window,
        /// contact with a body flagged PlayerHasFrameAdvantage does not kill the player.
        /// </summary>
        private bool frameAdvantage;
        private int frameAdvantageCounter;

        /// <summary>
        /// The body is 46 by 92. The checkpoints start at the spawn position, so the first death
        /// respawns the player there. Instantiate is called last, after the body, timers, effects
        /// and weapon exist.
        /// </summary>
        public PlayerActor(Level level, Vector2 position, OgmoXNA.OgmoObject objectData)
            : base(level, 46, 92, position, objectData)
        {
            currentPlayerState = PlayerState.Standing;
            unmanaged = true;
            body.IsStatic = false;

            jumpingTimer = new Tools.Timer(0.3f);

            body.CollisionNumber = CollisionBody.CollisionType.Player;

            body.AfterCollision += AfterCollision;

            t2d_Standing = level.ContentManager.Load<Texture2D>("assets/actor_player/gn_standing");
            t2d_Attacking = level.ContentManager.Load<Texture2D>("assets/actor_player/gn_sword");

            anim_Running = new Animation(level.ContentManager.Load<Texture2D>("assets/actor_player/anim_running"), body, true, true, 0.09f, 45, 96);
            anim_Climbing = new Animation(level.ContentManager.Load<Texture2D>("assets/actor_player/anim_climbing"), body, true, true, 0.1f, 45, 96);
            anim_Hanging = new Animation(level.ContentManager.Load<Texture2D>("assets/actor_player/anim_hanging"), body, true, true, 0.2f, 45, 96);
            anim_Jumping = new Animation(level.ContentManager.Load<Texture2D>("assets/actor_player/anim_gn_jumping"), body, true, true, 0.1f, 60, 60);
            anim_Climbing.DrawPriority = 1.0f;
            anim_Jumping.DrawPriority = 1.0f;
            anim_Climbing.DrawPriority = 1.0f;

            attackTimer = new Tools.Timer(0.35f);
            cannotClimbTimer = new Tools.Timer(0.1f);

            effect_BloodEffect = new BloodEffect(level.Handler.GraphicsDevice, 20, 0.2f, 1f, 5, Color.Red);
            effect_BloodEffect.SprayDistancePower = 25;
            effect_BloodEffect.Heavyness = 5f;

            effect_PlayerSplit = new SplitEffect(level.Handler.GraphicsDevice, level.ContentManager.Load<Texture2D>("assets/actor_player/gn_standing"), "Player");
            effect_PlayerSplit.ChangeTime(1f);
            effect_PlayerSplit.Speed = SPEED + 3;
            effect_PlayerSplit.Linear = true;

            canJumpTimer = new Tools.Timer(0.0645f);

            level.CurrentCheckpoint = body.Position;
            level.ChapterCheckpoint = body.Position;

            slowMovementTimer = new Tools.Timer(0.15f);
            suspendTimer = new Tools.Timer(0.1f);

            deathPauseTimer = new Tools.Timer(0.5);

            this.weapon = new Weapon(this.body);

            Instantiate();
        }

        /// <summary>
        /// Effects and the collision step run on every frame, alive or dead. While dead, nothing
        /// runs until both death effects finish. The body is then held at the checkpoint for 0.5
        /// seconds, after which gravity returns and the level is reset.
        /// </summary>
        protected override void DoSomething(GameTime gameTime)
        {
            base.DoSomething(gameTime);
            if (dead)
            {
                if (effect_PlayerSplit.Complete && effect_BloodEffect.Complete)
                {
                    body.MoveToVector2(level.CurrentCheckpoint);
                    if (deathPauseTimer.UpdateTimerAndCheck(gameTime))
                    {
                        body.IgnoreYGravity = false;
                        body.IgnoreXGravity = false;
                        this.attackTimer.Reset();
                        level.ResetStuff();
                        dead = false;
                    }
                }
            }
            else
            {
                Input(gameTime);
                RestrictPlayerPosition();
            }
            effect_BloodEffect.Update(gameTime);
            effect_PlayerSplit.Update(gameTime);

            body.InCollisionStep();
        }

        /// <summary>
        /// The right edge stops one and a half tiles short of the level width. Falling more than
        /// one and a half tiles below the level bottom is fatal. With 32 pixel tiles, for example,
        /// death occurs past LevelGridHeight plus 48.
        /// </summary>
        private void RestrictPlayerPosition()
        {
            float extra = 1.5f;
            float tileWidth = Tile.Width * extra;
            float tileHeight = Tile.Height * extra;

            if (body.Position.X < 0)
            {
                body.Internal_PositionChange(new Vector2(0, body.Position.Y));
            }
            if (body.Position.X > (TileManager.LevelGridWidth - tileWidth))
            {
                body.Internal_PositionChange(new Vector2(TileManager.LevelGridWidth - tileWidth, body.Position.Y));
            }
            if (body.Position.Y < 0)
            {
                body.Internal_PositionChange(new Vector2(body.Position.X, 0));
            }
            if (body.Position.Y > (TileManager.LevelGridHeight - tileHeight) + (Tile.Height * 3))
            {
                this.FatalBlow();
            }
        }

        /// <summary>
        /// The order matters here. The attack, climb-exit and airborne checks settle the state
        /// before movement and jumping read it. Contact flags are cleared only at the very end.
        /// </summary>
        private void Input(GameTime gameTime)
        {
            // The sword hitbox is placed again on every frame of the attack, so it follows the
            // body.
            if (playerState == PlayerState.Attacking)
            {
                weapon.Swing(facingLeft ? Tools.VecDirection.LEFT : Tools.VecDirection.RIGHT);
            }
            if (slowMovementTimer.Bool)
            {
                if (slowMovementTimer.UpdateTimerAndCheck(gameTime))
                {
                    slowMovementTimer.Bool = false;
                }
            }
            // When the 0.35 second attack ends, touchedGround decides whether the player returns
            // to Standing or to Falling.
            if (playerState == PlayerState.Attacking)
            {
                if (attackTimer.UpdateTimerAndCheck(gameTime))
                {
                    if (touchedGround)
                    {
                        playerState = PlayerState.Standing;
                    }
                    else
                    {
                        playerState = PlayerState.Falling;
                    }
                }
            }
            // Climbing without side contact means the wall has ended. Holding up steps 10 pixels
            // over the top and lands the player running; otherwise the player falls with a fresh
            // double jump.
            if (playerState == PlayerState.Climbing && !touchedSides)
            {
                if (InputHandler.IsButtonDown(Buttons.DPadUp))
                {
                    if (facingLeft)
                    {
                        body.Move(-10, 0);
                    }
                    else
                    {
                        body.Move(10, 0);
                    }
                    playerState = PlayerState.Running;
                    body.IgnoreYGravity = false;
                    touchedGround = true;
                }
                else
                {
                    playerState = PlayerState.Falling;
                    canDoubleJump = true;
                    doubleJumped = false;
                }
            }
            // This block handles leaving the ground without jumping. It opens the ledge grace
            // window and grants a double jump, and gravity is turned back on each frame in the
            // air.
            if (!touchedGround && !jumping && playerState != PlayerState.Climbing)
            {
                if (playerState != PlayerState.Attacking && playerState != PlayerState.Hangrailing && playerState != PlayerState.Falling)
                {
                    if (!jumping)
                    {
                        canDoubleJump = true;
                        doubleJumped = false;
                    }
                    playerState = PlayerState.Falling;
                    canJumpTimer.Bool = true;
                }
                body.IgnoreYGravity = false;
            }
            // Horizontal control is blocked only during an attack on the ground that is not part
            // of a jump.
            if ((playerState == PlayerState.Attacking && !touchedGround) || jumping || playerState != PlayerState.Attacking)
            {
                if (playerState != PlayerState.Climbing)
                {
                    if (InputHandler.IsButtonDown(Buttons.DPadRight) || InputHandler.IsButtonDown(Buttons.DPadLeft)) /// Jobb vagy bal gomb nyomva van
                    {
                        int sign = 0; /// A gomb iránya
                        if (InputHandler.IsButtonDown(Buttons.DPadRight))
                        {
                            sign = 1;
                        }
                        else
                        {
                            sign = -1;
                        }
                        if (touchedGround) /// A földön vagyok
                        {
                            // Reversing direction starts the slow timer, so a turn begins with 1
                            // pixel steps instead of 5.
                            if ((facingLeft && sign == 1) || (!facingLeft && sign == -1))
                            {
                                slowMovementTimer.Bool = true;
                            }
                            if (sign == 1)
                            {
                                facingLeft = false;
                            }
                            else
                            {
                                facingLeft = true;
                            }
                            body.Move(slowMovementTimer.Bool ? (1 * sign) : (SPEED * sign), 0);
                        }
                        else if ((playerState == PlayerState.Attacking && facingLeft && sign == 1) || (playerState == PlayerState.Attacking && !facingLeft && sign == -1))
                        {
                            body.Move(2 * sign, 0);
                        }
                        else //In the air
                        {
                            if ((facingLeft && sign == 1) || (!facingLeft && sign == -1))
                            {
                                slowMovementTimer.Bool = true;
                            }
                            if (sign == 1)
                            {
                                facingLeft = false;
                            }
                            else
                            {
                                facingLeft = true;
                            }
                            body.Move(slowMovementTimer.Bool ? (3 * sign) : (SPEED * sign), 0);
                        }
                        if (touchedGround)
                        {
                            if (playerState == PlayerState.Standing)
                            {
                                // Starting a run from Standing also sets the slow timer, so the
                                // first 0.15 seconds move at 1 pixel per frame.
                                playerState = PlayerState.Running;
                                slowMovementTimer.Bool = true;
                            }
                        }
                    }
                    else
                    {
                        if (playerState == PlayerState.Running)
                        {
                            if (touchedGround)
                            {
                                playerState = PlayerState.Standing;
                            }
                        }
                    }
                }
            }
            if (canJumpTimer.Bool)
            {
                if (canJumpTimer.UpdateTimerAndCheck(gameTime))
                {
                    canJumpTimer.Bool = false;
                }
            }
            // Jump input is read when grounded, or when a double jump or ledge grace is available.
            if ((!jumping && playerState != PlayerState.Falling) || (canDoubleJump || canJumpTimer.Bool))
            {
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.A))
                {
                    // A ground or ledge-grace jump rises for 0.30 seconds with gravity off. The
                    // double jump is withheld until JumpCode ends the rise. cannotClimbTimer stops
                    // wall grabs, and stops the takeoff ground contact from cancelling the jump,
                    // for 0.1 seconds.
                    if (playerState == PlayerState.Standing || playerState == PlayerState.Running || canJumpTimer.Bool)
                    {
                        AudioHandler.PlaySoundEffect("jump");
                        canJumpTimer.Bool = false;
                        canJumpTimer.Reset();
                        jumpingTimer = new Tools.Timer(0.30f);
                        body.IgnoreYGravity = true;
                        jumping = true;
                        playerState = PlayerState.Falling;
                        canDoubleJump = false;
                        doubleJumped = false;
                        cannotClimbTimer.Bool = true;
                    }
                    else if (playerState == PlayerState.Climbing)
                    {
                        // A wall jump needs the pad held away from the wall. It kicks SPEED+1
                        // pixels out, turns the player, and rises for only 0.1 seconds.
                        if (facingLeft)
                        {
                            if (InputHandler.IsButtonDown(Buttons.DPadRight))
                            {
                                AudioHandler.PlaySoundEffect("jump");
                                body.Move(SPEED + 1, 0);
                                facingLeft = false;
                                jumpingTimer = new Tools.Timer(0.1f);
                                body.IgnoreYGravity = true;
                                jumping = true;
                                cannotClimbTimer.Bool = true;
                                if (playerState == PlayerState.Climbing)
                                {
                                    playerState = PlayerState.Falling;
                                }
                                canDoubleJump = false;
                                doubleJumped = false;
                            }
                        }
                        else
                        {
                            if (InputHandler.IsButtonDown(Buttons.DPadLeft))
                            {
                                AudioHandler.PlaySoundEffect("jump");
                                body.Move(-(SPEED + 1), 0);
                                facingLeft = true;
                                jumpingTimer = new Tools.Timer(0.1f);
                                body.IgnoreYGravity = true;
                                jumping = true;
                                cannotClimbTimer.Bool = true;
                                if (playerState == PlayerState.Climbing)
                                {
                                    playerState = PlayerState.Falling;
                                }
                                canDoubleJump = false;
                                doubleJumped = false;
                            }
                        }
                    }
                    else if (canDoubleJump && !doubleJumped && playerState == PlayerState.Falling)
                    {
                        AudioHandler.PlaySoundEffect("jump");
                        jumpingTimer = new Tools.Timer(0.25f);
                        body.IgnoreYGravity = true;
                        jumping = true;
                        playerState = PlayerState.Falling;
                        canDoubleJump = true;
                        doubleJumped = true;
                    }
                }
            }
            if (jumping)
            {
                JumpCode(gameTime);
            }
            if (cannotClimbTimer.Bool)
            {
                if (cannotClimbTimer.UpdateTimerAndCheck(gameTime))
                {
                    cannotClimbTimer.Bool = false;
                }
            }
            // Attacking is allowed from any state except climbing, including the air, and it
            // starts the frameAdvantage window.
            if (playerState != PlayerState.Attacking && playerState != PlayerState.Climbing)
            {
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.X))
                {
                    frameAdvantage = true;
                    AudioHandler.PlaySoundEffect("slice");
                    playerState = PlayerState.Attacking;
                }
            }
            // While climbing, the body is pushed 6 pixels into the wall each frame so that side
            // contact is reported again. Without that, the next frame would treat the wall as
            // ended.
            if (playerState == PlayerState.Climbing)
            {
                if (facingLeft)
                {
                    body.Move(-6, 0);
                }
                else
                {
                    body.Move(6, 0);
                }
                if (InputHandler.IsButtonDown(Buttons.DPadUp) || InputHandler.IsButtonDown(Buttons.DPadDown))
                {
                    if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadUp))
                    {
                        slowMovementTimer.Bool = true;
                    }
                    if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadDown))
                    {
                        slowMovementTimer.Bool = true;
                    }
                    if (InputHandler.IsButtonDown(Buttons.DPadUp))
                    {
                        if(slowMovementTimer.Bool)
                            body.Move(0, -1);
                        else
                            body.Move(0, -4);
                    }
                    if (InputHandler.IsButtonDown(Buttons.DPadDown))
                    {
                        if(slowMovementTimer.Bool)
                            body.Move(0, 1);
                        else
                            body.Move(0, 4);
                    }
                }
            }
            // Gravity is forced off here after the airborne block above has turned it on. That way
            // it stays off only while this timer runs.
            if (suspendTimer.Bool)
            {
                body.IgnoreYGravity = true;
                if (suspendTimer.UpdateTimerAndCheck(gameTime))
                {
                    suspendTimer.Bool = false;
                }
            }
            if (playerState == PlayerState.Hangrailing)
            {
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.A))
                {
                    playerState = PlayerState.Falling;
                    canDoubleJump = true;
                    doubleJumped = false;
                }
            }
            // On a rail, gravity is off and the body is nudged up 1 pixel per frame.
            // touchedHangrail is cleared at the end of Input, so the hang lasts only while
            // TouchedHangrail is called again before each frame.
            if (playerState == PlayerState.Hangrailing)
            {
                if (touchedHangrail)
                {
                    body.IgnoreYGravity = true;
                    body.Move(0, -1);
                }
                else
                {
                    playerState = PlayerState.Falling;
                    body.IgnoreYGravity = false;
                }
            }
            if (touchedSides)
            {
                body.IgnoreXGravity = true;
            }
            else
            {
                body.IgnoreXGravity = false;
            }
            // After the body grows back to 92, any pending vertical change is dropped and the body
            // moves 1 pixel down, except while hanging.
            if (pushDown)
            {
                if (playerState != PlayerState.Hangrailing)
                {
                    body.ProposedChange.Y = 0;
                    body.Move(0, 1);
                }
                pushDown = false;
            }
            if (frameAdvantage)
            {
                frameAdvantageCounter += 1;
                if (frameAdvantageCounter >= 15)
                {
                    frameAdvantageCounter = 0;
                    frameAdvantage = false;
                }
            }
            // These flags are cleared last; AfterCollision sets them again before the next Input
            // call.
            touchedGround = false;
            touchedSides = false;
            touchedHangrail = false;
        }

        private void Cheats()
        {
            if (InputHandler.IsButtonDown(Buttons.RightTrigger))
            {
                body.IsStatic = true;
                body.Move(0, -20);
            }
            else if (InputHandler.IsButtonDown(Buttons.LeftTrigger))
            {
                body.IsStatic = true;
                body.Move(0, 20);
            }
            else
            {
                body.IsStatic = false;
            }

            if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.RightShoulder))
            {
                cheat_invincible = !cheat_invincible;
            }
        }

        /// <summary>
        /// Most states draw only when not jumping. During a jump, or in Falling, the jumping
        /// animation is drawn instead, and an attack sprite takes priority over it. The hanging and
        /// climbing animations advance only while a direction is held, so they hold a frame
        /// otherwise. Draw priority is set to 0.5 on every draw.
        /// </summary>
        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if(!dead)
            {
                Animation.AnimationLocation animLoc;
                if (!facingLeft)
                {
                    animLoc = Animation.AnimationLocation.UpperLeft;
                }
                else
                {
                    animLoc = Animation.AnimationLocation.UpperRight;
                }
                if(!jumping)
                {
                    if (playerState == PlayerState.Standing)
                    {
                        spriteBatch.Draw(t2d_Standing, new Vector2(body.Rectangle.Left, body.Rectangle.Top), null, Color.White, 0f, Vector2.Zero, 1f, facingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.5f);
                    }
                    else if (playerState == PlayerState.Running)
                    {
                        anim_Running.DrawPriority = 0.5f;
                        anim_Running.Update(gameTime);
                        anim_Running.Draw(spriteBatch, Color.White, facingLeft, animLoc);
                    }
                    else if (playerState == PlayerState.Hangrailing)
                    {
                        anim_Hanging.DrawPriority = 0.5f;
                        if (InputHandler.IsButtonDown(Buttons.DPadRight) || InputHandler.IsButtonDown(Buttons.DPadLeft))
                        {
                            anim_Hanging.Update(gameTime);
                        }
                        anim_Hanging.Draw(spriteBatch, Color.White, facingLeft, animLoc);
                    }
                    else if (playerState == PlayerState.Climbing)
                    {
                        anim_Climbing.DrawPriority = 0.5f;
                        if (InputHandler.IsButtonDown(Buttons.DPadUp) || InputHandler.IsButtonDown(Buttons.DPadDown))
                        {
                            anim_Climbing.Update(gameTime);
                        }
                        anim_Climbing.Draw(spriteBatch, Color.White, !facingLeft, animLoc);
                    }
                }              
                if (playerState == PlayerState.Attacking)
                {
                    // The attack sprite is shifted left by half its width when facing left, so the
                    // blade extends to that side.
                    spriteBatch.Draw(t2d_Attacking, new Vector2(facingLeft ? body.Rectangle.Left - t2d_Attacking.Width / 2 : body.Rectangle.Left, body.Rectangle.Top), null, Color.White, 0f, Vector2.Zero, 1f, facingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.5f);
                }
                else if (jumping || playerState == PlayerState.Falling)
                {
                    anim_Jumping.DrawPriority = 0.5f;
                    anim_Jumping.Update(gameTime);
                    anim_Jumping.Draw(spriteBatch, Color.White, false, animLoc);
                }
            }
            else
            {
                effect_BloodEffect.Draw(spriteBatch);
                effect_PlayerSplit.Draw(spriteBatch);
            }
            base.DrawSomething(spriteBatch, gameTime);
        }

        /// <summary>
        /// Contacts are ignored while dead. Handling then runs in order: jump ends and ceiling
        /// hovers, landing, wall grabs, and finally hazards. Because of that order, a wall grab can
        /// override an attack, and a hazard kills even after a grab.
        /// </summary>
        private void AfterCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            if (dead)
                return;
            if (direction == Tools.VecDirection.DOWN)
            {
                canDoubleJump = false;
                touchedGround = true;
            }
            if (direction == Tools.VecDirection.LEFT || direction == Tools.VecDirection.RIGHT)
            {
                touchedSides = true;
            }
            if (jumping || playerState == PlayerState.Falling)
            {
                // A ceiling hit ends the jump, starts the hover and restores the double jump if
                // unused. A ground hit during the cannotClimb window keeps the jump going, so a
                // jump is not cancelled on its own takeoff frame.
                if (direction == Tools.VecDirection.UP || direction == Tools.VecDirection.DOWN)
                {
                    if (direction == Tools.VecDirection.UP)
                    {
                        this.StoppedJumping();
                        suspendTimer.Bool = true;
                        if (!doubleJumped)
                        {
                            canDoubleJump = true;
                        }
                        if (playerState != PlayerState.Attacking)
                        {
                            playerState = PlayerState.Falling;
                        }
                    }
                    else
                    {
                        if (!cannotClimbTimer.Bool)
                        {
                            this.StoppedJumping();
                        }
                        if (playerState != PlayerState.Attacking)
                        {
                            playerState = PlayerState.Running;
                        }
                    }
                }
            }
            // Landing on a solid Collision body from a falling or hanging state turns gravity on
            // and resets the attack timer. The player then runs or stands depending on whether
            // left or right is held.
            if (playerState != PlayerState.Attacking && playerState != PlayerState.Climbing && body2.CollisionNumber == CollisionBody.CollisionType.Collision && direction == Tools.VecDirection.DOWN && playerState != PlayerState.Running && playerState != PlayerState.Standing)
            {
                body.IgnoreYGravity = false;
                attackTimer.Reset();
                if (InputHandler.IsButtonDown(Buttons.DPadLeft) || InputHandler.IsButtonDown(Buttons.DPadRight))
                {
                    playerState = PlayerState.Running;
                }
                else
                {
                    playerState = PlayerState.Standing;
                }
            }
            // Side contact with a solid body while off the ground, outside the cannotClimb window,
            // starts a climb facing the wall with gravity off.
            if (playerState != PlayerState.Running && playerState != PlayerState.Standing)
            {
                if (!cannotClimbTimer.Bool)
                {
                    if (body2.CollisionNumber == CollisionBody.CollisionType.Collision)
                    {
                        if (direction == Tools.VecDirection.LEFT || direction == Tools.VecDirection.RIGHT)
                        {
                            if (jumping || playerState == PlayerState.Falling || playerState == PlayerState.Attacking)
                            {
                                if (direction == Tools.VecDirection.LEFT)
                                {
                                    facingLeft = true;
                                }
                                else
                                {
                                    facingLeft = false;
                                }
                                this.StoppedJumping();
                            }
                            body.IgnoreYGravity = true;
                            attackTimer.Reset();
                            playerState = PlayerState.Climbing;
                        }
                    }
                }
            }
            // A hit is forgiven only when frameAdvantage is active and the other body has
            // PlayerHasFrameAdvantage set.
            if (body2.CollisionNumber == CollisionBody.CollisionType.NegativeObject || body2.CollisionNumber == CollisionBody.CollisionType.Enemy)
            {
                if(frameAdvantage && body2.PlayerHasFrameAdvantage)
                {
                    return;
                }
                FatalBlow();
            }
        }

        /// <summary>
        /// The blood and split effects are placed at the death spot. The body is then frozen with
        /// both gravities ignored, and DoSomething waits for the effects before respawning. When
        /// cheat_invincible is set, the call does nothing.
        /// </summary>
        public void FatalBlow()
        {
            if (!cheat_invincible)
            {
                AudioHandler.PlaySoundEffect("death");
                effect_BloodEffect.Reset();
                effect_BloodEffect.Position = body.Position;

                effect_PlayerSplit.Reset();
                effect_PlayerSplit.Position = body.Position;

                // The state is set before dead, so the setter's resize uses the current state.
                this.playerState = PlayerState.Falling;
                body.IgnoreYGravity = true;
                body.IgnoreXGravity = true;
                dead = true;
                this.StoppedJumping();
            }
        }

        /// <summary>
        /// This snaps the body to the given rail height. It clears ground and side contact for the
        /// frame, so Input treats the player as hanging, and it restores the double jump.
        /// </summary>
        public void TouchedHangrail(int yLocation)
        {
            attackTimer.Reset();
            this.StoppedJumping();
            touchedGround = false;
            touchedSides = false;
            touchedHangrail = true;
            this.playerState = PlayerState.Hangrailing;
            body.MoveToVector2(new Vector2(body.Position.X, yLocation));
            canDoubleJump = true;
            doubleJumped = false;
        }

        /// <summary>
        /// Each rising frame moves the body up by 10 / Gravity.Y * 10 pixels, truncated to an int.
        /// With Gravity.Y of 5, for example, that is 20 pixels per frame. When the timer expires,
        /// the rise ends into a 0.1 second hover, and the double jump becomes available unless
        /// already used.
        /// </summary>
        private void JumpCode(GameTime gameTime)
        {
            if (!jumpingTimer.UpdateTimerAndCheck(gameTime))
            {
                float height = -(10f / CollisionEngine.Gravity.Y * 10f);
                body.Move(0, (int)height);
            }
            else
            {
                this.StoppedJumping();
                suspendTimer.Bool = true;
                body.IgnoreYGravity = false;
                if (!doubleJumped)
                {
                    canDoubleJump = true;
                }
                if (playerState != PlayerState.Attacking)
                {
                    if(touchedGround)
                    {
                        playerState = PlayerState.Standing;
                    }
                    else
                    {
                        playerState = PlayerState.Falling;
                    }
                }
            }
        }

        /// <summary>
        /// jumpingTimer is replaced with a new duration on each jump; resetting it here keeps an
        /// expired timer from ending the next rise early.
        /// </summary>
        private void StoppedJumping()
        {
            jumping = false;
            jumpingTimer.Reset();
        }

        /// <summary>
        /// The sword is a separate 72 by 80 collision body that skips collisions with the player's
        /// own type.
        /// </summary>
        private class Weapon 
        {
            private CollisionBody user;
            private CollisionBody weapon;

            public Weapon(CollisionBody user)
            {
                this.user = user;
                this.weapon = new CollisionBody(user.Engine, 72, 80, user.Position);
                this.weapon.NoCollisionWith.Add(user.CollisionNumber);
                this.weapon.CollisionNumber = CollisionBody.CollisionType.PlayerSword;
                this.weapon.IsFrameData = true;
            }

            /// <summary>
            /// Places the hitbox 50 pixels times the direction's X component from the user's
            /// position, then hands it to the engine through AddFrame. Input repeats this call on
            /// every attacking frame.
            /// </summary>
            public void Swing(Vector2 direction)
            {
                weapon.MoveToVector2( new Vector2(user.Position.X + 50 * direction.X, user.Position.Y));
                user.Engine.AddFrame(weapon);
            }
        }
    }
}
