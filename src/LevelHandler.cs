/*
 * Runs the current level: loads it from the static LevelCount and ChapterCount pair, updates and
 * draws it, and advances the pair when the level reports completion. Setting SetupLoad defers
 * loading to the next Update, which saves progress and builds the Level, and Draw skips the level
 * while a load is pending. On completion, progress goes through SaveHandler and the next chapter
 * or act is queued. At level 5, chapter 9, the game is instead marked complete and the credits
 * start. A horizontal screen shake is applied as jitter in the camera transform.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class LevelHandler : EngineComponent
    {
        /// <summary>
        /// Null until the first load, and both Update and Draw guard on it.
        /// </summary>
        Level currentLevel;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Static, so any code can request a load; it is consumed and cleared at the start of the
        /// next Update.
        /// </summary>
        public static bool SetupLoad { get; set; }


        public static int LevelCount { get; set; }
        public static int ChapterCount { get; set; }

        public RenderTarget2D gameScreen;

        /// <summary>
        /// Shake state: elapsed and total seconds, and the current signed pixel offset added to the
        /// camera X.
        /// </summary>
        double currentShakeTime;
        int shakeJitter;
        bool shakingScreen;
        double totalShakeTime;

        public LevelHandler(Game game)
            : base(game, "LevelHandler")
        {
        }

        public override void Initialize()
        {
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {
            // Runs even with no level loaded; pressing Start (edge only) or losing the controller
            // hands priority to the menu, and the rest of this Update still runs.
            if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.Start) || !InputHandler.ControllerConnected())
            {
                ExitToMenu();
            }

            if (SetupLoad)
            {
                SetupLoad = false;
                LoadLevel();
            }

            if (currentLevel != null)
            {
                if (Guide.IsVisible)
                {
                    ExitToMenu();
                }
                currentLevel.Update(gameTime);
                if (shakingScreen)
                {
                    ShakeingScreen(gameTime);
                }
                
                if (currentLevel.ActComplete || currentLevel.LevelComplete)
                {
                    // Counts are checked before they advance, so this branch fires when level 5,
                    // chapter 9 itself completes.
                    if (LevelCount == 5 && ChapterCount == 9)
                    {
                        SaveHandler.GameSaveData.AddTime(LevelCount, ChapterCount, currentLevel.TimeCounter);
                        SaveHandler.GameSaveData.GameComplete = true;
                        SaveHandler.Save();
                        ExitToMenu();
                        MenuHandler.GameInProgress = false;
                        Game.AddToStack(new CreditsComponent(Game));
                    }
                    else
                    {
                        if (currentLevel.IsCoinCollected)
                        {
                            SaveHandler.GameSaveData.ImprintCollectible(LevelCount, ChapterCount);
                        }
                        SaveHandler.GameSaveData.AddTime(LevelCount, ChapterCount, currentLevel.TimeCounter);
                        // ActComplete wins when both flags are set: level 2 chapter 4 with
                        // ActComplete becomes 3 and 0, while with only LevelComplete it becomes 2
                        // and 5.
                        if (currentLevel.ActComplete)
                        {
                            LevelCount++;
                            ChapterCount = 0;
                        }
                        else if (currentLevel.LevelComplete)
                        {
                            ChapterCount++;
                        }
                        // The new level loads at the start of the next Update, not here
                        // mid-update.
                        SetupLoad = true;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (currentLevel != null && !SetupLoad)
            {
                // The level renders into FinalRenderHandler.Target rather than the back buffer.
                Game.GraphicsDevice.SetRenderTarget(FinalRenderHandler.Target);
                if (!currentLevel.BlackBackground)
                {
                    GraphicsDevice.Clear(Color.White);
                }
                else
                {
                    GraphicsDevice.Clear(Color.Black);
                }

                // The transform shifts the world by minus the whole-pixel camera position, plus
                // the shake on X, and then by half the screen size, so the camera position lands
                // at the screen centre; FrontToBack sorting uses the layer depths passed by each
                // draw.
                spriteBatch.Begin(SpriteSortMode.FrontToBack,
                                  BlendState.AlphaBlend,
                                  SamplerState.PointClamp,
                                  DepthStencilState.None,
                                  RasterizerState.CullCounterClockwise,
                                  null,
                                  Matrix.CreateTranslation(new Vector3(-(int)Level.LevelCamera.CurrentPosition.X + shakeJitter, -(int)Level.LevelCamera.CurrentPosition.Y, 0)) *
                                  Matrix.CreateRotationZ(0) * Matrix.CreateScale(new Vector3(1, 1, 0)) *
                                  Matrix.CreateTranslation(new Vector3(ProjectCrimsonNinja.ScreenWidth/2, ProjectCrimsonNinja.ScreenHeight/2, 0)));
                currentLevel.Draw(spriteBatch, gameTime);
            }
            else
            {
                // An empty Begin keeps the shared End below paired.
                spriteBatch.Begin();
                GraphicsDevice.Clear(Color.Black);
            }
            
            spriteBatch.End();

            if (currentLevel != null)
            {
                // The HUD uses a second batch with no transform, so it draws in screen coordinates
                // on top of the level.
                spriteBatch.Begin();
                currentLevel.DrawHud(spriteBatch, gameTime);
                spriteBatch.End();
            }

        }

        /// <summary>
        /// Ctrl with NumPad0 to NumPad5 picks the level; NumPad keys alone pick the chapter, and if
        /// several are held the highest wins, since later checks overwrite. Enter (edge only)
        /// queues the load.
        /// </summary>
        public void Cheats()
        {
            if (InputHandler.IsKeyDown(Keys.NumPad0) && InputHandler.IsKeyDown(Keys.LeftControl))
            {
                LevelCount = 0;
            }
            else if (InputHandler.IsKeyDown(Keys.NumPad1) && InputHandler.IsKeyDown(Keys.LeftControl))
            {
                LevelCount = 1;
            }
            else if (InputHandler.IsKeyDown(Keys.NumPad2) && InputHandler.IsKeyDown(Keys.LeftControl))
            {
                LevelCount = 2;
            }
            else if (InputHandler.IsKeyDown(Keys.NumPad3) && InputHandler.IsKeyDown(Keys.LeftControl))
            {
                LevelCount = 3;
            }
            else if (InputHandler.IsKeyDown(Keys.NumPad4) && InputHandler.IsKeyDown(Keys.LeftControl))
            {
                LevelCount = 4;
            }
            else if (InputHandler.IsKeyDown(Keys.NumPad5) && InputHandler.IsKeyDown(Keys.LeftControl))
            {
                LevelCount = 5;
            }
            else
            {
                if (InputHandler.IsKeyDown(Keys.NumPad0))
                {
                    ChapterCount = 0;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad1))
                {
                    ChapterCount = 1;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad2))
                {
                    ChapterCount = 2;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad3))
                {
                    ChapterCount = 3;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad4))
                {
                    ChapterCount = 4;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad5))
                {
                    ChapterCount = 5;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad6))
                {
                    ChapterCount = 6;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad7))
                {
                    ChapterCount = 7;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad8))
                {
                    ChapterCount = 8;
                }
                if (InputHandler.IsKeyDown(Keys.NumPad9))
                {
                    ChapterCount = 9;
                }
            }

            if (InputHandler.IsKeyDownAndLastFrameNot(Keys.Enter))
            {
                SetupLoad = true;
            }
        }

        public void Pause()
        {
        }

        public void LoadLevel()
        {
            // Progress is recorded and saved before the Level is constructed, so the save reflects
            // the level being entered.
            SaveHandler.GameSaveData.LastLevel = LevelCount;
            SaveHandler.GameSaveData.LastChapter = ChapterCount;
            SaveHandler.GameSaveData.ImprintLevel(LevelCount, ChapterCount);
            SaveHandler.Save();
            if (currentLevel != null)
            {
                currentLevel = null;
            }
            currentLevel = new Level(LevelCount, ChapterCount, this);
        }

        public void ExitToMenu()
        {
            Game.GivePriorityTo("MenuHandler");
        }

        /// <summary>
        /// A request while a shake is running is ignored; intensity is the pixel offset and time is
        /// in seconds.
        /// </summary>
        public void ShakeScreen(double time, int intensity)
        {
            if (!shakingScreen)
            {
                shakeJitter = intensity;
                totalShakeTime = time;
                shakingScreen = true;
            }
        }

        private void ShakeingScreen(GameTime gameTime)
        {
            // The offset flips sign every update, so with intensity 4 and time 0.5 the view
            // alternates +4 and -4 pixels for about half a second before returning to 0.
            shakeJitter = -shakeJitter;
            currentShakeTime += gameTime.ElapsedGameTime.TotalSeconds;
            if (currentShakeTime >= totalShakeTime)
            {
                currentShakeTime = 0;
                shakingScreen = false;
                shakeJitter = 0;
            }
        }
    }
}
