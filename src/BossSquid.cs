using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ProjectCrimsonNinja
{
    class BossSquid : BaseBossActor
    {
        enum AttackState { Normal, Rebounding, Coordinating, Striking }
        AttackState attackState;

        /// <summary>
        /// The boss needs four hits; the speed table below keys off the remaining health.
        /// </summary>
        const int initialHealth = 4;

        Animation idle;
        Animation attack;

        // The timer holds the time that the boss waits sometimes to coordinate his attacks
        Tools.Timer coordTimer;

        int bounces;

        int encounter;

        public BossSquid(Level level, Vector2 position, int encounter)
            : base(level, position) 
        {
            this.encounter = encounter;
            
            // Load animations
            idle = new Animation(level.ContentManager.Load<Texture2D>("assets/bosses/squid/squid_standing_animation"),
                body, true, true, 0.1f, 87, 126);
            // The attack frames are 159 by 81, matching the body size set in AttackMode.
            attack = new Animation(level.ContentManager.Load<Texture2D>("assets/bosses/squid/squid_attack_animation"),
                body, true, true, 0.1f, 159, 81); 

            // Set initial health
            health = initialHealth;

            // Set up the coordination timer
            coordTimer = new Tools.Timer(2);

            // Set up collisions handling
            body.BeforeCollision += BeforeCollision;

            // Encounter 1 uses the first dialogue set; any other value uses the second.
            if (encounter == 1)
            {
                level.AddCaption(new Level.Caption("Squid", "I am the squid!"));
                level.AddCaption(new Level.Caption("Player", "As for me it can look at that!"));
                level.AddCaption(new Level.Caption("Squid", "That with us is the time when it fights."));
                level.AddCaption(new Level.Caption("Player", "Agreed!"));

                deathCaptions.Add(new Level.Caption("Player", "This looks to be your end."));
                deathCaptions.Add(new Level.Caption("Player", "The jungle keeps secret perhaps..."));
            }
            else
            {
                level.AddCaption(new Level.Caption("Squid", "For the second time!"));
                level.AddCaption(new Level.Caption("Squid", "That with us is the time when it fights."));
                level.AddCaption(new Level.Caption("Player", "Agreed, second!"));

                deathCaptions.Add(new Level.Caption("Player", "This looks to be your end, second."));
                deathCaptions.Add(new Level.Caption("Player", "Answering must be in the cave of the demon."));
            }
        }


        public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            // The squid simply has a vulnerability on touch to the player sword.
            if (invincible == false && body2.CollisionNumber == CollisionBody.CollisionType.PlayerSword)
            {
                // A sword touch switches to the rebound attack before the hit itself is checked
                // below.
                AttackMode();
            }

            return CheckForSwordStrike(body1, body2, direction);
        }

        public override void Reset()
        {
            base.Reset();
            health = initialHealth;
            attackState = AttackState.Normal;
            coordTimer.Reset();
            bounces = 0;
        }

        void AttackMode()
        {
            // Put him in attack mode!
            attackState = AttackState.Rebounding;
            // The body is resized to the attack frame so collisions match what is drawn.
            body.Width = 159;
            body.Height = 81;

            OrientToPlayer();

            // Move him far away from the player so he can more accurately move back in!
            if (playerLeft) body.MoveToVector2(new Vector2(body.Position.X + 150, body.Position.Y));
            else body.MoveToVector2(new Vector2(body.Position.X - 150, body.Position.Y));

            // On the final hit point the boss stays vulnerable during the attack run.
            if (health == 1) 
                invincible = false;
        }

        void NormalMode()
        {
            ResetSize();
            attackState = AttackState.Normal;
            invincible = false;
        }

        void ResetSize()
        {
            body.Width = 87;
            body.Height = 126;
        }

      

        protected override void BossUpdate(GameTime gameTime)
        {
            idle.Update(gameTime);
            attack.Update(gameTime);

            body.InCollisionStep();


            // the constant represents the speed at which the boss moves (when doing a normal attack move)
            // the numberConstant represents the amount of times the boss tries to rebound at near hit speed before continuing
            int constant = 0;
            int numberConstant = 0;

            // Lower health gives a faster run and more passes. At full health the speed is 0, but
            // a sword hit also lowers health before the boss attacks.
            switch (health)
            {
                case 3:
                    constant = 15;
                    numberConstant = 3;
                    break;
                case 2:
                    constant = 20;
                    numberConstant = 4;
                    break;
                case 1:
                    constant = 25;
                    numberConstant = 5;
                    break;
                case initialHealth:
                default: constant = 0; break;
            }


            // A fun little flag stating whether or not we're warping towards the left or right...
            int reverseThing = 1;
            if (playerLeft == false) reverseThing = -1;
            // The sign points away from the player while rebounding; the strike uses the opposite
            // sign.
            reverseThing *= constant;
            

            // Perform appropriate attack maneuver...
            if (attackState == AttackState.Normal) NormalizedMoveToPlayer(4);
            else if (attackState == AttackState.Rebounding)
            {
                // If I just exited a side, move me back onto the level!
                if (TouchesSides())
                {
                    
                    // Get him back online!
                    attackState = AttackState.Coordinating;
                }
                else
                {
                    // Move him hard against that wall boy!
                    body.Move(reverseThing, -3);

                }
            }
            else if (attackState == AttackState.Coordinating)
            {
                // Waits two seconds at the edge before striking.
                if (coordTimer.UpdateTimerAndCheck(gameTime))
                {
                    attackState = AttackState.Striking;
                    AudioHandler.PlaySoundEffect("squidmove");
                }
                else
                {
                    int yValue = 0;
                    // The second encounter waits one tile row lower.
                    if (encounter == 1) yValue = (480 - Tile.Height / 2);
                    else yValue = (480 - Tile.Height / 2) + 48;

                    // Move him back to the edge he came from...
                    if (playerLeft == true)
                    {
                        // 1296 and 0 are the right and left waiting points, and the boss stops
                        // within 10 pixels of them.
                        if (CloseTo(new Vector2(1296, yValue), 10) == false)
                            MoveToVector2(5, new Vector2(1296, yValue));
                    }
                    else
                    {
                        if (CloseTo(new Vector2(0, yValue), 10) == false)
                            MoveToVector2(5, new Vector2(0, yValue));
                    }
                }
            }
            else
            {
                if (TouchesOppositeEdge())
                {

                    AudioHandler.PlaySoundEffect("squidmove");
                    OrientToPlayer();

                    // Number constant for backstrokes
                    bounces++;
                    // After numberConstant crossings the boss returns to normal chasing; a strike
                    // with numberConstant 0 would never equal bounces here.
                    if (bounces == numberConstant)
                    {
                        bounces = 0;
                        NormalMode();
                    }
                }
                else
                {

                    // Move him far away, on a horizontal basis, as far as necessary
                    body.Move((reverseThing * -1), 0);
                }
            }
        }
        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.DrawSomething(spriteBatch, gameTime);

            if (attackState == AttackState.Normal) idle.Draw(spriteBatch, Color.White, false, Animation.AnimationLocation.Center);
            else attack.Draw(spriteBatch, tintColor, false, Animation.AnimationLocation.Center);
        }


    }
}
