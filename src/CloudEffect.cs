/*
 * Background clouds that spawn just outside the camera's left or right edge and drift horizontally
 * across the view. CloudEffect starts with three clouds. Each Update advances every cloud and
 * removes those whose off-screen timer has run out. When fewer than three clouds are on screen, it
 * arms a timer that adds one new cloud when it fires. Draw layers the clouds in list order with
 * slightly increasing depth.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class CloudEffect
    {
        private class Cloud
        {
            Texture2D cloud1;
            Vector2 position;
            public bool complete;
            public Rectangle cloudRectangle;
            System.Random random;
            int speed;
            Tools.Timer offScreen;
            int direction;
            public bool onscreen;

            public Cloud(Level level)
            {
                cloud1 = level.ContentManager.Load<Texture2D>("assets/effects/cloud1");
                random = new Random();
                offScreen = new Tools.Timer(10);
                // StartCloud compares this to 1; any other value starts the cloud on the right and
                // moves it by a negative step.
                direction = Tools.ChanceNegative();
                StartCloud();
            }

            public void Update(GameTime gameTime)
            {
                position.X += speed * direction;
                // A new cloud starts off screen, and offScreen is never reset, so frames spent
                // approaching and frames spent after leaving both count toward its 10-unit limit.
                if (!CloudOnscreen())
                {
                    onscreen = false;
                    if (offScreen.UpdateTimerAndCheck(gameTime))
                    {
                        complete = true;
                    }
                }
                else
                {
                    onscreen = true;
                }
            }

            public void Draw(SpriteBatch spriteBatch, float priorityAdd)
            {
                spriteBatch.Draw(
                    cloud1,
                    position,
                    null,
                    Color.White,
                    0f,
                    Vector2.Zero,
                    1f,
                    SpriteEffects.None,
                    0.01f + priorityAdd
                );
            }

            public bool CloudOnscreen()
            {
                // A fixed 300 by 300 box matching the 300-pixel spawn offset, used instead of the
                // texture size.
                cloudRectangle = new Rectangle((int)position.X, (int)position.Y, 300, 300);
                return cloudRectangle.Intersects(Level.LevelCamera.CameraRectangle);
            }

            private void StartCloud()
            {
                if (direction == 1)
                {
                    // X is 300 left of the camera, so the box's right edge touches the camera's
                    // left edge; Random.Next excludes its upper bound, so Y lies in [Top, Bottom).
                    position = new Vector2(
                        Level.LevelCamera.CameraRectangle.Left - 300,
                        random.Next(Level.LevelCamera.CameraRectangle.Top, Level.LevelCamera.CameraRectangle.Bottom)
                    );
                }
                else
                {
                    position = new Vector2(
                        Level.LevelCamera.CameraRectangle.Right + 300,
                        random.Next(Level.LevelCamera.CameraRectangle.Top, Level.LevelCamera.CameraRectangle.Bottom)
                    );
                }
                // Upper bound is exclusive, so speed is 1 or 2 pixels per frame.
                speed = random.Next(1, 3);
            }
        }

        Level level;
        List<Cloud> clouds;
        Tools.Timer AddingCloud;

        public CloudEffect(Level level)
        {
            this.level = level;
            clouds = new List<Cloud>();
            for (int i = 0; i < 3; i++)
            {
                clouds.Add(new Cloud(level));
            }
            AddingCloud = new Tools.Timer(3d);
        }

        public void Update(GameTime gameTime)
        {
            int cloudCounter = 0;
            for (int i = 0; i < clouds.Count; i++)
            {
                clouds[i].Update(gameTime);
                if (clouds[i].onscreen)
                {
                    cloudCounter++;
                }
                if (clouds[i].complete)
                {
                    // Stepping i back after RemoveAt keeps the cloud that shifted into slot i from
                    // being skipped.
                    clouds.RemoveAt(i);
                    i--;
                }
            }

            if (cloudCounter < 3)
            {
                // Once armed, Bool stays true until the timer fires, even if three clouds return
                // to screen, and each firing adds exactly one cloud.
                AddingCloud.Bool = true;
            }

            if (AddingCloud.Bool)
            {
                if (AddingCloud.UpdateTimerAndCheck(gameTime))
                {
                    clouds.Add(new Cloud(level));
                    AddingCloud.Bool = false;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            float priority = 0f;
            foreach(Cloud cloud in clouds)
            {
                cloud.Draw(spriteBatch, priority);
                // Cloud n draws at depth 0.01 + 0.01n, so later clouds sort in front of earlier
                // ones.
                priority += 0.01f;
            }
        }
    }
}
