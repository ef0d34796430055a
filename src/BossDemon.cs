/*
 * A demon boss whose own health is only zeroed through a separate heart object that the player's
 * sword must strike. The constructor builds the fly animation, places the heart at a fixed world
 * point and queues the intro and death captions, and Reset sets one health point with
 * invincibility on. Each BossUpdate first checks whether the heart has died and, if so, sets
 * health to zero. It then steps the heart's and the demon's collision bodies and drifts the demon
 * toward the player. DrawSomething draws the base layer, the animation and then the heart.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class BossDemon : BaseBossActor
    {
        enum AttackState
        {
            Idling,
        }

        /// <summary>
        /// Collision target owned by one demon; a sword contact sets Dead, calls the demon's
        /// DeathBlow and sets Disabled on its body, all in the same callback.
        /// </summary>
        private class Heart
        {
            Texture2D image;
            CollisionBody body;
            public bool Dead;
            BossDemon demon;

            public Heart(Level level, Vector2 position, BossDemon demon)
            {
                image = level.ContentManager.Load<Texture2D>("assets/bosses/demon/heart");
                body = new CollisionBody(level.CollisionEngine, 48, 48, position);
                // AfterCollision runs from the body's own collision step, which Update drives once
                // per frame.
                body.AfterCollision += new CollisionBody.PostCollision(AfterCollision);
                body.CollisionNumber = CollisionBody.CollisionType.Collision;
                body.IsStatic = false;
                this.demon = demon;
            }

            public void Update()
            {
                body.InCollisionStep();
            }

            public void AfterCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
            {
                if (body2.CollisionNumber == CollisionBody.CollisionType.PlayerSword)
                {
                    // Dead is read by BossUpdate and by Draw, so after the strike the heart stops
                    // drawing and the demon's health is zeroed.
                    Dead = true;
                    demon.DeathBlow();
                    body.Disabled = true;
                }
            }

            public void Draw(SpriteBatch spriteBatch)
            {
                if (!Dead)
                {
                    // The origin is half the body dimensions, so the sprite is centred on the body
                    // position; layer depth 0.9 sorts it against the other sprites.
                    spriteBatch.Draw(
                        image,
                        body.Position,
                        null,
                        Color.White,
                        0,
                        body.Dimensions / 2,
                        1,
                        SpriteEffects.None,
                        0.9f
                    );
                }
            }
        }

        Animation idle;

        AttackState attackState;
        Heart heart;

        const int initialHealth = 1;

        public BossDemon(Level level, Vector2 position)
            : base(level, position)
        {
            // The frame size is 128 by 128, while the body is resized to 110 by 110 just after.
            idle = new Animation(level.ContentManager.Load<Texture2D>("assets/bosses/demon/demon_fly_animation"), body, true, true, 0.2f, 128, 128);
            this.body.Width = 110;
            this.body.Height = 110;
            this.body.BeforeCollision += new CollisionBody.CollisionHandler(BeforeCollision);

            Reset();
            this.invincible = true;

            heart = new Heart(level, new Vector2(3210, 1324), this);
            level.AddCaption(new Level.Caption("Player", "Finally, the big man on campus."));
            level.AddCaption(new Level.Caption("Demon", "!!!"));
            level.AddCaption(new Level.Caption("Player", "It is time!"));
            deathCaptions.Add(new Level.Caption("Player", "The heart is defeated..."));
            deathCaptions.Add(new Level.Caption("Player", "What lies ahead..."));
        }

        public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            return CheckForSwordStrike(body1, body2, direction);
        }

        protected override void BossUpdate(GameTime gameTime)
        {
            // This check runs before heart.Update, so a sword strike detected during this frame's
            // heart step zeroes health on the following BossUpdate.
            if (heart.Dead)
            {
                this.health = 0;
            }
            heart.Update();
            body.InCollisionStep();
            OrientToPlayer();
            switch (attackState)
            {
                case AttackState.Idling:
                    // Each frame the demon moves one fiftieth of its offset from the player,
                    // truncated to whole pixels: an offset of (500, -200) moves it by (10, -4),
                    // and any axis closer than 50 pixels truncates to zero and stops moving.
                    Vector2 top = player.Body.Position - this.body.Position;
                    top /= 50;
                    body.Move((int)top.X, (int)top.Y);
                    break;
            }
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.DrawSomething(spriteBatch, gameTime);
            idle.Update(gameTime);
            idle.Draw(spriteBatch, tintColor, false, Animation.AnimationLocation.Center);
            heart.Draw(spriteBatch);
        }

        public override void Reset()
        {
            base.Reset();
            // One health point, so the single zeroing on heart death is enough to end the fight.
            this.health = initialHealth;
            attackState = AttackState.Idling;
            this.body.Rotation = 0;
            this.invincible = true;
        }
    }
}
