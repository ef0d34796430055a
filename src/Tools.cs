/*
 * Shared helpers for the game: a ±1 coin flip, a texture copy, and nested Timer, Camera,
 * VecDirection and Background classes. Timer counts seconds from GameTime and fires when its limit
 * is reached, optionally raising evenly spaced ticks. Camera eases toward a CollisionBody and
 * clamps its centre to the level. Background reads that clamped position each update to shift its
 * tiled copies for parallax.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace ProjectCrimsonNinja
{
    public class Tools
    {
        /// <summary>
        /// One generator shared by every ChanceNegative call.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Returns +1 or -1
        /// </summary>
        public static int ChanceNegative()
        {
            // Next(2) yields 0 or 1 with equal chance, mapped to -1 or 1.
            return random.Next(2) == 0 ? -1 : 1;
        }

        public static Texture2D DeepCopyTexture( Texture2D texture, GraphicsDevice graphics)
        {
            // One Color per pixel is read out and written into a new texture of the same size on
            // the given device, so edits to the copy leave the source pixels unchanged.
            Color [] data = new Color[texture.Width*texture.Height];
            texture.GetData(data);
            Texture2D copyTexture = new Texture2D(graphics, texture.Width, texture.Height);
            copyTexture.SetData(data);
            return copyTexture;
        }

        /// <summary>
        /// Counts elapsed seconds across calls to UpdateTimerAndCheck, which must be called once
        /// per update. It returns true on the update that reaches the limit and then restarts from
        /// zero, so it fires repeatedly. Optional ticks are spread evenly through each cycle and
        /// read through TickReached.
        /// </summary>
        public class Timer
        {
            public bool Bool { get; set; }
            private double timer;
            private double timeLimit;
            /// <summary>
            /// Latched when a tick is reached and cleared by TickReached or Reset.
            /// </summary>
            private bool tick;
            private int ticksReached;
            public int AmountOfTicks { get; set; }

            /// <summary>
            /// While prolongTick is set, TickReached keeps returning true until prolongTickTimer
            /// has run for tickLength seconds.
            /// </summary>
            private bool prolongTick;
            private double tickLength;
            private Tools.Timer prolongTickTimer;

            #region Getters/Setters
            public double CurrentTime
            {
                get { return this.timer; }
            }

            /// <summary>
            /// MaxTimeLimit and CurrentTimeLimit read and write the same field.
            /// </summary>
            public double MaxTimeLimit
            {
                get { return this.timeLimit; }
                set { this.timeLimit = value; }
            }

            public double TimeLeft
            {
                get { return this.timeLimit - this.timer; }
            }

            public double CurrentTimeLimit
            {
                get { return this.timeLimit; }
                set { this.timeLimit = value; }
            }

            public double Percentage
            {
                // Elapsed time as a share of the limit; for example, 0.75 of 1.5 seconds gives 50.
                get { return (this.timer / this.timeLimit) * 100; }
            }

            public int TicksReached
            {
                get { return this.ticksReached; }
            }

            public double TickLength
            {
                get { return this.tickLength; }
                set 
                { 
                    // The nested timer is created here when missing, because the constructor only
                    // creates it for a nonzero length.
                    this.tickLength = value;
                    if (prolongTickTimer == null)
                        prolongTickTimer = new Timer();
                    this.prolongTickTimer.SetTimeLimit(this.tickLength);
                }
            }

            #endregion


            public Timer()
                : this(0)
            {
            }
            
            /// <summary>
            /// One tick with no prolong. The tick condition holds at 0 percent, so the single tick
            /// latches on the first update.
            /// </summary>
            public Timer(double timeLimit)
                :this (timeLimit, 1, 0)
            {
            }

            public Timer(double timeLimit, int tickAmount, double length)
            {
                this.timeLimit = timeLimit;
                this.AmountOfTicks = tickAmount;
                this.tickLength = length;
                this.ticksReached = 0;
                // Every use of prolongTickTimer is guarded by tickLength != 0, which matches when
                // it is created here.
                if (this.tickLength != 0)
                    this.prolongTickTimer = new Timer(this.tickLength);
               
            }

            /// <summary>
            /// Timer returns True when the limit is reached.
            /// </summary>
            public bool UpdateTimerAndCheck(GameTime gameTime)
            {
                this.timer += gameTime.ElapsedGameTime.TotalSeconds;

                // Integer division: with 3 ticks, 100 / 3 = 33, so ticks fire at 0, 33 and 66
                // percent, and no more than AmountOfTicks before the limit resets the timer.
                if (ticksReached < this.AmountOfTicks && this.Percentage >= (100 / this.AmountOfTicks) * ticksReached)
                {
                    this.ticksReached++;
                    this.tick = true;


                    // Restarting the nested timer makes each tick stay latched for the full
                    // tickLength.
                    if (this.tickLength != 0)
                    {
                        this.prolongTick = true;
                        this.prolongTickTimer.Reset();
                    }
                }

                if (this.tickLength != 0)
                {
                    if (this.prolongTick)
                    {
                        // The nested timer fires and resets itself, which ends the prolonged tick.
                        if (this.prolongTickTimer.UpdateTimerAndCheck(gameTime))
                            this.prolongTick = false;
                    }
                }

                // Time past the limit is dropped. With a limit of 1.0, a timer at 0.99 and a
                // 0.0167 second step, the timer fires and the next cycle starts at 0, not at
                // 0.0067.
                if (this.timer >= this.timeLimit)
                {
                    this.Reset();
                    return true;
                }

                return false;
            }

            /// <summary>
            /// This also clears tick state, so a tick not yet read by TickReached is lost.
            /// </summary>
            public void Reset()
            {
                this.timer = 0;
                this.tick = false;
                this.ticksReached = 0;
                this.prolongTick = false;

                if (this.tickLength != 0)
                    this.prolongTickTimer.Reset();
            }

            /// <summary>
            /// Elapsed time is kept, so if it already exceeds the new limit, the next update fires.
            /// </summary>
            public void SetTimeLimit(double time)
            {
                this.timeLimit = time;
            }

            /// <summary>
            /// Without prolong, the first read clears the latch. With prolong, every read returns
            /// true until the nested timer has run out.
            /// </summary>
            public bool TickReached()
            {
                if (this.tick)
                {
                    if (!this.prolongTick)
                        this.tick = false;   
                    
                    return true;
                }
                else
                    return false;
            }

        }

        /// <summary>
        /// Follows a CollisionBody with easing. CurrentPosition and CameraRectangle give the
        /// clamped view centre and screen rectangle, and rotation and scale step toward targets set
        /// by RotateScreen and ScaleScreen.
        /// </summary>
        public class Camera
        {
            #region Fields/Properties
            float scale;
            public float Scale
            {
                get { return this.scale; }
            }

            float rotation;
            public float Rotation
            {
                get { return this.rotation; }
            }

            /// <summary>
            /// True as soon as a nonzero target is set, before rotation reaches it.
            /// </summary>
            public bool Rotated
            {
                get
                {
                    return this.rotateTo != 0 ? true : false;
                }
            }

            float rotateTo;
            Tools.Timer rotationTimer;
            bool rotating;

            float scaleTo;
            Tools.Timer scaleTimer;
            bool scaling;

            public CollisionBody cameraBody;
            /// <summary>
            /// Clamped on each read; the stored currentPosition itself stays unclamped.
            /// </summary>
            public Vector2 CurrentPosition
            {
                get { return this.RestrictCamera(this.currentPosition); }
            }

            Vector2 currentPosition;
            float currentYPosition;

            Vector2 cameraSpeed = new Vector2(4, 4);

            Rectangle cameraRectangle;
            public Rectangle CameraRectangle
            {
                get { return this.cameraRectangle; }
            }
            #endregion

            #region Construction & Update
            public Camera(CollisionBody cameraBody)
            {
                this.rotationTimer = new Timer();
                this.scaleTimer = new Timer();

                this.scale = 1;
                this.scaleTo = 1;

                this.cameraBody = cameraBody;
                currentPosition = cameraBody.Position;
            }

            public void Update(GameTime gameTime)
            {
                // Moves a tenth of the remaining gap per update: 100 pixels behind becomes 90,
                // then 81, closing in without overshoot.
                Vector2 newPosition = Vector2.Lerp(currentPosition, cameraBody.Position, 0.1f);
                currentPosition = newPosition;

                if (this.rotating) this.RotatingScreen();
                if (this.scaling) this.ZoomingScreen();

                // Rebuilt last so the rectangle matches this update's position.
                this.UpdateCameraRectangles();
            }

            private Vector2 RestrictCamera(Vector2 camera)
            {
                // The centre is kept at least half a screen minus half a tile from each level
                // edge, so the minimum X is 640 - 24 = 616 and the minimum Y is 360 - 24 = 336.
                // When the level is smaller than the screen, the upper clamp runs second and
                // decides.
                if (camera.X < (ProjectCrimsonNinja.ScreenWidth / 2 - Tile.Width / 2))
                    camera.X = (ProjectCrimsonNinja.ScreenWidth / 2 - Tile.Width / 2);

                if (camera.X > TileManager.LevelGridWidth - ProjectCrimsonNinja.ScreenWidth / 2 - Tile.Width / 2)
                    camera.X = TileManager.LevelGridWidth - ProjectCrimsonNinja.ScreenWidth / 2 - Tile.Width / 2;

                if (camera.Y < (ProjectCrimsonNinja.ScreenHeight / 2 - Tile.Height / 2))
                    camera.Y = (ProjectCrimsonNinja.ScreenHeight / 2 - Tile.Height / 2);

                if (camera.Y > TileManager.LevelGridHeight - ProjectCrimsonNinja.ScreenHeight / 2 - Tile.Height / 2)
                    camera.Y = TileManager.LevelGridHeight - ProjectCrimsonNinja.ScreenHeight / 2 - Tile.Height / 2;

                return camera;
            }

            public void UpdateCameraRectangles()
            {
                // The top-left corner is the clamped centre minus half the screen size.
                this.cameraRectangle = new Rectangle((int)CurrentPosition.X - ProjectCrimsonNinja.ScreenWidth / 2, (int)CurrentPosition.Y - ProjectCrimsonNinja.ScreenHeight / 2, ProjectCrimsonNinja.ScreenWidth, ProjectCrimsonNinja.ScreenHeight);
            }
            #endregion

            #region Changing position/policies

            public void SwitchBody(CollisionBody cameraBody)
            {
                // currentPosition is kept, so the view eases over to the new body instead of
                // jumping.
                this.cameraBody = cameraBody;
            }

            private void RotatingScreen()
            {
                // Rotation steps by 1 per update and scale by 0.0125; for example, zooming from 1
                // to 1.5 takes 40 updates.
                this.IncreaseDecrease(ref rotation, this.rotateTo, 1);
            }

            private void ZoomingScreen()
            {
                this.IncreaseDecrease(ref scale, this.scaleTo, 0.0125f);
            }

            /// <summary>
            /// Helper Function for the Zoom and Rotation Functions.
            /// Changes a value toward another at a defined speed.
            /// </summary>
            private void IncreaseDecrease(ref float current, float to, float amount)
            {
                // Snaps when within 0.005, and a step never passes the target, so the value lands
                // exactly on it.
                if (Math.Abs(current - to) < 0.005)
                    current = to;

                if (current == to)
                    return;

                if (current < to)
                {
                    current = Math.Min(current + amount, to);
                    return;
                }

                if (current > to)
                {
                    current = Math.Max(current - amount, to);
                    return;
                }
            }

            public void RotateScreen(float rotateTo, double time)
            {
                // Sets the target; RotatingScreen then moves rotation toward it on each Update.
                this.rotationTimer = new Timer(time);
                this.rotating = true;
                this.rotateTo = rotateTo;
            }

            public void ScaleScreen(float scaleTo, double time)
            {
                this.scaleTimer = new Timer(time);
                this.scaling = true;
                this.scaleTo = scaleTo;
            }

            public void SetVerticalPosition(float y)
            {
                this.currentYPosition = y;
            }
            #endregion
        }

        public class VecDirection
        {
            static Random random = new Random();
            /// <summary>
            /// Screen Y grows downward, so UP is (0, -1). The diagonals are (±1, ±1), about 1.41
            /// long, not unit vectors.
            /// </summary>
            public static Vector2 NONE = Vector2.Zero,
                                    RIGHT = new Vector2(1, 0),
                                    LEFT = new Vector2(-1, 0),
                                    UP = new Vector2(0, -1),
                                    UPRIGHT = new Vector2(1, -1),
                                    UPLEFT = new Vector2(-1, -1),
                                    DOWN = new Vector2(0, 1),
                                    DOWNRIGHT = new Vector2(1, 1),
                                    DOWNLEFT = new Vector2(-1, 1);

            public static Vector2 DirectionToVector2(Direction direction)
            {
                // Any Direction other than the four axes maps to zero.
                if (direction == Direction.UP)
                    return VecDirection.UP;
                else if (direction == Direction.RIGHT)
                    return VecDirection.RIGHT;
                else if (direction == Direction.DOWN)
                    return VecDirection.DOWN;
                else if (direction == Direction.LEFT)
                    return VecDirection.LEFT;
                else
                    return Vector2.Zero;
            }

            public static Vector2 GiveRandomDirection()
            {
                // The eight branches cover every value Next(8) returns, going clockwise from UP
                // with equal chance.
                int num = random.Next(8);

                if (num == 0)
                    return VecDirection.UP;
                else if (num == 1)
                    return VecDirection.UPRIGHT;
                else if (num == 2)
                    return VecDirection.RIGHT;
                else if (num == 3)
                    return VecDirection.DOWNRIGHT;
                else if (num == 4)
                    return VecDirection.DOWN;
                else if (num == 5)
                    return VecDirection.DOWNLEFT;
                else if (num == 6)
                    return VecDirection.LEFT;
                else if (num == 7)
                    return VecDirection.UPLEFT;

                return Vector2.Zero;
            }
        }

        public class Background
        {
            /// <summary>
            /// Positions of the texture copies. The first index steps right by one texture width,
            /// and the second steps up by one texture height.
            /// </summary>
            Vector2[,] vectorGrid;
            Texture2D texture;
            Camera camera;
            int level;
            int xOffset;
            int difference;
            int lastX;
            float scrollPercent;
            int current;

            public Background(int level, int layer, ContentManager contentManager, Camera camera, bool vertical, float scrollPercent)
            {
                // Vertical backgrounds stack two more rows of copies above the first.
                if (vertical)
                    this.vectorGrid = new Vector2[3, 3];
                else
                    this.vectorGrid = new Vector2[3, 1];

                // The path is built from the numbers; for example, level 2 layer 1 gives
                // assets/bg/2/layer_1.
                this.texture = contentManager.Load<Texture2D>("assets/bg/" + level + "/layer_" + layer);
                this.camera = camera;
                this.CalculateVectors();
                this.level = level;
                // Seeded from the clamped camera X, so the first Update counts only movement after
                // construction.
                this.lastX = (int)camera.CurrentPosition.X;
                this.scrollPercent = scrollPercent;
            }

            private void CalculateVectors()
            {
                for (int rows = 0; rows < this.vectorGrid.GetLength(0); rows++)
                {
                    for (int columns = 0; columns < this.vectorGrid.GetLength(1); columns++)
                    {
                        // With a 1280 wide texture and an xOffset of -64, the copies sit at x -64,
                        // 1216 and 2496, with y 0, -h and -2h for vertical grids.
                        this.vectorGrid[rows, columns] = new Vector2((rows * this.texture.Width) + xOffset, (-(columns * this.texture.Height)));
                    }
                }
            }

            public void Update(GameTime gameTime)
            {
                // difference totals the camera's X movement, which is then scaled by scrollPercent
                // and truncated; for example, 200 pixels at 0.5 gives an xOffset of 100.
                this.difference += (int)camera.CurrentPosition.X - lastX;
                lastX = (int)camera.CurrentPosition.X;
                xOffset = (int)(difference * scrollPercent);
                this.CalculateVectors();
            }

            public void Draw(SpriteBatch spriteBatch)
            {
                foreach (Vector2 vector in this.vectorGrid)
                {
                    this.DrawHelper(spriteBatch, vector);
                    
                }
            }

            private void DrawHelper(SpriteBatch spriteBatch, Vector2 vector)
            {
                // Layer depth is level * 0.05, for example 0.1 for level 2.
                spriteBatch.Draw(this.texture, vector, null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, this.level * 0.05f);
            }

        }
    }
}
