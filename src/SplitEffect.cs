/*
 * Splits a texture into two halves that fly apart, used as a death effect. The halves are built
 * once per name and cached in a static dictionary, so later effects with the same name share the
 * same textures. An effect starts complete, and Reset starts it; it then spreads a counter per
 * update until its timer fires.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class SplitEffect
    {
        public Vector2 Position;

        private Texture2D leftTexture;
        private Texture2D rightTexture;
        private int counter;
        private bool complete;
        private Tools.Timer timer;
        public bool Vertical;
        public int Speed;
        public bool Linear;
        public bool Flicker;
        private bool flickering;

        public bool Complete { get { return complete; } }

        #region Static SplitTexture Dictionary Stuffs
        /// <summary>
        /// Keyed by the name passed to the constructor; a later instance with the same name reuses
        /// the first halves even if its texture differs.
        /// </summary>
        private static Dictionary<string, SplitTexture> splitDictionary = new Dictionary<string, SplitTexture>();
        #endregion

        public SplitEffect(GraphicsDevice graphics, Texture2D texture, string name)
        {
          
            if (!splitDictionary.ContainsKey(name))
            {
                Color[] data = new Color[texture.Width * texture.Height];
                texture.GetData(data);
                leftTexture = new Texture2D(graphics, texture.Width, texture.Height);
                rightTexture = new Texture2D(graphics, texture.Width, texture.Height);

                Color[] leftData = new Color[texture.Width * texture.Height];
                Color[] rightData = new Color[texture.Width * texture.Height];

                // The split is by index in the row-major pixel array, so leftData receives the
                // upper half of the rows and rightData the lower half. With an odd height, the
                // middle row divides at its midpoint.
                for (int i = 0; i < data.Length; i++)
                {
                    if (i < data.Length / 2)
                    {
                        leftData[i] = data[i];
                    }
                    else
                    {
                        leftData[i] = Color.Transparent;
                    }
                    if (i >= (data.Length / 2))
                    {
                        rightData[i] = data[i];
                    }
                    else
                    {
                        rightData[i] = Color.Transparent;
                    }
                }
                leftTexture.SetData(leftData);
                rightTexture.SetData(rightData);
                SplitTexture stuff = new SplitTexture();
                stuff.leftTexture = leftTexture; stuff.rightTexture = rightTexture;
                splitDictionary.Add(name, stuff);
            }
            else
            {
                leftTexture = splitDictionary[name].leftTexture;
                rightTexture = splitDictionary[name].rightTexture;
            }
             // Five time units by default; ChangeTime replaces the timer.
             timer = new Tools.Timer(5);
            complete = true;
            Speed = 15;

        }
        public void Update(GameTime gameTime)
        {
            if (!complete)
            {
                if (Flicker)
                {
                    flickering = !flickering;
                }
                counter++;
                if (!Linear)
                {
                    // Non-linear spreading accelerates by integer division. With Speed 15, counter
                    // rises by 1 per frame until it reaches 15, then by 2 (for example 16 to 18),
                    // and more as it grows.
                    counter += counter/Speed;
                }
                else
                {
                    // In linear mode the halves separate by Speed + 1 more each frame.
                    counter += Speed;
                }
                if (timer.UpdateTimerAndCheck(gameTime))
                {
                    complete = true;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!complete)
            {
                int yOffset = 0;
                int xOffset = 0;
                // The offset moves the halves along one axis: the upper piece goes toward negative
                // and the lower piece toward positive.
                if (Vertical)
                {
                    yOffset = counter;
                }
                else
                {
                    xOffset = counter;
                }
                // With Flicker on, drawing is skipped on alternate updates.
                if (!flickering)
                {
                    spriteBatch.Draw(leftTexture, new Vector2(Position.X - xOffset, Position.Y - yOffset), null, Color.White, 0,
                     new Vector2(leftTexture.Width / 2, leftTexture.Height / 2), 1, SpriteEffects.None, .4f);
                    spriteBatch.Draw(rightTexture, new Vector2(Position.X + xOffset, Position.Y + yOffset), null, Color.White, 0,
                       new Vector2(rightTexture.Width / 2, rightTexture.Height / 2), 1, SpriteEffects.None, .4f);
                }
            }


        }
        public void Reset()
        {
            // Rewinds the counter and timer and clears complete, which restarts the effect from a
            // closed split.
            counter = 0; complete = false; timer.Reset(); flickering = false;
        }

        public void ChangeTime(float time)
        {
            timer = new Tools.Timer(time);
        }
    }

    public class SplitTexture
    {
        public Texture2D rightTexture;
        public Texture2D leftTexture;
    }

}
