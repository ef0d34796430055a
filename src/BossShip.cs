/*
 * A ship boss with three health points that chases the player, alternates boost and cooldown
 * phases and fires aimed lasers, with a stationary rapid-fire phase at a fixed point. BossUpdate
 * picks speed and shot delay from current health, steps the body, turns it toward the player and
 * then runs either the SuperAttack branch or the Attacking branch. The Hit override switches to
 * SuperAttack when health is 2 or 1. Shoot, the ghost trail kept by LastPositionsCalculation and
 * the flicker and aiming flags all feed DrawSomething. The constructor calls Reset, which rebuilds
 * every list and timer before the first update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class BossShip : BaseBossActor
    {
        enum AttackState
        {
            Attacking,
            SuperAttack
        }

        const int initialHealth = 3;

        Texture2D texShip;

        AttackState attackState;
        /// <summary>
        /// lastPositions and lastRotations are parallel lists: the same index is one ghost, so they
        /// are always added to and removed from together.
        /// </summary>
        List<Vector2> lastPositions;
        /// <summary>
        /// Counts frames between trail samples; see LastPositionsCalculation.
        /// </summary>
        int lastPositionCounter;
        List<float> lastRotations;
        List<Projectile> projectileList;

        /// <summary>
        /// aimingRotation is only reset, never read, in this class.
        /// </summary>
        float aimingRotation;
        bool aimingFlicker;
        bool aiming;
        int shootCounter;
        Tools.Timer invincibleTimer;
        Tools.Timer boostTimer;
        Tools.Timer cooldownTimer;
        bool boosting;
        bool flicker;

        Tools.Timer superAttackTimer;
        int waitCounter;

        public BossShip(Level level, Vector2 position)
            : base(level, position)
        {
            texShip = this.Level.ContentManager.Load<Texture2D>("assets/bosses/ndship/ndship");
            this.body.Width = 80;
            this.body.Height = 80;
            this.body.BeforeCollision += new CollisionBody.CollisionHandler(BeforeCollision);

            Reset();
            level.AddCaption(new Level.Caption("Player", "A ship cannot talk."));
            level.AddCaption(new Level.Caption("Player", "Agreed!"));
            deathCaptions.Add(new Level.Caption("Player", "How can a ship bleed?"));
            deathCaptions.Add(new Level.Caption("Player", "Space, it is time."));
        }

        public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            return CheckForSwordStrike(body1, body2, direction);
        }

        protected override void Hit()
        {
            // Clearing aiming and shootCounter restarts the shot countdown, so no shot fires on
            // the same timing as before the hit.
            aiming = false;
            shootCounter = 0;

            if (this.health == 2 || this.health == 1)
            {
                attackState = AttackState.SuperAttack;
                boosting = false;
            }
        }

        protected override void BossUpdate(GameTime gameTime)
        {
            // These defaults apply only when health is outside 1 to 3; for example health 2 gives
            // speed 2.75 and a shot every 55 frames.
            int RequiredWait = 180;
            float Speed = 2;

            switch (health)
            {
                case 3:
                    Speed = 2.25f;
                    RequiredWait = 70;
                    break;
                case 2:
                    Speed = 2.75f;
                    RequiredWait = 55;
                    break;
                case 1:
                    Speed = 2.95f;
                    RequiredWait = 40;
                    break;
            }

            body.InCollisionStep();
            LastPositionsCalculation();

            Vector2 distance = body.Position - player.Body.Position;
            // The ship faces along the negated angle of the player-to-ship vector, computed by
            // UpdateThumbStickAngle.
            this.body.Rotation = -UpdateThumbStickAngle(distance);
            OrientToPlayer();

            if (attackState == AttackState.SuperAttack)
            {
                Vector2 PointOfInterest = new Vector2(648, 360);
                // While travelling to the fixed point at speed 5, the body is Disabled and flicker
                // toggles every frame, so the ship blinks until it is within 10 units.
                if (!CloseTo(PointOfInterest, 10))
                {
                    MoveToVector2(5, PointOfInterest);
                    body.Disabled = true;
                    flicker = !flicker;
                }
                else
                {
                    flicker = false;
                    body.Disabled = false;
                    // The ship waits 60 frames at the point before firing; after that shootCounter
                    // climbs each frame and Shoot resets it, so at health 2 or 1 a shot leaves
                    // every 5 frames until superAttackTimer fires.
                    waitCounter++;
                    if (waitCounter >= 60)
                    {
                        shootCounter++;
                        int requiredCounter = (health == 3) ? 10 : 5;
                        if (shootCounter >= requiredCounter)
                        {
                            Shoot();
                        }

                        if (superAttackTimer.UpdateTimerAndCheck(gameTime))
                        {
                            attackState = AttackState.Attacking;
                            // waitCounter is cleared so the next SuperAttack waits its 60 frames
                            // again.
                            waitCounter = 0;
                        }
                    }
                }
            }
            else
            {
                switch (attackState)
                {
                    case AttackState.Attacking:
                        // Boosting doubles the speed, for example 2.95 becomes 5.9 at health 1.
                        NormalizedMoveToPlayer((boosting) ? Speed * 2 : Speed);

                        // boostTimer advances only while boosting and cooldownTimer only while
                        // not, so the two timers alternate; starting a boost clears flicker and
                        // cancels any pending aim and shot count.
                        if (boosting && boostTimer.UpdateTimerAndCheck(gameTime))
                        {
                            boosting = false;
                        }
                        if (!boosting && cooldownTimer.UpdateTimerAndCheck(gameTime))
                        {
                            boosting = true;
                            flicker = false;
                            shootCounter = 0;
                            aiming = false;
                        }

                        // Once cooldownTimer.Percentage reaches 80 the ship blinks every frame
                        // until the boost starts.
                        if (cooldownTimer.Percentage >= 80)
                        {
                            flicker = !flicker;
                        }

                        // invincibleTimer only advances in this branch, so time spent in
                        // SuperAttack does not count toward ending invincibility.
                        if (invincible && invincibleTimer.UpdateTimerAndCheck(gameTime))
                        {
                            invincible = false;
                        }

                        // The reticule appears 30 frames before the shot: at health 3, aiming
                        // starts at 40 and the shot fires at 70.
                        if (!boosting)
                        {
                            shootCounter++;
                            if (shootCounter >= RequiredWait - 30)
                            {
                                aiming = true;
                            }

                            if (shootCounter >= RequiredWait)
                            {
                                Shoot();
                            }
                        }

                        break;
                }
            }

            // Projectiles keep moving in every state, including during SuperAttack.
            foreach (Projectile proj in projectileList)
            {
                proj.Update();
            }
        }

        void Shoot()
        {
            AudioHandler.PlaySoundEffect("lasershot");

            // Player-to-ship direction, normalized and then negated below, so the laser travels
            // from the ship toward the player at speed 8.
            Vector2 direction = body.Position - player.Body.Position; //player body position.
            direction.Normalize();
            Projectile proj = new Projectile(level, 45, 45, body.Position, -direction);
            proj.Speed = 8;
            // The laser ignores level geometry, negative objects and enemies.
            proj.Body.NoCollisionWith.Add(CollisionBody.CollisionType.Collision);
            proj.Body.NoCollisionWith.Add(CollisionBody.CollisionType.NegativeObject);
            proj.Body.NoCollisionWith.Add(CollisionBody.CollisionType.Enemy);
            proj.Body.IsStatic = true;
            projectileList.Add(proj);
            aiming = false;
            shootCounter = 0;
        }

        private float UpdateThumbStickAngle(Vector2 stick)
        {
            float angle = 0;

            stick.Normalize();

            // A zero vector skips Atan2 and returns 0. Atan2 takes X first, so the angle is
            // measured from the +Y axis: (1, 0) gives π/2 and (0, 1) gives 0.
            if (stick.X < 0 || 0 < stick.X || stick.Y < 0 || 0 < stick.Y)
            {
                angle = (float)Math.Atan2(stick.X, stick.Y);
            }

            return angle;
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.DrawSomething(spriteBatch, gameTime);

            // aimingFlicker toggles each drawn frame, so the reticule appears every other frame
            // while aiming; it is hidden entirely while the ship itself is flickering.
            if (aiming && !flicker)
            {
                aimingFlicker = !aimingFlicker;
                if (!aimingFlicker)
                {
                    // ContentManager caches loaded assets, so this repeated Load returns the same
                    // texture after the first call.
                    Texture2D texReticule = level.ContentManager.Load<Texture2D>("assets/etc/reticule");
                    Vector2 distance = body.Position - player.Body.Position; //player body position.
                    spriteBatch.Draw(
                        texReticule,
                        body.Position,
                        null,
                        Color.White,
                        -UpdateThumbStickAngle(distance),
                        new Vector2(texReticule.Width / 2, texReticule.Height / 2),
                        1,
                        SpriteEffects.None,
                        0.7f
                    );
                }
            }
            if (!flicker)
            {
                spriteBatch.Draw(texShip, body.Position, null, tintColor, body.Rotation, body.Dimensions / 2, 1.0f, SpriteEffects.None, 0.9f);
            }

            for (int i = 0; i < lastPositions.Count; i++)
            {
                // Ghosts are grey and layered at 0.74 minus 0.01 per index, so the oldest sits
                // highest and all sit below the ship at 0.9.
                spriteBatch.Draw(texShip, lastPositions[i], null, Color.Gray, lastRotations[i], new Vector2(texShip.Width / 2, texShip.Height / 2), 1.0f, SpriteEffects.None, 0.74f - 0.01f * i);
            }

            foreach (Projectile proj in projectileList)
            {
                proj.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Every 10 frames a sample is added while boosting. The oldest is dropped when there are
        /// more than five, or whenever boosting has stopped. The trail therefore holds at most five
        /// ghosts and drains one per 10 frames after a boost ends.
        /// </summary>
        private void LastPositionsCalculation()
        {
            lastPositionCounter++;
            if (lastPositionCounter >= 10)
            {
                if (boosting)
                {
                    lastPositions.Add(body.Position);
                    lastRotations.Add(body.Rotation);
                }
                if (lastPositions.Count > 5 || (lastPositions.Count != 0 && !boosting))
                {
                    lastPositions.RemoveAt(0);
                    lastRotations.RemoveAt(0);
                }
                lastPositionCounter = 0;
            }
        }

        public override void Reset()
        {
            base.Reset();
            this.health = initialHealth;
            this.body.Rotation = 0;
            // Other enemies in the level are wiped on every reset, including the one from the
            // constructor.
            level.WipeEnemies();

            lastPositions = new List<Vector2>();
            lastPositionCounter = 0;
            lastRotations = new List<float>();
            projectileList = new List<Projectile>();

            attackState = AttackState.Attacking;
            aimingRotation = 0;
            aimingFlicker = false;
            aiming = false;
            shootCounter = 0;
            // Timer durations in Tools.Timer units: invincibility 8, boost 5, cooldown 10, super
            // attack 5.
            invincibleTimer = new Tools.Timer(8);
            boostTimer = new Tools.Timer(5);
            cooldownTimer = new Tools.Timer(10);

            superAttackTimer = new Tools.Timer(5);

            boosting = false;
            flicker = false;
            waitCounter = 0;
            body.Disabled = false;
        }
    }
}
