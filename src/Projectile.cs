/*
 * A moving hitbox that travels in a straight line, ignoring gravity, and raises Collided when it
 * hits something or, when asked, leaves the camera view. One constructor takes a texture and sizes
 * the body to it; the other takes a size and draws a box that flickers red and black. Both share
 * InstantHelper for speed, collision type and event wiring.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// A basic projectile class for all actors to use.
    /// </summary>
    class Projectile
    {
        private Texture2D image;
        private Vector2 direction;
        private CollisionBody body;
        public int Speed;
        public bool Collided;
        public Color currentColor;
        /// <summary>
        /// Off by default; when set, Update flags the projectile as Collided once its body no
        /// longer intersects the camera rectangle.
        /// </summary>
        public bool DisableIfOffscreen;

        private Level level;

        public CollisionBody Body
        {
            get { return body; }
        }

        public Projectile(Level level, Texture2D image, Vector2 position, Vector2 direction)
        {
            this.image = image;

            body = new CollisionBody(level.CollisionEngine, image.Width, image.Height, position);

            InstantHelper(level, direction);
        }

        public Projectile(Level level, int width, int height, Vector2 position, Vector2 direction)
        {
            currentColor = Color.Red;

            body = new CollisionBody(level.CollisionEngine, width, height, position);

            InstantHelper(level, direction);
        }

        private void InstantHelper(Level level, Vector2 direction)
        {
            this.direction = direction;
            this.level = level;
            // Speed multiplies direction, so a direction of (1, 0) moves one unit per update until
            // Speed is raised.
            Speed = 1;

            body.AfterCollision += AfterCollision;

            body.IgnoreXGravity = true;
            body.IgnoreYGravity = true;

            // Collides as an enemy body, but never with the player's sword.
            body.CollisionNumber = CollisionBody.CollisionType.Enemy;
            body.IsStatic = false;

            body.NoCollisionWith.Add(CollisionBody.CollisionType.PlayerSword);
        }

        public void AfterCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            Collided = true;
        }

        public void Update()
        {
            // Toggles on every update, so the untextured box alternates between red and black.
            if (currentColor == Color.Red) //Flicker color.
            {
                currentColor = Color.Black;
            }
            else
            {
                currentColor = Color.Red;
            }

            Vector2 movement = direction * Speed; //Direction is just a vector with a magnitude of 1 or -1
            body.Move(movement.X, movement.Y);

            body.InCollisionStep();

            if(DisableIfOffscreen)
            {
                if(!body.Rectangle.Intersects(Level.LevelCamera.CameraRectangle))
                {
                    Collided = true;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if(image != null)
            {
                // A texture is mirrored unless direction.X is exactly 1, so a projectile moving
                // straight up or down is also drawn flipped.
                spriteBatch.Draw(
                    image,
                    body.Position,
                    null,
                    Color.White,
                    0,
                    new Vector2(image.Width / 2, image.Height / 2),
                    1,
                    direction.X == 1 ? SpriteEffects.None : SpriteEffects.FlipHorizontally,
                    .9f);
            }
            else
            {
                // Without a texture, the body rectangle is filled from the collision texture and
                // tinted with the flicker colour.
                spriteBatch.Draw(level.ContentManager.Load<Texture2D>("assets/etc/collision"), body.Rectangle, body.Rectangle, currentColor, 0f, Vector2.Zero, SpriteEffects.None, .9f);
            }
        }
    }
}
