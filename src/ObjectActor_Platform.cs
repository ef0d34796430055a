/*
 * A 48 by 24 one-way platform. DoSomething records each frame whether the player's centre is at or
 * above its top. BeforeCollision uses that flag to decide whether the player collides, while every
 * other body collides normally.
 */
using OgmoXNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class ObjectActor_Platform : BaseActor
    {
        bool playerAbove;

        public ObjectActor_Platform(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 48, 24, position, objectData)
        {
            body.CollisionNumber = CollisionBody.CollisionType.Collision;    
            body.BeforeCollision += BeforeCollision;
            // Shifts the body up by 12 pixels, half its height.
            body.MoveToVector2(new Vector2(body.Position.X, body.Position.Y - 12));
        }


        /// <summary>
        /// Returning true lets the collision happen. A player body collides only when the direction
        /// is UP and playerAbove is set; any other direction lets it pass.
        /// </summary>
        bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            if (body2.CollisionNumber == CollisionBody.CollisionType.Player)
            {
                // The player only collides when moving up while above the platform
                if (direction == Tools.VecDirection.UP)
                {
                    if (playerAbove == true) return true;
                    else return false;
                }
                return false;
            }
            return true;
        }
        protected override void DoSomething(GameTime gameTime)
        {
            // If the player is above do this
            Rectangle playerRect = level.PlayerOne.Body.Rectangle;

            // Uses the player's centre, so the player counts as above while at least half of its
            // body is over the platform's top edge.
            if (playerRect.Center.Y <= body.Rectangle.Top) playerAbove = true;
            else playerAbove = false;

            base.DoSomething(gameTime);
        }
        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(level.ContentManager.Load<Texture2D>("assets/actor_objects/actor_platform"), body.Position, null, Color.White, body.Rotation, new Vector2(body.OriginalWidth / 2, body.OriginalHeight / 2), 1.0f, SpriteEffects.None, 0.2f);
            base.DrawSomething(spriteBatch, gameTime);
        }
    }
}
