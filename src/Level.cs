/*
 * Builds one playable stage from Ogmo level content and runs it each frame. The constructor finds
 * a level file that exists and creates the collision engine and then the tile manager, during
 * whose construction SetPlayerOne must run. It then creates the camera that follows the player and
 * picks effects, a boss and music from the level and chapter numbers. Update either holds the
 * whole stage on a caption or advances the camera, actors, tiles, collisions and effects in that
 * order. Draw renders the world and DrawHud the captions and title bar. The camera and sync
 * counter are static, so each new Level replaces or resets them for every reader.
 */
using System;
using System.Collections.Generic;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using OgmoXNA;
using OgmoXNA.Layers;
using OgmoXNA.Values;
using static ProjectCrimsonNinja.Tools;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// The main level class.
    /// </summary>
    class Level
    {
        /// <summary>
        /// Screen size used to lay out the caption box in DrawCaptions.
        /// </summary>
        public const int Width = 1280;
        public const int Height = 720;

        //Engine Components are one time use deals for the most part.
        private CollisionEngine collisionEngine;
        private List<BaseActor> currentActorList;
        private TileManager tileManager;
        private LevelHandler handler;
        /// <summary>
        /// Static, so other classes such as Projectile can reach the camera through
        /// Level.LevelCamera; each constructed Level replaces it.
        /// </summary>
        private static Camera levelCamera;

        private PlayerActor playerOne;

        //When set, only the collisions in the scene are drawn.
        private bool collisionData;

        //Check point for each chapter.
        public Vector2 ChapterCheckpoint;
        //Check point for each screen.
        public Vector2 CurrentCheckpoint;

        //Different types of levels have different effects
        private LevelType levelType;

        //The clouds which appear in City-level maps.
        private CloudEffect clouds;

        //The wind which appears in Jungle-level maps.
        private WindEffect windEffect;

        //The rising tide
        private CaveFloodEffect caveFloodEffect;

        public bool LevelComplete { get; set; }
        public bool ActComplete { get; set; }

        public static Camera LevelCamera
        {
            get { return levelCamera; }
        }

        public CollisionEngine CollisionEngine { get { return collisionEngine; } }
        public TileManager TileManager { get { return tileManager; } }
        public LevelHandler Handler { get { return handler; } }
        public ContentManager ContentManager { get { return handler.Game.Content; } }

        #region Actors and other related things
        public PlayerActor PlayerOne { get { return playerOne; } }
        #endregion

        //A global counter which each level can rely on for different kinds of calculations.
        private static int worldSyncCounter;
        /// <summary>
        /// Static and shared across levels; the constructor and ResetStuff set it back to zero, and
        /// UpdateLevel advances it once per update.
        /// </summary>
        public static int WorldSyncCounter { get { return worldSyncCounter; } }

        //Some background colors are black
        public bool BlackBackground = false;

        //Sequence for displaying the current level name
        private bool introDisplayingLevelName;
        /// <summary>
        /// Counts DrawHud calls while the title bar is shown; the title hides after 180 of them.
        /// </summary>
        private int introDisplayCounter;
        private String introLevelName;

        //True if the collectible of this level has already been collected
        public bool IsCoinCollected;

        //Captions list
        private List<Caption> captionList;

        //Countdown timer before captions start to display
        private Timer waitForCaption;

        //Timer for the caption flicker
        private Timer captionBoxButtonFlicker;

        //TIMEKEEPER
        public double TimeCounter;

        /// <summary>
        /// One caption: a portrait name looked up under assets/menus in lowercase, plus the text
        /// drawn beside it.
        /// </summary>
        public class Caption
        {
            public string captionImageLocation;
            public string captionText;

            public Caption() { }

            public Caption(String imageloc, String text)
            {
                captionImageLocation = imageloc;
                captionText = text;
            }
        }

        /// <summary>
        /// Stays null except on the six boss stages picked in the constructor; when set, it also
        /// selects the boss music and is reset on player death.
        /// </summary>
        private BaseBossActor boss;

        public Level(int level, int chapter, LevelHandler handler)
        {
            this.handler = handler;

            // Looked up with the requested numbers, before the fallback loop below may change
            // them.
            IsCoinCollected = SaveHandler.GameSaveData.ContainsCollectible(level, chapter);

            currentActorList = new List<BaseActor>();
            captionList = new List<Caption>();

            waitForCaption = new Timer(.10f);
            captionBoxButtonFlicker = new Timer(.4f);

            OgmoLevel ogmoLevel = null;

            int levelc = level;
            int chapterc = chapter;
            // Fallback order: each miss steps the chapter down by one, and a chapter below zero
            // wraps to chapter 10 of the previous level. For example, a missing 2-1 tries
            // 2-0, then 1-10, then 1-9. The loop only stops once a load succeeds.
            do
            {
                try
                {
                    ogmoLevel = ContentManager.Load<OgmoLevel>("levels/level-" + levelc + "-" + chapterc);
                }
                catch (ContentLoadException)
                {
                    chapterc--;
                    if (chapterc < 0)
                    {
                        chapterc = 10;
                        levelc--;
                    }
                }
            } while (ogmoLevel == null);
            // From here on, level and chapter name the file that actually loaded, and every later
            // choice uses them.
            level = levelc;
            chapter = chapterc;

            // Stored statically as zero-based numbers for DrawHud and UpdateLevel to read.
            LevelHandler.LevelCount = level;
            LevelHandler.ChapterCount = chapter;

            // Starts the track indexed by level; boss and finale stages override it further down.
            AudioHandler.PlayImmediately(level);

            OgmoGridLayer collisionLayer = ogmoLevel.GetLayer<OgmoGridLayer>("CollisionGrid");
            int[,] grid = collisionLayer.RawData;
            // The grid is indexed by column, then row, so dimension 1 gives the row count for
            // height and dimension 0 the column count for width, each scaled to pixels by the tile
            // size.
            TileManager.LevelGridHeight = grid.GetLength(1) * Tile.Height;
            TileManager.LevelGridWidth = grid.GetLength(0) * Tile.Width;

            collisionEngine = new CollisionEngine(handler);
            tileManager = new TileManager(this, ogmoLevel);
            // playerOne is assigned only through SetPlayerOne, so that call must have happened
            // while the tile manager was built; otherwise reading playerOne.Body throws here.
            levelCamera = new Camera(playerOne.Body);

            // Initializes each object tile's linked actor once the engines and camera exist; empty
            // grid cells are null and are skipped.
            foreach (ObjectTile ot in TileManager.ObjectTileGrid)
            {
                if (ot != null)
                {
                    ot.LinkedActor.Initialize();
                }
            }

            // If reading LevelName throws NullReferenceException, the title falls back to Default;
            // the FloodSequence and BlackBackground reads below have no such guard.
            try
            {
                introLevelName = ogmoLevel.GetValue<OgmoStringValue>("LevelName").Value;
            }
            catch (NullReferenceException)
            {
                introLevelName = "Default";
            }
            introDisplayingLevelName = true;

            // The level index maps straight onto LevelType, so 0 is City and 1 is Jungle; only
            // those two types get an effect here.
            levelType = (LevelType)level;

            switch (levelType)
            {
                case LevelType.City:
                    clouds = new CloudEffect(this);
                    break;
                case LevelType.Jungle:
                    windEffect = new WindEffect(this);
                    break;
            }
            // Flooding comes from the level file rather than the type; the water starts at the
            // player's X and half a screen below the bottom of the grid.
            if(ogmoLevel.GetValue<OgmoBooleanValue>("FloodSequence").Value)
            {
                caveFloodEffect = new CaveFloodEffect(this, new Vector2(playerOne.Body.Position.X, TileManager.LevelGridHeight + ProjectCrimsonNinja.ScreenHeight / 2));
            }

            if (ogmoLevel.GetValue<OgmoBooleanValue>("BlackBackground").Value)
            {
                BlackBackground = true;
            }

            // Restarted for each level because the static counter would otherwise carry over from
            // the last one.
            worldSyncCounter = 0;

            //If level is a boss level.
            if (level == 0 && chapter == 4)
            {
                // Numbers are zero-based, so this is the stage shown as 1-5; the last argument
                // tells this squid apart from the one on 5-9.
                boss = new BossSquid(this, new Vector2(1200, 320), 1);
            }
            if (level == 1 && chapter == 6)
            {
                boss = new BossMoth(this, new Vector2(1200, 320));
            }
            if (level == 2 && chapter == 7)
            {
                boss = new BossEye(this, new Vector2(600, 320));
            }
            if (level == 3 && chapter == 7)
            {
                boss = new BossShip(this, new Vector2(600, 320));
            }
            if (level == 4 && chapter == 8)
            {
                boss = new BossSquid(this, new Vector2(1200, 320), 2);
            }
            if (level == 5 && chapter == 8)
            {
                // Stage 6-9; unlike most bosses here, the demon starts near the left edge at X
                // 120.
                boss = new BossDemon(this, new Vector2(120, 320));
            }

            if (boss != null)
            {
                // Boss music overrides the level track: levels 0, 1, 2 and 4 share track 6, while
                // levels 3 and 5 get tracks 8 and 9.
                if (level <= 2 || level == 4) { AudioHandler.PlayImmediately(6); }
                if (level == 3) { AudioHandler.PlayImmediately(8); }
                if (level == 5) { AudioHandler.PlayImmediately(9); }
            }

            // Stage 6-10 has no boss but has its own track; UpdateLevel also treats player death
            // here as completing the level.
            if (level == 5 && chapter == 9)
            {
                AudioHandler.PlayImmediately(10);
            }
        }

        public void Update(GameTime gameTime)
        {
            // While captions are queued and the wait has passed, the stage is frozen: only caption
            // input is read, and UpdateLevel, including TimeCounter, does not run.
            if(captionList.Count != 0 && waitForCaption.Bool)
            {
                HandleCaptions();
                return;
            }

            UpdateLevel(gameTime);
        }

        private void UpdateLevel(GameTime gameTime)
        {
            // Counts updates, not seconds.
            TimeCounter++;
            // On the final stage, 6-10, dying marks the level complete and skips the rest of this
            // update.
            if(playerOne.Dead)
            {
                if(LevelHandler.LevelCount == 5 && LevelHandler.ChapterCount == 9)
                {
                    LevelComplete = true;
                    return;
                }
            }

            //Wait before captions appear.
            if (!waitForCaption.Bool)
            {
                // Once the .10 timer fires, Bool latches true and stays that way, which lets
                // Update start showing captions.
                if (waitForCaption.UpdateTimerAndCheck(gameTime))
                {
                    waitForCaption.Bool = true;
                }
            }

            worldSyncCounter++;
            // Wraps to zero on reaching int.MaxValue, so the counter stays non-negative and the
            // increment never overflows.
            if (worldSyncCounter == int.MaxValue)
            {
                worldSyncCounter = 0;
            }
            levelCamera.Update(gameTime);

            // Count is read on every pass, so an actor added during an update is also updated in
            // the same frame.
            for (int i = 0; i < currentActorList.Count; i++)
            {
                currentActorList[i].Update(gameTime);
            }

            // Tiles and collisions update after every actor has moved, and level effects come
            // last.
            tileManager.Update(gameTime);
            collisionEngine.Update(gameTime);

            //Level effects.
            if (clouds != null) clouds.Update(gameTime);
            if (windEffect != null) windEffect.Update();
            if (caveFloodEffect != null) caveFloodEffect.Update();
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Always drawn; when collisionData is set, nothing else in the scene is drawn.
            collisionEngine.Draw(spriteBatch, collisionData);

            if (!collisionData)
            {
                //Draws the moveable actors in top of tiles
                for (int i = 0; i < currentActorList.Count; i++)
                {
                    // Non-static bodies are drawn first, then static enemies; static actors that
                    // are not enemies are not drawn by this method.
                    if (!currentActorList[i].Body.IsStatic)
                    {
                        currentActorList[i].Draw(spriteBatch, gameTime);
                    }
                }

                //Draws the static enemies on top of them.
                for (int i = 0; i < currentActorList.Count; i++)
                {
                    if (currentActorList[i] is BaseEnemyActor && currentActorList[i].Body.IsStatic)
                    {
                        currentActorList[i].Draw(spriteBatch, gameTime);
                    }
                }

                tileManager.Draw(spriteBatch, gameTime);

                //Level effects
                if (clouds != null) clouds.Draw(spriteBatch);
                if (windEffect != null) windEffect.Draw(spriteBatch);
                if (caveFloodEffect != null) caveFloodEffect.Draw(spriteBatch);
            }
        }

        private void Cheats()
        {
            if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.Start))
            {
                collisionData = !collisionData;
            }
            if (InputHandler.IsKeyDownAndLastFrameNot(Keys.K))
            {
                LevelComplete = true;
            }
            if (InputHandler.IsKeyDownAndLastFrameNot(Keys.L))
            {
                ActComplete = true;
            }
            if (InputHandler.IsKeyDownAndLastFrameNot(Keys.P))
            {
                IsCoinCollected = true;
                LevelComplete = true;
            }
        }

        public void DrawHud(SpriteBatch spriteBatch, GameTime gameTime)
        {
            //Displaying the captions.
            if (captionList.Count != 0)
            {
                DrawCaptions(spriteBatch, gameTime);
            }

            if (introDisplayingLevelName)
            {
                // A black strip 30 pixels tall across the top of the screen holds the level title.
                Rectangle titleBar = new Rectangle(0, 0, ProjectCrimsonNinja.ScreenWidth, 30);
                SpriteFont sfont = ContentManager.Load<SpriteFont>("fonts/TextFont");
                // Zero-based counts are shown one-based. The additions run left to right before
                // meeting a string, so level 0, chapter 3 named Docks reads 1-4: Docks.
                String text = LevelHandler.LevelCount + 1 + "-" + (LevelHandler.ChapterCount + 1) + ": " + introLevelName;
                Vector2 origin = sfont.MeasureString(text) / 2;
                // The origin is truncated to whole pixels so the centred text lands on pixel
                // boundaries.
                origin = new Vector2((int)origin.X, (int)origin.Y);

                // Uses the collision texture as a fill, tinted black, at depth .99, just beneath
                // the title text at 1.
                spriteBatch.Draw(handler.Game.Content.Load<Texture2D>("assets/etc/collision"), titleBar, titleBar, Color.Black, 0, Vector2.Zero, SpriteEffects.None, .99f);
                spriteBatch.DrawString(sfont, text, new Vector2(titleBar.Center.X, titleBar.Center.Y), Color.White, 0, origin, 1, SpriteEffects.None, 1f);

                introDisplayCounter++;
                // After 180 DrawHud calls the title is hidden and the counter is rearmed.
                if (introDisplayCounter >= 180)
                {
                    introDisplayCounter = 0;
                    introDisplayingLevelName = false;
                }
            }
        }

        #region Functionality
        public void AddActor(BaseActor actor)
        {
            currentActorList.Add(actor);
        }
        public void RemoveActor(BaseActor actor)
        {
            currentActorList.Remove(actor);
        }
        /// <summary>
        /// Must run before the Level constructor builds the camera, which reads playerOne.Body.
        /// </summary>
        public void SetPlayerOne(PlayerActor actor)
        {
            playerOne = actor;
        }
        #endregion

        /// <summary>
        /// Used whenever player dies.
        /// </summary>
        public void ResetStuff()
        {
            //Reset some effects
            if (windEffect != null) windEffect.Reset();
            if (caveFloodEffect != null) caveFloodEffect.Reset();
            // The boss is reset along with the effects; clouds get no reset here.
            if (boss != null) boss.Reset();

            // Restarts the shared counter from zero, as on level load.
            worldSyncCounter = 0;
            TileManager.ResetTiles();
            CollisionEngine.ResetGravity();
        }

        #region Level Exclusive Stuff
        public void WipeEnemies()
        {
            for(int i = 0; i < currentActorList.Count; i++)
            {
                if(currentActorList[i] is BaseEnemyActor)
                {
                    // Stepping i back after RemoveAt revisits the slot the next element shifted
                    // into. For example, with enemy, enemy, player, both enemies are removed and
                    // the player stays.
                    currentActorList.RemoveAt(i);
                    i--;
                }
            }
        }
        #endregion

        #region Captions
        public void AddCaption(Caption caption)
        {
            // Captions are dropped when they are added if dialogue is disabled in the save data,
            // so nothing pauses the stage.
            if (!SaveHandler.GameSaveData.dialogueDisabled)
            {
                captionList.Add(caption);
            }
        }
        private void HandleCaptions()
        {
            // B removes only the front caption, so queued captions show one at a time in the order
            // added; the stage resumes once the list is empty.
            if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.B))
            {
                captionList.RemoveAt(0);
            }
        }
        private void DrawCaptions(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Each time the .4 timer fires, the box texture swaps between its two versions, making
            // the box flicker.
            if(captionBoxButtonFlicker.UpdateTimerAndCheck(gameTime))
            {
                captionBoxButtonFlicker.Bool = !captionBoxButtonFlicker.Bool;
            }

            // Only the front caption is drawn; its image name is lowercased before the lookup.
            Texture2D image = ContentManager.Load<Texture2D>("assets/menus/" + captionList[0].captionImageLocation.ToLower());
            Texture2D box = captionBoxButtonFlicker.Bool
                ? ContentManager.Load<Texture2D>("assets/menus/dialogbox")
                : ContentManager.Load<Texture2D>("assets/menus/dialogbox_2");
            Vector2 boxDimen = new Vector2(box.Width, box.Height);
            // The origin is the box centre, and that centre sits half a box above mid-screen. The
            // box therefore runs from Height/2 minus its height down to exactly Height/2, centred
            // horizontally.
            spriteBatch.Draw(
                box, 
                new Vector2(Width / 2, Height / 2 - boxDimen.Y / 2), 
                null, 
                Color.White, 
                0, 
                boxDimen / 2, 
                1, 
                SpriteEffects.None, 
                .99f
            );

            SpriteFont font = ContentManager.Load<SpriteFont>("fonts/TextFont");
            // The text uses a fixed X of 340 and a Y derived only from the box height, not from
            // where the box was placed.
            Vector2 textPoint = new Vector2(340, (boxDimen.Y / 2) - 80);
            spriteBatch.DrawString(font, captionList[0].captionText, textPoint, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

            // The portrait sits at a fixed spot near the top-left corner, at the same depth as the
            // text.
            spriteBatch.Draw(
                image,
                new Vector2(35, 70),
                null,
                Color.White,
                0,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                1
                );
        }
        #endregion

        /// <summary>
        /// The order must follow the level numbers, because the constructor casts the level index
        /// straight to this type.
        /// </summary>
        enum LevelType
        {
            City,
            Jungle,
            Caves,
            Industrial,
            Space,
            Demon
        }
    }
}
