/*
 * A periodic wind gust. After 300 calm updates it sets CollisionEngine.Gravity.X to -3 for 180
 * updates, then sets it back to 0 and repeats. Gravity is a static field on CollisionEngine, so
 * the change is seen by every user of it, and Reset zeroes it. While the wind blows, Draw cycles
 * three textures centred on the camera.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
namespace ProjectCrimsonNinja
{
    class WindEffect
    {
        private Texture2D tex1, tex2, tex3;
        private int currentTex, switchCounter, windOffCounter;
        private Level level;
        private bool windOn;
        private int windFrameCounter;

        public WindEffect(Level level)
        {
            this.tex1 = level.ContentManager.Load<Texture2D>("assets/etc/wind1");
            this.tex2 = level.ContentManager.Load<Texture2D>("assets/etc/wind2");
            this.tex3 = level.ContentManager.Load<Texture2D>("assets/etc/wind3");
            
            this.level = level;
        }

        public void Reset()
        {
            currentTex = 0;
            switchCounter = 0;
            windOffCounter = 0;
            windOn = false;
            // Clears the horizontal push so a gust active at reset does not carry over.
            CollisionEngine.Gravity.X = 0;
        }

        public void Update()
        {
            if (!windOn)
            {
                switchCounter++;
                if (switchCounter >= 300)
                {
                    windOn = true;
                    CollisionEngine.Gravity.X = -3;
                    switchCounter = 0;
                }
            }

            if (windOn)
            {
                windFrameCounter++;
                // Advances the texture every 5 updates, so the three frames loop every 15.
                if (windFrameCounter >= 5)
                {
                    currentTex++;
                    if (currentTex >= 3)
                    {
                        currentTex = 0;
                    }
                    windFrameCounter = 0;
                }

                windOffCounter++;
                if (windOffCounter >= 180)
                {
                    windOn = false;
                    CollisionEngine.Gravity.X = 0;
                    windOffCounter = 0;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (windOn)
            {
                Texture2D texture = null;
                // currentTex stays in 0 to 2, so one case always sets the texture.
                switch (currentTex)
                {
                    case 0:
                        texture = tex1;
                        break;
                    case 1:
                        texture = tex2;
                        break;
                    case 2:
                        texture = tex3;
                        break;
                }

                // Centred on the camera's clamped centre at depth 0.4.
                spriteBatch.Draw(texture, Level.LevelCamera.CurrentPosition, null, Color.White, 0, new Vector2(texture.Width/2, texture.Height/2), 1, SpriteEffects.None, .4f);
            }
        }
    }
}
