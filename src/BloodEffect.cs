/*
 * Sprays small squares of one solid color. The first instance builds a texture that every instance
 * shares. While a run is active, Update spawns Intensity particles per call at Position until the
 * spray timer fires, and it clears everything when the completion timer fires. A new effect starts
 * idle; Reset begins a run, and Update and Draw do nothing while Complete is true. The public
 * percentage fields and Heavyness shape each particle's velocity when it is created and its fall
 * as it moves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    public class BloodEffect
    {
        /// <summary>
        /// Only the first constructor call fills these; later instances reuse them, so their
        /// thickness and bloodColor arguments are ignored.
        /// </summary>
        private static Color[] bloodBlock;
        private static Texture2D bloodTexture;

        private List<BloodParticle> particleList;
        private Tools.Timer stopAddTimer;
        private Tools.Timer completeTimer;
        private bool stop;
        private bool complete;

        public Vector2 Position { get; set; }
        public bool Complete { get { return complete; } }
        public int Intensity { get; set; }

        /// <summary>
        /// Upper bound (exclusive) of the random per-frame step multiplier. It defaults to 0, and
        /// Next(0, 0) returns 0, so without a value particles only fall.
        /// </summary>
        public int SprayDistancePower;
        public bool DisableSprayGravity = false;

        public float SprayWidthPercentage = .8f;
        public float SprayHeightPercentage = 1f;

        public float PositiveYPercentage = 1f;
        public float NegativeYPercentage = 1f;

        public float PositiveXPercentage = 1f;
        public float NegativeXPercentage = 1f;

        /// <summary>
        /// Scales the downward drift added in BloodParticle.Update.
        /// </summary>
        public float Heavyness = 1f;

        public BloodEffect(GraphicsDevice graphicsDevice, int thickness, float endSpray, float endEffect, int intensity, Color bloodColor)
        {
            if (bloodTexture == null)
            {
                bloodTexture = new Texture2D(graphicsDevice, thickness, thickness);
                bloodBlock = new Color[thickness * thickness];
                for (int i = 0; i < bloodBlock.Length; i++)
                {
                    bloodBlock[i] = bloodColor;
                }
                bloodTexture.SetData<Color>(bloodBlock);
            }
            particleList = new List<BloodParticle>();
            stopAddTimer = new Tools.Timer(endSpray);
            completeTimer = new Tools.Timer(endEffect);
            Intensity = intensity;
            // Both flags start true, so the effect stays idle until Reset.
            stop = true;
            complete = true;
        }

        public void Update(GameTime gameTime)
        {
            if (!complete)
            {
                if (stopAddTimer.UpdateTimerAndCheck(gameTime))
                {
                    stop = true;
                }

                if (completeTimer.UpdateTimerAndCheck(gameTime))
                {
                    complete = true;
                    particleList.Clear();
                }

                // Spawning adds up every call: at intensity 50, 60 calls before the spray timer
                // fires leave 3000 particles.
                if (!stop)
                {
                    for (int i = 0; i < Intensity; i++)
                    {
                        particleList.Add(new BloodParticle(this, bloodTexture, Position));
                    }
                }

                for (int i = 0; i < particleList.Count; i++)
                {
                    particleList[i].Update();
                }
            }

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!complete)
            {
                for (int i = 0; i < particleList.Count; i++)
                {
                    particleList[i].Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Starts a run: the particle list is emptied, spawning resumes, and both timers restart.
        /// </summary>
        public void Reset()
        {
            complete = false;
            particleList.Clear();
            stop = false;
            stopAddTimer.Reset();
            completeTimer.Reset();
        }

        private class BloodParticle
        {
            /// <summary>
            /// One shared generator, so particles created in the same tick still get different
            /// values.
            /// </summary>
            private static Random random = new Random();

            private Vector2 initialPosition;
            private Texture2D texture;
            private Vector2 currentPosition;
            private int frameCounter;
            private BloodEffect bloodEffect;
            private Vector2 direction;
            private float randomFactor;


            public BloodParticle(BloodEffect bloodEffect, Texture2D texture, Vector2 position)
            {
                this.initialPosition = position;
                this.currentPosition = position;
                this.texture = texture;
                this.bloodEffect = bloodEffect;

                // Each component is NextDouble times Tools.ChanceNegative(); the vector is then
                // scaled by an integer from 5 to 9, because Next excludes its upper bound.
                direction = new Vector2(Tools.ChanceNegative() * (float)random.NextDouble(), Tools.ChanceNegative() * (float)random.NextDouble());
                direction *= random.Next(5, 10);

                // Axis scaling comes first, then the scaling for each sign. With the default 0.8
                // width, an X of -4 becomes -3.2, and NegativeXPercentage is then applied to that
                // value.
                direction.Y *= bloodEffect.SprayHeightPercentage;
                direction.X *= bloodEffect.SprayWidthPercentage;

                if (direction.X > 0)
                {
                    direction.X *= bloodEffect.PositiveXPercentage;
                }

                if (direction.X < 0)
                {
                    direction.X *= bloodEffect.NegativeXPercentage;
                }

                if (direction.Y > 0)
                {
                    direction.Y *= bloodEffect.PositiveYPercentage;
                }

                if (direction.Y < 0)
                {
                    direction.Y *= bloodEffect.NegativeYPercentage;
                }


                // 8, 9 or 10 tenths plus one, so randomFactor is 1.8, 1.9 or 2.
                randomFactor = (random.Next(8, 11) / 10f) + 1;
                
            }

            /// <summary>
            /// Each axis moves by a random value in [distance/2, distance) times direction over 10.
            /// With distance 60, a roll of 45 and direction.X 4, the particle moves 18 px.
            /// </summary>
            public void Update()
            {
                frameCounter++;

                int distance = bloodEffect.SprayDistancePower;

                if (direction.Y != 0)
                {
                    currentPosition.Y += (random.Next(distance / 2, distance) * direction.Y) / 10;
                }
                if (direction.X != 0)
                {
                    currentPosition.X += (random.Next(distance / 2, distance) * direction.X) / 10;
                }

                if (!bloodEffect.DisableSprayGravity)
                {
                    // frameCounter/10 is integer division, so the angle grows by one degree every
                    // 10 frames. At frame 10 with randomFactor 2, the drop is sin(1°)·400 ≈ 7 px,
                    // and it grows each step after that.
                    currentPosition.Y += ((float)Math.Sin(MathHelper.ToRadians(frameCounter / 10)) * (200 * randomFactor)) * bloodEffect.Heavyness;
                }

            }

            public void Draw(SpriteBatch spriteBatch)
            {
                // The texture is drawn centered on the particle position at layer depth 0.4.
                spriteBatch.Draw(texture, currentPosition, null, Color.White, 0, new Vector2(texture.Width / 2, texture.Height / 2), 1, SpriteEffects.None, .4f);
            }

        }


    }
}
