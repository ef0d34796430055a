/*
 * A three-stage boss that chases the player, retreats when hit by the sword, then dashes at the
 * player four times before chasing again. The constructor loads the eye texture, hooks
 * BeforeCollision into the body and calls Reset, which sets the full-health state. BossUpdate runs
 * once per update. Health picks the size and dash speed, and attackState drives the Idling,
 * PhaseOut and Attacking cycle. summonEyeTimer spawns DeathBall enemies in every state.
 * DrawSomething reads attackState and flicker, which BossUpdate changes, to blink the eye while it
 * retreats.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace ProjectCrimsonNinja
{
    class BossEye : BaseBossActor
    {
        //**HEALTH
        const int initialHealth = 3;

        private Texture2D texEye;

        //**MODES
        private AttackState attackState;

        //**EYE STUFF
        private Tools.Timer summonEyeTimer;

        /// <summary>
        /// flicker toggles every 8 updates during PhaseOut, and DrawSomething hides the eye while
        /// it is false.
        /// </summary>
        private bool flicker;
        private int flickerCount;
        private Tools.Timer pauseTimer;
        /// <summary>
        /// move is true during a dash toward posMove, which is the player position captured when
        /// pauseTimer fired; moveCounter counts finished dashes up to 4.
        /// </summary>
        private bool move;
        private Vector2 posMove;
        private float size;
        private int moveCounter;
        public BossEye(Level level, Vector2 position) : base(level, position)
        {
            EnemyGenerators.EnemyActor_DeathBall(this.Level, body.Position, null);
            this.texEye = this.Level.ContentManager.Load<Texture2D>("assets/bosses/bigeye/bigeye");
            // The collision is inspected before it resolves, so a sword strike can start PhaseOut.
            body.BeforeCollision += BeforeCollision;
            Reset();

            this.level.AddCaption(new Level.Caption("BigEye", "..."));
            this.level.AddCaption(new Level.Caption("Player", "Not good."));
            this.level.AddCaption(new Level.Caption("BigEye", "..."));
            this.level.AddCaption(new Level.Caption("Player", "Agreed!"));

            this.deathCaptions.Add(new Level.Caption("Player", "I hate eyeballs."));
            this.deathCaptions.Add(new Level.Caption("Player", "What lies in industrial complex?"));
        }

        public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            // A sword hit while not invincible starts the retreat. invincible is raised when the
            // dashes begin and cleared when they end, so hits only count outside the attack.
            if (!invincible && body2.CollisionNumber == CollisionBody.CollisionType.PlayerSword)
                attackState = AttackState.PhaseOut;

            bool re = CheckForSwordStrike(body1, body2, direction);
            return re;
        }

        protected override void BossUpdate(GameTime gameTime)
        {
            float speed = 1.5f;
            // Health 3 matches no case, so size and body size keep the values Reset set and speed
            // stays 1.5. Each lost point shrinks the eye and speeds it up; for example, at health
            // 1 a dash moves at 7.5 * 2.5 = 18.75.
            switch (health)
            {
                case 2:
                    size = 0.75f;
                    body.Width = 75;
                    body.Height = 75;
                    speed = 2;
                    break;
                case 1:
                    size = 0.5f;
                    body.Width = 50;
                    body.Height = 50;
                    speed = 2.5f;
                    break;
            }

            Vector2 farAwayPoint = new Vector2(1050, 165);

            body.InCollisionStep();

            OrientToPlayer();

            //IDLE
            if (attackState == AttackState.Idling)
            {
                NormalizedMoveToPlayer(3.0f);
            }
            else if (attackState == AttackState.PhaseOut)
            {
                body.Disabled = true;
                flickerCount++;
                if (flickerCount >= 8)
                {
                    flicker = !flicker;
                    flickerCount = 0;
                }
                // Until within 15 of the retreat point it keeps moving at 10. Arriving starts the
                // attack with invincibility on and the body enabled again.
                if (!CloseTo(farAwayPoint, 15))
                {
                    MoveToVector2(10.0f, farAwayPoint);
                }
                else
                {
                    attackState = AttackState.Attacking;
                    invincible = true;
                    body.Disabled = false;
                }
            }
            else if (attackState == AttackState.Attacking)
            {
                // Because of the short-circuit, pauseTimer only advances between dashes. When it
                // fires it resets itself, so each of the four dashes waits the full pause before
                // locking onto the player's current position.
                if (!move && pauseTimer.UpdateTimerAndCheck(gameTime))
                {
                    AudioHandler.PlaySoundEffect("spikefall");
                    move = true;
                    posMove = player.Body.Position;
                }

                if (move)
                {
                    MoveToVector2(7.5f * speed, posMove);
                    if (CloseTo(posMove, 20))
                    {
                        move = false;
                        moveCounter++;
                        // After the fourth dash the boss goes back to chasing. Both timers are
                        // replaced with ones for the current health: pause 1.5, 1.0 or 0.5 seconds
                        // and summon 2.5, 2.25 or 2.0 seconds.
                        if (moveCounter == 4)
                        {
                            attackState = AttackState.Idling;
                            invincible = false;
                            body.Disabled = false;
                            moveCounter = 0;
                            switch (health)
                            {
                                case 3:
                                    pauseTimer = new Tools.Timer(1.5);
                                    summonEyeTimer = new Tools.Timer(2.5);
                                    break;
                                case 2:
                                    pauseTimer = new Tools.Timer(1.0);
                                    summonEyeTimer = new Tools.Timer(2.25);
                                    break;
                                case 1:
                                    pauseTimer = new Tools.Timer(0.5);
                                    summonEyeTimer = new Tools.Timer(2.0);
                                    break;
                            }
                        }
                    }
                }
            }

            // This runs in every state. The timer resets itself on firing, so a DeathBall spawns
            // at the boss position every summon interval, which is 3 seconds until the first
            // attack round ends.
            if (summonEyeTimer.UpdateTimerAndCheck(gameTime))
            {
                AudioHandler.PlaySoundEffect("squidmove");
                var newEye = EnemyGenerators.EnemyActor_DeathBall(this.Level, body.Position, null);
                newEye.Initialize();
                newEye.Instantiate();
            }


        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.DrawSomething(spriteBatch, gameTime);

            // The eye is drawn in every state except PhaseOut while flicker is false, giving 8
            // updates shown and 8 hidden.
            if (this.attackState != AttackState.PhaseOut || flicker)
                spriteBatch.Draw(texEye, body.Position, null, this.tintColor, body.Rotation, body.Dimensions / 2, size, SpriteEffects.None, 0.9f);
        }

        /// <summary>
        /// base.Reset runs first so the values set here take precedence. This also calls
        /// level.WipeEnemies and restores full health, the 110 box, size 1, the 3 second summon
        /// timer and the 2 second pause timer.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.body.Width = 110;
            body.Height = 110;
            this.health = initialHealth;
            this.attackState = AttackState.Idling;
            this.summonEyeTimer = new Tools.Timer(3);
            this.level.WipeEnemies();
            this.pauseTimer = new Tools.Timer(2);
            this.size = 1;
            body.Disabled = false;
            this.flicker = false;
            this.flickerCount = 0;
            this.move = false;
            this.posMove = Vector2.Zero;
            this.moveCounter = 0;
        }

        /// <summary>
        /// Cycle order: Idling until a sword hit, PhaseOut until the retreat point is reached,
        /// Attacking for four dashes, then back to Idling.
        /// </summary>
        enum AttackState
        {
            Idling,
            Attacking,
            PhaseOut
        }
    }
}
