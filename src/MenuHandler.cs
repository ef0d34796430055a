/*
 * Runs the game's front-end menus: a logo and press-start sequence, a main menu and a pause menu,
 * each built as a tree of nested Menu objects whose options run actions when chosen.
 * MenuHandler.Update and Draw pick one root menu from the static flags GameHasBegun and
 * GameInProgress. While a menu's onLowerMenu is set, it passes updates and draws on to its
 * nextMenu, so only the deepest open menu reads input and draws. Options change shared state in
 * SaveHandler, AudioHandler and LevelHandler, and set GoToGame so the next update hands priority
 * to the level component. BuildMenu must run before the first Update or Draw, because both use the
 * menus it creates.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using static ProjectCrimsonNinja.Tools;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using EasyStorage;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// Engine component registered under the name "MenuHandler". Game.GivePriorityTo switches
    /// between it and "LevelHandler".
    /// </summary>
    public class MenuHandler : EngineComponent
    {
        /// <summary>
        /// False while the logo and press-start chain is shown. PressStartMenu sets it true once a
        /// save is loaded. Pressing B on the menu tagged "MainMenu" sets it back to false, which
        /// returns the handler to the logo chain branch.
        /// </summary>
        public static bool GameHasBegun { get; set; }
        private ContentManager ContentManager { get { return Game.Content; } }
        /// <summary>
        /// Covers the whole screen from the origin. DrawMenuBackground centres the background on
        /// this rectangle's centre.
        /// </summary>
        public static Rectangle ScreenRectangle = new Rectangle(0, 0, ProjectCrimsonNinja.ScreenWidth, ProjectCrimsonNinja.ScreenHeight);
        /// <summary>
        /// Region menus lay their text out in: x from 580 to 1210, y from 88 to 368, centre (895,
        /// 228). Draw code places strings at offsets from its edges and centre.
        /// </summary>
        public static Rectangle TextRectangle = new Rectangle(580, 88, 630, 280);

        /// <summary>
        /// Static, so option classes can set it directly. True selects the pause menu and false the
        /// main menu once GameHasBegun is true. LoadLevelOption and ContinueGameOption set it, and
        /// ResetMainMenu clears it.
        /// </summary>
        public static bool GameInProgress;
        /// <summary>
        /// Request to leave the menus. Update acts on it and clears it on the next frame, and Draw
        /// skips drawing menus while it is set.
        /// </summary>
        public bool GoToGame;
        /// <summary>
        /// Set by ScreenSizeMenu while it has taken control of the title-safe ratio. ScreenSizeMenu
        /// draws yellow screen-edge markers while it is set.
        /// </summary>
        public bool changingDisplay;

        Menu mainMenu;
        Menu pauseMenu;
        Menu logoMenu;

        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        SpriteFont bigSpriteFont;

        Texture2D backgroundTex_1;
        Texture2D backgroundTex_2;

        /// <summary>
        /// Fires every 0.3 seconds. DrawMenuBackground flips its Bool each time, which alternates
        /// the two background textures.
        /// </summary>
        Tools.Timer backgroundSwitchTimer;
        public MenuHandler(Game game)
            : base(game, "MenuHandler")
        {
            backgroundSwitchTimer = new Tools.Timer(0.3f);
        }
        public override void Update(GameTime gameTime)
        {
            // The handoff happens before any menu is updated on this frame. The flag is cleared
            // straight after, so priority is given to LevelHandler once per request and not on
            // every frame.
            if (GoToGame)
            {
                Game.GivePriorityTo("LevelHandler");
                GoToGame = false;
            }
            else
            {
                // Three mutually exclusive states drive which root menu gets input. The logo chain
                // comes before the game has begun, the main menu when no game is in progress, and
                // the pause menu otherwise.
                if (!GameHasBegun)
                {
                    logoMenu.Update(gameTime);
                }
                else if (!GameInProgress)
                {
                    // Option state is refreshed before the menu's own Update, so lock state and
                    // labels match the current save when input is handled.
                    TraverseMenu(mainMenu);
                    // Track 9 is started only when another track is playing. Starting it on every
                    // frame would restart it without end.
                    if (AudioHandler.CurrentBGTrack != 9)
                    { AudioHandler.PlayImmediately(9); }
                    mainMenu.Update(gameTime);
                }
                else
                {
                    TraverseMenu(pauseMenu);
                    pauseMenu.Update(gameTime);
                }
            }
        }
        /// <summary>
        /// Calls Update on every option of the given menu so that labels and lock flags reflect the
        /// current save data.
        /// </summary>
        private void TraverseMenu(Menu menu)
        {
            foreach (Option option in menu.optionList)
            {
                option.Update();
            }
            if (menu.previousMenu != null)
            {
                TraverseMenu(menu);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // All menu drawing goes to the shared final render target and not directly to the back
            // buffer.
            Game.GraphicsDevice.SetRenderTarget(FinalRenderHandler.Target);
            // With FrontToBack sorting, sprites with a lower layer depth are drawn first. The
            // background at depth 0.9 therefore ends up under menu text drawn at 1.0, even though
            // it is queued after the menus.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null);
            // On the frame a handoff to the game is pending, only the background is drawn.
            if (!GoToGame)
            {
                if (!GameHasBegun)
                {
                    logoMenu.Draw(spriteBatch, spriteFont);
                }
                else if (!GameInProgress)
                {
                    mainMenu.Draw(spriteBatch, spriteFont);
                }
                else
                {
                    pauseMenu.Draw(spriteBatch, spriteFont);
                }
            }
            // Runs on every Draw, so the background timer advances even on frames where no menu is
            // drawn.
            DrawMenuBackground(gameTime);
            spriteBatch.End();
        }
        private void DrawMenuBackground(GameTime gameTime)
        {
            // The timer is advanced by draw time and not update time. The background therefore
            // flips at the draw rate of 0.3 seconds per switch.
            if (backgroundSwitchTimer.UpdateTimerAndCheck(gameTime))
            {
                backgroundSwitchTimer.Bool = !backgroundSwitchTimer.Bool;
            }
            Texture2D bgImage = null;
            if (backgroundSwitchTimer.Bool)
            {
                bgImage = backgroundTex_1;
            }
            else
            {
                bgImage = backgroundTex_2;
            }
            // The origin is half of backgroundTex_1's size for whichever texture is chosen. This
            // centres the image on the screen centre when both textures share those dimensions.
            // Depth 0.9 keeps it behind text at 1.0.
            spriteBatch.Draw(bgImage, new Vector2(ScreenRectangle.Center.X, ScreenRectangle.Center.Y), null, Color.White, 0f, new Vector2(backgroundTex_1.Width, backgroundTex_1.Height) / 2, 1f, SpriteEffects.None, .9f);
        }
        public override void Initialize()
        {
            // The menus are built during Initialize. BuildMenu loads the logo textures through the
            // content manager when no save is loaded yet.
            BuildMenu();
        }


        /// <summary>
        /// Builds the whole menu graph. levelMenu, medalStatisticsMenu and optionsMenu are single
        /// instances shared by the main and pause menus. LoadMenuOption rewrites a submenu's
        /// previousMenu each time it is opened, so Back returns to whichever parent opened it.
        /// DeleteDataOption calls this again, which replaces every menu with a fresh instance built
        /// from the reset save.
        /// </summary>
        public void BuildMenu()
        {
            //Main Menu
            mainMenu = new Menu(this);
            mainMenu.Tag = "MainMenu";
            // Loads level 0, chapter 0, the one entry LoadLevelOption.UnlockCondition always
            // allows, so this option is never locked.
            mainMenu.AddOption(new LoadLevelOption("Start Game", "Start From 1-1", mainMenu, 0, 0));
            // Shows lockedText "Continue" while no progress is saved. It unlocks once the save's
            // last level or chapter is non-zero.
            mainMenu.AddOption(new ContinueGameOption("Continue", "Continue From ", mainMenu));
            Menu levelMenu = new LevelMenu(this);
            mainMenu.AddOption(new LoadMenuOption("Level Select", mainMenu, "Select Level", levelMenu));
            Menu medalStatisticsMenu = new MedalStatisticsMenu(this);
            mainMenu.AddOption(new LoadMenuOption("Checklist", mainMenu, "View Accomplishments", medalStatisticsMenu));
            // MedalStatisticsMenu overrides DrawHelper and does not list its options. This Back
            // option is still what the A button selects, because the menu's selection index stays
            // at 0.
            medalStatisticsMenu.AddOption(new BackOption(medalStatisticsMenu));
            Menu optionsMenu = new Menu(this);
            // The size menu draws no background box or cursor and takes over up/down input to
            // change the title-safe ratio.
            Menu screenSizeMenu = new ScreenSizeMenu(optionsMenu, this);
            screenSizeMenu.disableBackground = true;
            optionsMenu.Tag = "OptionsMenu";
            Menu creditMenu = new CreditMenu(this);
            // Default option 1 puts the cursor on the second option, Back, so a single A press
            // does not delete the save. The name string is drawn as a title above the options.
            Menu deleteDataMenu = new Menu(this, 1, "Really Delete All\nStored Data?");
            deleteDataMenu.AddOption(new DeleteDataOption(deleteDataMenu));
            deleteDataMenu.AddOption(new BackOption(deleteDataMenu));
            creditMenu.AddOption(new BackOption(creditMenu));
            // Options is added after Checklist, so the main menu order ends up as Start Game,
            // Continue, Level Select, Checklist, Options and Quit.
            mainMenu.AddOption(new LoadMenuOption("Options", mainMenu, "Customize Options", optionsMenu));
            optionsMenu.AddOption(new LoadMenuOption("Resize Screen", optionsMenu, "Customize Screen Size", screenSizeMenu));
            optionsMenu.AddOption(new ToggleMusicOption(optionsMenu));
            optionsMenu.AddOption(new ToggleSoundEffectsOption(optionsMenu));
            optionsMenu.AddOption(new ToggleDeadzoneOption(optionsMenu));
            optionsMenu.AddOption(new ToggleDialogueOption(optionsMenu));
            optionsMenu.AddOption(new LoadCredits(optionsMenu));
            optionsMenu.AddOption(new LoadMenuOption("Delete All Data", optionsMenu, "Delete Save", deleteDataMenu));
            optionsMenu.AddOption(new BackOption(optionsMenu));

            // Name "NULL" means DrawHelper draws no title. Default option 1 starts the cursor on
            // Back, as in the delete confirmation.
            Menu returnToMenuConfirm = new Menu(this, 1, "NULL");
            returnToMenuConfirm.AddOption(new ReturnToMainMenuOption(returnToMenuConfirm));
            returnToMenuConfirm.AddOption(new BackOption(returnToMenuConfirm));

            pauseMenu = new Menu(this);
            pauseMenu.AddOption(new ReturnToGameOption(pauseMenu));
            // Same LevelMenu instance as the main menu's. Opening it from here makes pauseMenu its
            // previousMenu.
            pauseMenu.AddOption(new LoadMenuOption("Level Select", pauseMenu, "Select Level", levelMenu));
            pauseMenu.AddOption(new LoadMenuOption("Checklist", pauseMenu, "View Accomplishments", medalStatisticsMenu));
            pauseMenu.AddOption(new LoadMenuOption("Options", pauseMenu, "Customize Options", optionsMenu));
            pauseMenu.AddOption(new LoadMenuOption("Main Menu", pauseMenu, "Return to Main Menu", returnToMenuConfirm));
            Menu returnToDashConfirm = new Menu(this, 1, "NULL");
            returnToDashConfirm.AddOption(new ReturnToDashboardOption(returnToDashConfirm));
            returnToDashConfirm.AddOption(new BackOption(returnToDashConfirm));
            // Quit opens a confirmation whose first option saves and exits. Back is the default
            // selection.
            mainMenu.AddOption(new LoadMenuOption("Quit", mainMenu, "Quit Game", returnToDashConfirm));

            // The logo chain is only built while no save is loaded. It shows the logo image for 4
            // seconds and then moves on to the two-frame press-start screen.
            if (!SaveHandler.Loaded)
            {
                logoMenu = new ImageMenu(this, ContentManager.Load<Texture2D>("assets/menus/logo"), 4f);
                logoMenu.nextMenu = new PressStartMenu(this, ContentManager.Load<Texture2D>("assets/menus/title1"), ContentManager.Load<Texture2D>("assets/menus/title2"));
            }
        }

        public override void LoadContent()
        {
            // One SpriteBatch is reused for every menu draw. It is created here, so LoadContent
            // must run before Draw.
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            spriteFont = Game.Content.Load<SpriteFont>("Fonts/NormalFont");
            bigSpriteFont = Game.Content.Load<SpriteFont>("Fonts/BigFont");

            backgroundTex_1 = Game.Content.Load<Texture2D>("assets/menus/mainmenu_1");
            backgroundTex_2 = Game.Content.Load<Texture2D>("assets/menus/mainmenu_2");
        }

        /// <summary>
        /// Draws text centred on position by using half its size as origin, and returns the size.
        /// The size is truncated to whole pixels before use, so a measured 101.6 × 23.4 becomes 101
        /// × 23 with origin (50.5, 11.5).
        /// </summary>
        public static Vector2 DrawStringHelper(String text, SpriteBatch spriteBatch, SpriteFont spriteFont, Vector2 position, bool verticalOffset)
        {
            Vector2 measure = spriteFont.MeasureString(text);
            measure = new Vector2((int)measure.X, (int)measure.Y);
            // With verticalOffset the text moves down by half its height, so position marks the
            // top-centre of the text and not its centre.
            spriteBatch.DrawString(spriteFont, text, (verticalOffset ? new Vector2(position.X, position.Y + measure.Y / 2) : position), Color.White, 0f, measure / 2, 1f, SpriteEffects.None, 1.0f);
            return measure;
        }
        /// <summary>
        /// Same as the first overload, but in a chosen colour and with the measured size used as
        /// is, fractions included.
        /// </summary>
        public static Vector2 DrawStringHelper(String text, SpriteBatch spriteBatch, SpriteFont spriteFont, Vector2 position, bool verticalOffset, Color color)
        {
            Vector2 measure = spriteFont.MeasureString(text);
            spriteBatch.DrawString(spriteFont, text, (verticalOffset ? new Vector2(position.X, position.Y + measure.Y / 2) : position), color, 0f, measure / 2, 1f, SpriteEffects.None, 1.0f);
            return measure;
        }

        /// <summary>
        /// Leaves the game-in-progress state, so Update and Draw switch from the pause menu to the
        /// main menu. It also closes any open submenu of the main menu and puts its cursor on Start
        /// Game at index 0.
        /// </summary>
        public void ResetMainMenu()
        {
            GameInProgress = false;
            mainMenu.onLowerMenu = false;
            mainMenu.optionSelected = 0;
        }

        /// <summary>
        /// Credits screen that draws only a yellow Back label. Its Back option is added in
        /// BuildMenu, and up/down sounds are off.
        /// </summary>
        class CreditMenu : Menu
        {
            public CreditMenu(MenuHandler handler)
                : base(handler)
            {
                disableUpDownSounds = true;
            }
            public override void GoToPreviousMenu()
            {
                base.GoToPreviousMenu();
            }
            protected override void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                Vector2 measure = spriteFont.MeasureString("Back");
                // Fixed screen position, centred by half the measured size of the label.
                spriteBatch.DrawString(spriteFont, "Back", new Vector2(213,200.5f), Color.Yellow, 0f, measure / 2, 1f, SpriteEffects.None, 1.0f);
                List<String> creditsList = new List<string>();
                creditsList.Add("Credits\nEverything:\nJordan Vale");
                creditsList.Add("\nQA: Sam, Alex,\nRiley, Jordan");
            
                Vector2 offset = Vector2.Zero;
            }
        }

        /// <summary>
        /// Single-message screen with one Back option. Its previousMenu is set to the menu that
        /// opened it, so Back returns there.
        /// </summary>
        class MessageMenu : Menu
        {
            private string text;
            private Vector2 position;
            public MessageMenu(MenuHandler handler, Menu lastMenu, string text, Vector2 position)
                : base(handler)
            {
                // The trial purchase hint is not drawn here. The "MessageMenu" tag also stops
                // Menu.Input from handling the X button on this screen.
                this.disableNag = true;
                this.previousMenu = lastMenu;
                this.text = text;
                this.position = position;
                disableUpDownSounds = true;
                Tag = "MessageMenu";
                AddOption(new BackOption(this));
            }
            protected override void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                // ContentManager caches loaded assets by name, so loading on every draw returns
                // the same font after the first call.
                SpriteFont textFont = handler.Content.Load<SpriteFont>("fonts/TextFont");
                MenuHandler.DrawStringHelper(text, spriteBatch, textFont, position, false);
                // Back is drawn in yellow near the bottom-left of the text region, at (630, 343).
                MenuHandler.DrawStringHelper("Back", spriteBatch, textFont, new Vector2(TextRectangle.Left + 50, TextRectangle.Bottom - 25), false, Color.Yellow);
            }
        }

        /// <summary>
        /// Screen-size adjuster. On entry it records the current title-safe ratio. Up and down step
        /// it by 0.01, X resets it, A keeps the change and B restores the recorded value. It
        /// overrides Input fully, so the base option selection is never used.
        /// </summary>
        class ScreenSizeMenu : Menu
        {
            bool hasControl;
            float oldTitleSafeRatio;

            public ScreenSizeMenu(Menu previousMenu, MenuHandler handler) : base(handler)
            {
                dontDrawCursor = true;
                dontDrawTextBG = true;
                disableNag = true;
                disableUpDownSounds = true;
            }
            public override void Update(GameTime gameTime)
            {

                // Takes control once per visit, and only after a save is loaded, because the ratio
                // lives in the save data. hasControl is cleared on exit, so the next visit records
                // a fresh value.
                if (!hasControl)
                {
                    if (SaveHandler.Loaded)
                    {
                        oldTitleSafeRatio = SaveHandler.GameSaveData.titleSafeRatio;
                        handler.changingDisplay = true;
                        hasControl = true;
                    }
                }
                base.Update(gameTime);
            }
            public override void Input()
            {
                bool quitMenu = false;
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadDown))
                {
                    // The check is made before the change, so the lowest reachable value is just
                    // under 0.8. From 0.80 one press gives 0.79, and the next press is refused.
                    if (SaveHandler.GameSaveData.titleSafeRatio >= 0.8f)
                    {
                        SaveHandler.GameSaveData.titleSafeRatio -= 0.01f;
                    }
                }

                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadUp))
                {
                    // The same applies upwards: from 1.20 one press gives 1.21, after which
                    // increases stop.
                    if (SaveHandler.GameSaveData.titleSafeRatio <= 1.2f)
                    {
                        SaveHandler.GameSaveData.titleSafeRatio += 0.01f;
                    }
                }

                // X, A and B are exclusive on a frame, with X checked first. Reset does not leave
                // the menu.
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.X))
                {
                    SaveHandler.ResetScreenDisplay();
                }
                else if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.A))
                {
                    quitMenu = true;
                }
                else if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.B))
                {
                    // B restores the value recorded when the menu took control, which undoes every
                    // step made during this visit.
                    SaveHandler.GameSaveData.titleSafeRatio = oldTitleSafeRatio;
                    quitMenu = true;
                }

                // Leaving clears the shared changingDisplay flag and hasControl before returning
                // to the options menu.
                if (quitMenu)
                {
                    hasControl = false;
                    handler.changingDisplay = false;
                    GoToPreviousMenu();
                }
            }
            public override void GoToPreviousMenu()
            {
                base.GoToPreviousMenu();
            }
            protected override void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                // While adjusting, yellow border pieces are drawn at the four corners: two
                // textures at (0, 0), (1180/1260, 0), (0, 620/700) and (1180/1260, 620/700).
                if (handler.changingDisplay)
                {
                    Texture2D border = handler.Game.Content.Load<Texture2D>("assets/etc/borderupdown");
                    Texture2D border1 = handler.Game.Content.Load<Texture2D>("assets/etc/borderleftright");

                    spriteBatch.Draw(border, new Vector2(0, 0), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(border1, new Vector2(0, 0), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(border, new Vector2(1260, 0), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(border1, new Vector2(1180, 0), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);

                    spriteBatch.Draw(border, new Vector2(0, 620), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(border1, new Vector2(0, 700), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(border, new Vector2(1260, 620), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(border1, new Vector2(1180, 700), null, Color.Yellow, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                }

                SpriteFont textFont = handler.ContentManager.Load<SpriteFont>("fonts/TextFont");
                // The help text is centred on the text region's centre, (895, 228).
                MenuHandler.DrawStringHelper("X - Reset Screen\nA - Confirm Change\nB - Ignore Change\n" + "Left Stick Up/Down - Increase/Decrease Screen Size", spriteBatch, textFont, new Vector2(TextRectangle.Center.X, TextRectangle.Center.Y), false, Color.Yellow);
                
            }
        }

        /// <summary>
        /// Checklist screen that lists every medal with its description and a locked or unlocked
        /// icon. Navigation falls back to the base Menu behaviour.
        /// </summary>
        class MedalStatisticsMenu : Menu
        {
            public MedalStatisticsMenu(MenuHandler handler)
                : base(handler)
            {
                disableUpDownSounds = true;
            }
            protected override void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                SpriteFont Courier = handler.Content.Load<SpriteFont>("fonts/Courier");
                SpriteFont textFont = handler.Content.Load<SpriteFont>("fonts/TextFont");

                Vector2 measure = spriteFont.MeasureString("Left:\nPrevious Medal\nRight:\nNext Medal");

                measure = textFont.MeasureString("Back");
                // Back label is centred at (625, 348), near the bottom-left of the text region.
                spriteBatch.DrawString(textFont, "Back", new Vector2(TextRectangle.Left + 45, TextRectangle.Bottom - 20), Color.Yellow, 0f, measure / 2, 1f, SpriteEffects.None, 1.0f);
                // 47 equals the number of level entries LevelMenu builds (5+7+8+8+9+10). Below
                // that count of time records, the total clear time is not shown.
                if (SaveHandler.GameSaveData.AmountOfTimeRecords >= 47)
                {
                    String totalTime = "Total Clear Time: " + TimeSpan.FromSeconds(SaveHandler.GameSaveData.ReturnTotalTime()).ToString();
                    measure = Courier.MeasureString(totalTime);
                    // Right-aligned: x = 1210 − width − 5, so the string ends 5 pixels inside the
                    // right edge at y 348.
                    spriteBatch.DrawString(Courier, totalTime, new Vector2((TextRectangle.Right - measure.X -5), TextRectangle.Bottom - 20), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1.0f);
                }
            
                for (int i = 0; i < MedalHandler.medalList.Count; i++)
                {
                    // Rows are 35 pixels apart starting at y 93. PadRight(16) puts each
                    // description at character 16, which lines up as a column when the font is
                    // fixed-width.
                    spriteBatch.DrawString(Courier, MedalHandler.medalList[i].Name.PadRight(16) + MedalHandler.medalList[i].Description, new Vector2(TextRectangle.Right - 625, (TextRectangle.Top + 5) + 35 * i), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1.0f);
                    // The icon sits at x 1190 on the same row, 12 pixels lower than the text, with
                    // origin (16, 16).
                    spriteBatch.Draw(MedalHandler.medalList[i].Unlocked ? handler.Game.Content.Load<Texture2D>("assets/etc/unlocked") : handler.Game.Content.Load<Texture2D>("assets/etc/locked")
                        , new Vector2(TextRectangle.Right - 20, (TextRectangle.Top + 17) + 35 * i), null, Color.White, 0f, new Vector2(16, 16), 1f, SpriteEffects.None, 1.0f);
                }
            }
            public override void Input()
            {
                base.Input();
            }
            public override void GoToPreviousMenu()
            {
                base.GoToPreviousMenu();
            }
        }

        /// <summary>
        /// Level select grid. levelStuff holds one list of LoadLevelOption per act. levelSelected
        /// indexes the outer list and chapterSelected the inner one, and backSelected moves the
        /// cursor onto Back. Input and drawing are handled here and not through optionList.
        /// </summary>
        class LevelMenu : Menu
        {
            /// <summary>
            /// Six inner lists with 5, 7, 8, 8, 9 and 10 entries. Each entry labels itself
            /// "act-chapter" counted from 1 and unlocks from the save.
            /// </summary>
            List<List<LoadLevelOption>> levelStuff;
            int levelSelected;
            int chapterSelected;
            bool backSelected;
            public LevelMenu(MenuHandler handler)
                : base(handler)
            {
                levelStuff = new List<List<LoadLevelOption>>();
                List<LoadLevelOption> firstList = new List<LoadLevelOption>();
                List<LoadLevelOption> secondList = new List<LoadLevelOption>();
                List<LoadLevelOption> thirdList = new List<LoadLevelOption>();
                List<LoadLevelOption> fourthList = new List<LoadLevelOption>();
                List<LoadLevelOption> fifthList = new List<LoadLevelOption>();
                List<LoadLevelOption> sixthList = new List<LoadLevelOption>();
                // Each loop runs from 0 up to and including its bound, so bound 4 gives five
                // entries, 1-1 to 1-5.
                for (int i = 0; i <= 4; i++)
                {
                    firstList.Add(new LoadLevelOption("1-" + (i + 1), "NULL", this, 0, i));
                }
                for (int i = 0; i <= 6; i++)
                {
                    secondList.Add(new LoadLevelOption("2-" + (i + 1), "NULL", this, 1, i));
                }
                for (int i = 0; i <= 7; i++)
                {
                    thirdList.Add(new LoadLevelOption("3-" + (i + 1), "NULL", this, 2, i));
                }
                for (int i = 0; i <= 7; i++)
                {
                    fourthList.Add(new LoadLevelOption("4-" + (i + 1), "NULL", this, 3, i));
                }
                for (int i = 0; i <= 8; i++)
                {
                    fifthList.Add(new LoadLevelOption("5-" + (i + 1), "NULL", this, 4, i));
                }
                for (int i = 0; i <= 9; i++)
                {
                    sixthList.Add(new LoadLevelOption("6-" + (i + 1), "NULL", this, 5, i));
                }
                levelStuff.Add(firstList);
                levelStuff.Add(secondList);
                levelStuff.Add(thirdList);
                levelStuff.Add(fourthList);
                levelStuff.Add(fifthList);
                levelStuff.Add(sixthList);
            }
            /// <summary>
            /// Returning resets the cursor to the first act and chapter, off Back, so the next
            /// visit starts at 1-1.
            /// </summary>
            public override void GoToPreviousMenu()
            {
                base.GoToPreviousMenu();
                backSelected = false;
                levelSelected = 0;
                chapterSelected = 0;
            }
            public override void Input()
            {
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.A))
                {
                    if (backSelected)
                    {
                        GoToPreviousMenu();
                    }
                    else
                    {
                        // Locked entries ignore A. An unlocked entry starts its level and then
                        // this menu steps back to its parent.
                        if (!levelStuff[levelSelected][chapterSelected].locked)
                        {
                            levelStuff[levelSelected][chapterSelected].DoSomething();
                            GoToPreviousMenu();
                        }
                    }
                }
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadDown))
                {
                    // Moving down past the last chapter of the current act puts the cursor on Back
                    // instead of wrapping. Up from Back returns to that same chapter.
                    if (chapterSelected < levelStuff[levelSelected].Count - 1)
                    {
                        chapterSelected++;
                    }
                    else
                    {
                        backSelected = true;
                    }
                }
                else if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadUp))
                {
                    if (backSelected)
                    {
                        backSelected = false;
                    }
                    else
                    {
                        if (chapterSelected > 0)
                        {
                            chapterSelected--;
                        }
                    }
                }
                else if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadLeft))
                {
                    // Changing act keeps the chapter index where the new act is long enough, and
                    // clamps it otherwise. At act index 5, chapter index 9, pressing Left gives
                    // act index 4, whose last index is 8, so chapterSelected becomes 8. Left and
                    // Right are ignored while Back is selected.
                    if (levelSelected > 0 && !backSelected)
                    {
                        levelSelected--;
                        if (chapterSelected > levelStuff[levelSelected].Count - 1)
                        {
                            chapterSelected = levelStuff[levelSelected].Count - 1;
                        }
                    }
                }
                else if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadRight))
                {
                    // 5 is the last index of the six act lists, so Right stops at the final act.
                    if (levelSelected < 5 && !backSelected)
                    {
                        levelSelected++;
                        if (chapterSelected > levelStuff[levelSelected].Count - 1)
                        {
                            chapterSelected = levelStuff[levelSelected].Count - 1;
                        }
                    }
                }

                // B is checked separately from the direction chain, so it can leave on the same
                // frame as a direction press.
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.B))
                {
                    GoToPreviousMenu();
                }
            }
            protected override void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                SpriteFont bigFont = handler.Content.Load<SpriteFont>("fonts/BigFont");
                SpriteFont textFont = handler.Content.Load<SpriteFont>("fonts/TextFont");
                SpriteFont smallFont = handler.Content.Load<SpriteFont>("fonts/TextFont");
                MenuHandler.DrawStringHelper("Level Select", spriteBatch, textFont, new Vector2(TextRectangle.Right - 85, TextRectangle.Top + 25), false, Color.White);
                // Every entry in every act is updated on each draw, so lock state and labels track
                // the save even for acts not shown.
                for (int i = 0; i < levelStuff.Count; i++)
                {
                    for (int j = 0; j < levelStuff[i].Count; j++)
                    {
                        levelStuff[i][j].Update();
                    }
                }
                for (int i = 0; i < levelStuff[levelSelected].Count; i++)
                {
                    // Rows are 22 pixels apart starting at y 113. Each shows the label at x 630
                    // and the best time from the save at x 780. The selected row is yellow unless
                    // Back is selected.
                    TimeSpan bestTime = TimeSpan.FromSeconds(SaveHandler.GameSaveData.ReturnTime(levelSelected, i));
                    MenuHandler.DrawStringHelper(levelStuff[levelSelected][i].OptionText, spriteBatch, smallFont, new Vector2(TextRectangle.Left + 50, TextRectangle.Top + 25 + 22 * i), false, chapterSelected == i && !backSelected ? Color.Yellow : Color.White);
                    MenuHandler.DrawStringHelper(bestTime.ToString(), spriteBatch, smallFont, new Vector2(TextRectangle.Left + 200, TextRectangle.Top + 25 + 22 * i), false, chapterSelected == i && !backSelected ? Color.Yellow : Color.White);
                    // No coin is drawn on an act's last row or on act index 5, row 8. Other rows
                    // show a full or empty coin, depending on whether the save holds that
                    // collectible.
                    if (i != levelStuff[levelSelected].Count - 1)
                    {
                        if (!(levelSelected == 5 && i == 8))
                        {
                            Texture2D coinTex = SaveHandler.GameSaveData.ContainsCollectible(levelSelected, i) ? handler.Content.Load<Texture2D>("assets/actor_objects/actor_coin_frame0") : handler.Content.Load<Texture2D>("assets/etc/emptycoin");
                            spriteBatch.Draw(coinTex, new Vector2(TextRectangle.Left + 75, TextRectangle.Top + 12 + 22 * i), null, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 1.0f);
                        }
                    }
                }
                // Back highlights only when backSelected. The act hint sits at the bottom-right,
                // centred at (1060, 343).
                MenuHandler.DrawStringHelper("Back", spriteBatch, textFont, new Vector2(TextRectangle.Left + 50, TextRectangle.Bottom - 25), false, backSelected ? Color.Yellow : Color.White);
                MenuHandler.DrawStringHelper("Left/Right - Select Act", spriteBatch, textFont, new Vector2(TextRectangle.Right - 150, TextRectangle.Bottom - 25), false, Color.White);
            }
        }

        /// <summary>
        /// Base for menu entries. Each holds a label and a dialog text and runs DoSomething when
        /// chosen. Menu.Update skips DoSomething while locked is true. DrawOptions draws a locked
        /// entry in gray unless it is selected.
        /// </summary>
        abstract class Option
        {
            public String OptionText;
            public String OptionDialogText;
            protected Menu CurrentMenu;
            public bool locked;
            protected bool skip;

            public abstract void DoSomething();

            /// <summary>
            /// The constructors chain down to the four-argument form. "NULL" as dialog text means
            /// DrawOptions draws no description for this option.
            /// </summary>
            public Option(String optionText, Menu currentMenu) : this(optionText, currentMenu, "NULL") { }
            public Option(String optionText, Menu currentMenu, String optionDialogText) : this(optionText, currentMenu, optionDialogText, false) { }
            public Option(String optionText, Menu currentMenu, String optionDialogText, bool locked)
            {
                OptionText = optionText;
                OptionDialogText = optionDialogText;
                CurrentMenu = currentMenu;
                this.locked = locked;
            }
            /// <summary>
            /// Called by RefreshOptions on every menu update and by TraverseMenu. Subclasses
            /// refresh their label or lock here.
            /// </summary>
            public virtual void Update() { }
        }

        /// <summary>
        /// Option that starts locked with its text hidden as "???". On each Update it unlocks once
        /// UnlockCondition holds, and then shows its real label.
        /// </summary>
        abstract class LockedOption : Option
        {
            String originalText;
            protected String lockedText;
            public LockedOption(String optionText, Menu currentMenu)
                : base(optionText, currentMenu, "NULL", true)
            {
                // locked is already true from the base constructor. The real label is kept in
                // originalText while the visible text is masked.
                locked = true;
                originalText = optionText;
                OptionText = "???";
                OptionDialogText = "???";
            }
            public override void Update()
            {
                base.Update();
                CheckStatus();
            }
            public abstract bool UnlockCondition();
            /// <summary>
            /// One-way: the check only runs while locked, so nothing here locks an option again
            /// once it is unlocked.
            /// </summary>
            protected void checkLock()
            {
                if (locked)
                {
                    if (UnlockCondition())
                    {
                        locked = false;
                    }
                }
            }
            protected void ChangeDialogText()
            {
                if (locked)
                {
                    // A locked option shows lockedText when that is set, and "???" when it is
                    // empty or null.
                    if (lockedText != "" && lockedText != null)
                    {
                        OptionText = lockedText;
                    }
                    else
                    {
                        OptionText = "???";
                    }
                }
                else
                {
                    OptionText = originalText;
                }
            }
            /// <summary>
            /// The lock is checked before the label is chosen, so an option that unlocks shows its
            /// real label on the same update.
            /// </summary>
            protected void CheckStatus()
            {
                checkLock();
                ChangeDialogText();
            }
        }

        /// <summary>
        /// Opens a submenu. The current menu stops taking input and forwards to it, and the submenu
        /// records the current menu as its parent so Back can return.
        /// </summary>
        class LoadMenuOption : Option
        {
            protected Menu menuToLoad;
            public LoadMenuOption(String optionText, Menu currentMenu, String optionDialogText, Menu menuToLoad)
                : base(optionText, currentMenu, optionDialogText)
            {
                this.menuToLoad = menuToLoad;
            }
            public override void DoSomething()
            {
                CurrentMenu.onLowerMenu = true;
                CurrentMenu.nextMenu = menuToLoad;
                // The target's options are refreshed before it is first shown, so labels and lock
                // state are current on its first frame.
                CurrentMenu.nextMenu.RefreshOptions();
                CurrentMenu.nextMenu.previousMenu = CurrentMenu;
            }
        }

        /// <summary>
        /// Submenu opener whose UnlockCondition is always false. It stays locked, so Menu.Update
        /// never runs its DoSomething.
        /// </summary>
        class LockedLoadMenuOption : LockedOption
        {
            protected Menu menuToLoad;
            int level;
            public LockedLoadMenuOption(String optionText, Menu currentMenu, String optionDialogText, Menu menuToLoad, int level)
                : base(optionText, currentMenu)
            {
                this.level = level;
                this.menuToLoad = menuToLoad;
                CheckStatus();
            }
            public override void DoSomething()
            {
                CurrentMenu.onLowerMenu = true;
                CurrentMenu.nextMenu = menuToLoad;
                CurrentMenu.nextMenu.RefreshOptions();
                CurrentMenu.nextMenu.previousMenu = CurrentMenu;
            }
            public override bool UnlockCondition()
            {
                return false;
            }
        }

        /// <summary>
        /// Starts a level. It is unlocked when the save contains the level and chapter, and always
        /// for level 0, chapter 0.
        /// </summary>
        class LoadLevelOption : LockedOption
        {
            int LevelToLoad;
            int ChapterToLoad;
            public LoadLevelOption(String optionText, String optionDialogText, Menu currentMenu, int levelToLoad, int chapterToLoad)
                : base(optionText, currentMenu)
            {
                LevelToLoad = levelToLoad;
                ChapterToLoad = chapterToLoad;
                // The dialog text is set after CheckStatus, overwriting the "???" that
                // LockedOption's constructor stored.
                CheckStatus();
                OptionDialogText = optionDialogText;
            }
            public override bool UnlockCondition()
            {
                if (SaveHandler.GameSaveData.ContainsLevel(LevelToLoad, ChapterToLoad))
                {
                    return true;
                }
                else if (LevelToLoad == 0 && ChapterToLoad == 0)
                {
                    return true;
                }
                return false;
            }
            public override void DoSomething()
            {
                // Level 0 sets the owning menu's defaultOption to 1. ReturnToTop and
                // GoToPreviousMenu later put the cursor on index 1 of that menu.
                if (LevelToLoad == 0)
                {
                    CurrentMenu.defaultOption = 1;
                }
                GameInProgress = true;
                // Levels 1 to 4 step the owning menu back to its parent. Levels 0 and 5 only reset
                // the cursor to the default option.
                if (LevelToLoad != 0 && LevelToLoad != 5)
                {
                    CurrentMenu.GoToPreviousMenu();
                }
                else
                {
                    CurrentMenu.optionSelected = CurrentMenu.defaultOption;
                }
                // The level and chapter go to LevelHandler's static fields, and SetupLoad flags it
                // to load them when it receives priority from GoToGame.
                LevelHandler.LevelCount = LevelToLoad;
                LevelHandler.ChapterCount = ChapterToLoad;
                LevelHandler.SetupLoad = true;
                CurrentMenu.handler.GoToGame = true;
                // Unwinds the whole menu chain, so the pause menu opens at its top when the player
                // comes back.
                CurrentMenu.ReturnToTop(CurrentMenu);
            }
        }

        /// <summary>
        /// Steps back one menu, or returns to the game from a root menu while a game is in
        /// progress.
        /// </summary>
        class BackOption : Option
        {
            public BackOption(Menu currentMenu)
                : this(currentMenu, "Back", "Go to Previous Menu")
            { }
            public BackOption(Menu currentMenu, String optionName, String optionDialog)
                : base(optionName, currentMenu, optionDialog)
            { }
            public override void DoSomething()
            {
                CurrentMenu.GoToPreviousMenu();
            }
        }

        /// <summary>
        /// Resumes from the level and chapter saved as last played. It is hidden behind the label
        /// "Continue" until some progress is saved.
        /// </summary>
        class ContinueGameOption : LockedOption
        {
            public ContinueGameOption(String optionText, String optionDialogText, Menu currentMenu)
                : base(optionText, currentMenu)
            {
                lockedText = "Continue";
                CheckStatus();
            }
            public override bool UnlockCondition()
            {
                if (SaveHandler.GameSaveData.LastLevel != 0 || SaveHandler.GameSaveData.LastChapter != 0)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Forces a lock when the save has no progress. This covers the case of data being
            /// deleted after the option unlocked. base.Update then unlocks it again if the
            /// condition holds.
            /// </summary>
            public override void Update()
            {
                if (SaveHandler.GameSaveData.LastLevel == 0 && SaveHandler.GameSaveData.LastChapter == 0)
                {
                    locked = true;
                }
                if (!locked)
                {
                    // Indices are shown counted from 1, so LastLevel 1 and LastChapter 2 display
                    // "Continue From 2-3".
                    OptionDialogText = "Continue From " + (SaveHandler.GameSaveData.LastLevel + 1) + "-" + (SaveHandler.GameSaveData.LastChapter + 1);
                }
                else
                {
                    OptionDialogText = "";
                }
                base.Update();
            }

            /// <summary>
            /// Same load path as LoadLevelOption, but taking the level and chapter from the save.
            /// </summary>
            public override void DoSomething()
            {
                GameInProgress = true;
                LevelHandler.LevelCount = SaveHandler.GameSaveData.LastLevel;
                LevelHandler.ChapterCount = SaveHandler.GameSaveData.LastChapter;
                LevelHandler.SetupLoad = true;
                CurrentMenu.handler.GoToGame = true;
                CurrentMenu.ReturnToTop(CurrentMenu);
            }
        }

        /// <summary>
        /// Pause menu entry: hands priority back to the level and unwinds the menus.
        /// </summary>
        class ReturnToGameOption : Option
        {
            public ReturnToGameOption(Menu currentMenu)
                : base("Return", currentMenu, "Return to Game") { }
            public override void DoSomething()
            {
                CurrentMenu.handler.GoToGame = true;
                CurrentMenu.ReturnToTop(CurrentMenu);
            }
        }

        class ReturnToDashboardOption : Option
        {
            public ReturnToDashboardOption(Menu currentMenu)
                : base("Exit Game", currentMenu, "Exit to Dashboard") { }
            /// <summary>
            /// The save is written before Game.Exit, so progress and settings are stored when the
            /// game closes.
            /// </summary>
            public override void DoSomething()
            {
                SaveHandler.Save();
                CurrentMenu.handler.Game.Exit();
            }
        }

        class LoadCredits : Option
        {
            public LoadCredits(Menu currentMenu)
                : base("Credits", currentMenu, "View Credits") { }
            public override void DoSomething()
            {
                // Credits run as a separate component pushed onto the game's component stack, not
                // as a Menu.
                CurrentMenu.handler.Game.AddToStack(new CreditsComponent(CurrentMenu.handler.Game));
            }
        }

        class ReturnToMainMenuOption : Option
        {
            public ReturnToMainMenuOption(Menu currentMenu)
                : base("Main Menu", currentMenu, "Return to Main Menu") { }
            public override void DoSomething()
            {
                // Unwinds the pause chain first. ResetMainMenu then clears GameInProgress, so the
                // next frame shows the main menu.
                CurrentMenu.ReturnToTop(CurrentMenu);
                CurrentMenu.handler.ResetMainMenu();
            }
        }

        /// <summary>
        /// Unwinds the menu chain to its top. The label contains a line break, so it draws on two
        /// lines.
        /// </summary>
        class ReturnToLevelMenuOption : Option
        {
            public ReturnToLevelMenuOption(Menu currentMenu)
                : base("Return to\nMission Menu", currentMenu) { }
            public override void DoSomething()
            {
                CurrentMenu.ReturnToTop(CurrentMenu);
            }
        }

        class ToggleSoundEffectsOption : Option
        {
            public ToggleSoundEffectsOption(Menu currentMenu)
                : base("Sound FX:", currentMenu, "Sound Effect Volume") 
            {
                ChangeDialogText();
            }

            public override void DoSomething()
            {
                // Each press lowers the sound effect volume by 0.25 and wraps to full. Starting
                // from 1.0, the values run 0.75, 0.5, 0.25, 0, then back to 1.0.
                float sfxVol = SaveHandler.GameSaveData.currentSFXVolume - 0.25f;
                if (sfxVol < 0)
                {
                    sfxVol = 1.0f;
                }
                SaveHandler.GameSaveData.currentSFXVolume = sfxVol;
                ChangeDialogText();
            }

            public override void Update()
            {
                ChangeDialogText();
                base.Update();
            }

            public void ChangeDialogText()
            {
                // The label is rebuilt from the save on every Update, so a volume of 0.75 shows
                // "Sound FX: 75%".
                OptionText = "Sound FX: " + SaveHandler.GameSaveData.currentSFXVolume*100 + "%";
            }
        }

        class ToggleDeadzoneOption : Option
        {
            public ToggleDeadzoneOption(Menu currentMenu)
                : base("Deadzone:", currentMenu, "Stick Deadzone")
            {
                ChangeDialogText();
            }

            public override void DoSomething()
            {
                // The deadzone steps down by 0.05 and wraps to 0.50 only once it goes below zero.
                // From 0.05 the next press gives 0, and the one after gives 0.50.
                float deadZone = SaveHandler.GameSaveData.deadzone - 0.05f;
                if (deadZone < 0)
                {
                    deadZone = 0.50f;
                }
                // Rounding to two decimals stops repeated 0.05 subtractions from building up float
                // error in the stored value.
                deadZone = (float)Math.Round(deadZone, 2);
                SaveHandler.GameSaveData.deadzone = deadZone;
                ChangeDialogText();
            }

            public override void Update()
            {
                ChangeDialogText();
                base.Update();
            }

            public void ChangeDialogText()
            {
                // The percentage is truncated to an int, so 0.25 shows "Deadzone: 25%".
                OptionText = "Deadzone: " + (int)(SaveHandler.GameSaveData.deadzone * 100) + "%";
            }
        }

        class ToggleDialogueOption : Option
        {
            public ToggleDialogueOption(Menu currentMenu)
                : base("Dialogue:", currentMenu, "Toggle Dialogue")
            {
                ChangeDialogText();
            }

            public override void DoSomething()
            {
                // Flips the save's dialogue flag. The label shows "Off" while the flag is true.
                SaveHandler.GameSaveData.dialogueDisabled = !SaveHandler.GameSaveData.dialogueDisabled;
                ChangeDialogText();
            }

            public override void Update()
            {
                ChangeDialogText();
                base.Update();
            }

            public void ChangeDialogText()
            {
                OptionText = "Dialogue: " + (SaveHandler.GameSaveData.dialogueDisabled ? "Off" : "On");
            }
        }
        class ToggleMusicOption : Option
        {
            public ToggleMusicOption(Menu currentMenu)
                : base("Music:", currentMenu, "Music Volume")
            {
                ChangeDialogText();
            }

            public override void DoSomething()
            {
                // Same 0.25-step cycle as the sound effects option, applied to the background
                // music volume.
                float bgVol = SaveHandler.GameSaveData.currentBGVolume - 0.25f;
                if (bgVol < 0)
                {
                    bgVol = 1.0f;
                }
                SaveHandler.GameSaveData.currentBGVolume = bgVol;
                ChangeDialogText();
            }

            public override void Update()
            {
                ChangeDialogText();
                base.Update();
            }

            public void ChangeDialogText()
            {
                OptionText = "Music: " + SaveHandler.GameSaveData.currentBGVolume * 100 + "%";
            }
        }

        class DeleteDataOption : Option
        {
            public DeleteDataOption(Menu currentMenu)
                : base("Delete All Data", currentMenu, "Delete Save") { }

            /// <summary>
            /// Both branches reset the main menu. The save is then replaced with default data and
            /// written, and BuildMenu builds every menu again so options reflect the empty save.
            /// </summary>
            public override void DoSomething()
            {
                if (GameInProgress)
                {
                    CurrentMenu.handler.ResetMainMenu();
                }
                else
                {
                    CurrentMenu.handler.ResetMainMenu();
                }
                SaveHandler.GameSaveData = new SaveHandler.saveData();
                SaveHandler.Save();
                CurrentMenu.handler.BuildMenu();
            }
        }

        /// <summary>
        /// A screen of options with a cursor. Menus form a chain: while onLowerMenu is true, Update
        /// and Draw forward to nextMenu, and previousMenu links back for Back and ReturnToTop.
        /// Subclasses change behaviour by overriding Input and DrawHelper.
        /// </summary>
        class Menu
        {
            string menuName;
            public Menu previousMenu;
            public Menu nextMenu;
            public MenuHandler handler;
            /// <summary>
            /// True while a child menu is open. This menu then neither reads input nor draws
            /// itself.
            /// </summary>
            public bool onLowerMenu;
            public int optionSelected;
            /// <summary>
            /// Index of the last option, kept by AddOption. Input clamps optionSelected to the
            /// range 0 to this value.
            /// </summary>
            protected int numberOfOptions;
            protected bool dontDrawTextBG;
            protected bool dontDrawCursor;
            public List<Option> optionList;
            private List<String> textList;
            private List<Vector2> textVector2List;
            private bool optionIsSelected;
            protected bool disableUpDownSounds;
            protected bool disableSounds;
            /// <summary>
            /// Selection index restored by ReturnToTop and GoToPreviousMenu.
            /// </summary>
            public int defaultOption;
            public bool disableBackground;
            /// <summary>
            /// Static, so it is shared by every menu. Update wraps it back to 0 at 360.
            /// </summary>
            private static int cursorRotation;
            /// <summary>
            /// True for vertical menus: InputAudio then plays the move sounds for up/down instead
            /// of left/right.
            /// </summary>
            protected bool upDownMenu;
            /// <summary>
            /// Checked by Input. "MainMenu" changes what B does, and "MessageMenu" turns off the X
            /// purchase shortcut.
            /// </summary>
            public string Tag;
            public bool disableNag;
            public Menu(MenuHandler handler)
                : this(handler, 0) { }
            public Menu(MenuHandler handler, int defaultOption)
                : this(handler, defaultOption, "NULL") { }

            /// <summary>
            /// The cursor starts on defaultOption. Name "NULL" means no title is drawn.
            /// </summary>
            public Menu(MenuHandler handler, int defaultOption, String menuName)
            {
                this.handler = handler;
                optionList = new List<Option>();
                numberOfOptions = 0;
                this.defaultOption = defaultOption;
                this.menuName = menuName;
                optionSelected = this.defaultOption;
                textList = new List<string>();
                textVector2List = new List<Vector2>();
                upDownMenu = true;
            }

            public virtual void Update(GameTime gameTime)
            {
                if (!onLowerMenu)
                {
                    if (cursorRotation >= 360)
                    {
                        cursorRotation = 0;
                    }
                    // Options are refreshed before input, so an option that unlocks this frame can
                    // be chosen on the same frame.
                    RefreshOptions();
                    if (!disableSounds)
                    {
                        InputAudio();
                    }
                    
                    Input();
                    // A press recorded by Input runs the selected option only when it is unlocked.
                    // The request is cleared either way, so a press on a locked option is dropped.
                    // An empty option list is skipped.
                    if (optionIsSelected && optionList.Count > 0)
                    {
                        if (!optionList[optionSelected].locked)
                        {
                            optionList[optionSelected].DoSomething();
                        }
                        optionIsSelected = false;

                    }
                }
                else
                {
                    // Child menu handles the frame. It is the child's job to clear this menu's
                    // onLowerMenu, which it does in GoToPreviousMenu.
                    nextMenu.Update(gameTime);
                }
            }
            public void Draw(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                if (!onLowerMenu)
                {
                    // Only the deepest open menu in the chain draws.
                    DrawHelper(spriteBatch, spriteFont);
                }
                else
                {
                    nextMenu.Draw(spriteBatch, spriteFont);
                }

            }
            /// <summary>
            /// Extra text with its position. DrawHelper draws each string in white after the
            /// options.
            /// </summary>
            public void AddText(String text, Vector2 vector2)
            {
                textList.Add(text);
                textVector2List.Add(vector2);
            }
            public void RefreshOptions()
            {
                foreach (Option option in optionList)
                {
                    // Runs each option's Update, which refreshes labels and lock state from the
                    // save.
                    option.Update();
                }
            }
            public void AddOption(Option option)
            {
                optionList.Add(option);
                // The count lags the list by one, so it equals the last index. After three
                // AddOption calls, numberOfOptions is 2 and the cursor can reach indices 0 to 2.
                if (optionList.Count > 1)
                {
                    numberOfOptions++;
                }
            }
            public void RemoveAllOptions()
            {
                // Replaces the list and resets the last-index count together, so Input's clamp
                // stays in step with the list.
                optionList = new List<Option>();
                numberOfOptions = 0;
            }

            /// <summary>
            /// Walks up the previousMenu chain. Each parent gets its default selection back and has
            /// its child flag cleared, so control returns to the root menu. The given menu's cursor
            /// is set to this menu's defaultOption.
            /// </summary>
            public void ReturnToTop(Menu menu)
            {
                menu.optionSelected = this.defaultOption;
                if (previousMenu != null)
                {
                    menu.previousMenu.optionSelected = menu.previousMenu.defaultOption;
                    menu.previousMenu.onLowerMenu = false;
                    menu.previousMenu.ReturnToTop(previousMenu);
                }
            }

            public virtual void GoToPreviousMenu()
            {
                // The cursor resets to the default before leaving, so the menu reopens at its
                // default option.
                optionSelected = defaultOption;
                if (previousMenu != null)
                {
                    optionSelected = defaultOption;
                    // Clearing the parent's flag is what returns control to it. This menu stays
                    // set as its nextMenu.
                    previousMenu.onLowerMenu = false;
                }
                else
                {
                    // On a root menu, Back during a game unwinds the chain and requests the
                    // handoff to the level. On the main menu root, nothing happens here.
                    if (MenuHandler.GameInProgress)
                    {
                        ReturnToTop(this);
                        handler.GoToGame = true;
                    }
                }


            }

            protected virtual void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                Vector2 textMeasurements = Vector2.Zero;
                textMeasurements = DrawOptions(spriteBatch, spriteFont, Vector2.Zero);
                // "NULL" is the sentinel for no title. Otherwise the title is centred at the text
                // region's top edge, at (895, 88).
                if (menuName != "NULL")
                {
                    DrawStringHelper(menuName, spriteBatch, spriteFont, new Vector2(TextRectangle.Center.X, TextRectangle.Top), true);
                }
                for (int i = 0; i < textList.Count; i++)
                {
                    spriteBatch.DrawString(spriteFont, textList[i], textVector2List[i], Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1.0f);
                }
                // In trial mode a purchase hint appears at the bottom-right, at (910, 338), unless
                // the menu disables it.
                if (Guide.IsTrialMode)
                {
                    if (!disableNag)
                    {
                        spriteBatch.DrawString(spriteFont, "X - Purchase Game (Enable Saving)", new Vector2(TextRectangle.Right - 300, TextRectangle.Bottom - 30), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1.0f);
                    }
                }
            }

            /// <summary>
            /// Expects at least one option, because the row height divides by the count. Rows take
            /// equal shares of the 280-pixel height: with 6 options the height is 46, and row i is
            /// centred at Top + textHeight/2 + 46i + 7. The method returns the cursor position 21
            /// pixels left of the region.
            /// </summary>
            protected Vector2 DrawOptions(SpriteBatch spriteBatch, SpriteFont spriteFont, Vector2 position)
            {
                Vector2 measure = Vector2.Zero;
                int height = TextRectangle.Height / optionList.Count;
                for (int i = 0; i < optionList.Count; i++)
                {
                    SpriteFont textFont = handler.Content.Load<SpriteFont>("fonts/TextFont");
                    Vector2 textMeasure = textFont.MeasureString(optionList[i].OptionText);
                    // Colour priority: yellow for the selected option, even when it is locked,
                    // then gray for locked, then white.
                    spriteBatch.DrawString(textFont, optionList[i].OptionText, new Vector2(TextRectangle.Left + 100, TextRectangle.Top + textMeasure.Y / 2 + height * i + height / optionList.Count), i == optionSelected ? Color.Yellow : optionList[i].locked ?  Color.Gray : Color.White, 0f, textMeasure / 2, 1f, SpriteEffects.None, 1.0f);
                    if (i == optionSelected)
                    {
                        measure = new Vector2(TextRectangle.Left - 5 - 16, TextRectangle.Top + textMeasure.Y / 2 + height * i + height / optionList.Count);
                    }
                    // The selected option's dialog text is drawn centred at (1052, 228), to the
                    // right of the options, unless it is "NULL".
                    if (optionList[optionSelected].OptionDialogText != "NULL")
                    {
                        Vector2 textMeasure2 = textFont.MeasureString(optionList[optionSelected].OptionDialogText) + new Vector2(1, 1);
                        spriteBatch.DrawString(textFont, optionList[optionSelected].OptionDialogText, new Vector2(TextRectangle.Center.X + TextRectangle.Width / 4, TextRectangle.Center.Y), Color.White, 0f, textMeasure2 / 2, 1f, SpriteEffects.None, 1.0f);
                    }
                }
                return measure;
            }
            /// <summary>
            /// Moves the cursor with the D-pad, marks a selection on A and steps back on B. The
            /// cursor is then clamped to 0 through numberOfOptions, so it stops at the ends instead
            /// of wrapping.
            /// </summary>
            public virtual void Input()
            {
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadDown))
                {
                    optionSelected++;
                }
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadUp))
                {
                    optionSelected--;
                }
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.A))
                {
                    optionIsSelected = true;
                }
                else if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.B))
                {
                    // B on the main menu returns to the logo and press-start branch, because
                    // GameHasBegun is cleared.
                    if (this.Tag =="MainMenu")
                    {
                        GameHasBegun = false; 
                    }
                    else
                    {
                        GoToPreviousMenu();
                    }

                }
                if (optionSelected > numberOfOptions)
                {
                    optionSelected = numberOfOptions;
                }
                if (optionSelected < 0)
                {
                    optionSelected = 0;
                }
                // In trial mode, X opens the marketplace for the current controller index. If that
                // throws, a MessageMenu opens as this menu's child.
                if (Guide.IsTrialMode && InputHandler.IsButtonDownAndLastFrameNot(Buttons.X) && Tag !="MessageMenu")
                {
                    try
                    {
                        Guide.ShowMarketplace(InputHandler.CurrentIndex);
                    }

                    catch
                    {
                        nextMenu = new MessageMenu(handler, this, "Please sign into a\nproper profile\nto purchase!", new Vector2(TextRectangle.Center.X, TextRectangle.Center.Y));
                        onLowerMenu = true;
                    }
                }
            }
            /// <summary>
            /// Plays navigation sounds for the same presses Input reads. Update calls it first, so
            /// a sound plays even when the press changes nothing.
            /// </summary>
            private void InputAudio()
            {

                if (!disableUpDownSounds)
                {
                    if (upDownMenu)
                    {
                        if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadDown))
                        {
                            AudioHandler.PlaySoundEffect("menuup");
                        }
                        if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadUp))
                        {
                            AudioHandler.PlaySoundEffect("menudown");
                        }
                    }
                    else
                    {
                        if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadLeft))
                        {
                            AudioHandler.PlaySoundEffect("menuup");
                        }
                        if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.DPadRight))
                        {
                            AudioHandler.PlaySoundEffect("menudown");
                        }
                    }
                }
                // A and B play the select sound on every menu that has sounds on, including menus
                // with up/down sounds off.
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.A))
                {
                    AudioHandler.PlaySoundEffect("menuselect");
                }
                if (InputHandler.IsButtonDownAndLastFrameNot(Buttons.B))
                {
                    AudioHandler.PlaySoundEffect("menuselect");

                }
            }
        }

        /// <summary>
        /// Shows one image full-screen for a set time and takes no input. When the timer fires it
        /// sets onLowerMenu, so from then on base.Update forwards to nextMenu, which BuildMenu
        /// sets.
        /// </summary>
        class ImageMenu : Menu
        {
            Texture2D image;
            Tools.Timer imageShowTimer;
            public ImageMenu(MenuHandler handler, Texture2D image, float timer) : base(handler)
            {
                dontDrawTextBG = true;
                disableNag = true;
                disableSounds = true;
                imageShowTimer = new Tools.Timer(timer);
                this.image = image;
            }
            public override void Update(GameTime gameTime)
            {
                // The timer is only advanced while this override runs. After the switch to the
                // child, this menu's Update keeps being called and base.Update forwards to the
                // child.
                if (imageShowTimer.UpdateTimerAndCheck(gameTime))
                {
                    onLowerMenu = true;
                }
                base.Update(gameTime);
            }
            protected override void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                spriteBatch.Draw(image, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
            }
            /// <summary>
            /// Empty, so no button press moves past the image before the timer fires.
            /// </summary>
            public override void Input()
            {
            }
        }

        /// <summary>
        /// Title screen that alternates two images every 0.5 seconds. It waits for Start or A, asks
        /// for a storage device if no save is loaded, and sets GameHasBegun once the save is
        /// available.
        /// </summary>
        class PressStartMenu : Menu
        {
            Texture2D image;
            Texture2D image2;
            Tools.Timer timer;
            bool alternate;
            bool startGame;
            public PressStartMenu(MenuHandler handler, Texture2D image, Texture2D image2) : base(handler) 
            {
                dontDrawTextBG = true;
                disableNag = true;
                disableSounds = true;
                this.image = image;
                this.image2 = image2;
                timer = new Tools.Timer(.5f);
            }
            public override void Update(GameTime gameTime)
            {
                // base.Update runs Input first, so a press made on this frame is acted on below in
                // the same update.
                base.Update(gameTime);
                if (startGame)
                {
                    // Waits for SaveHandler to finish loading, which can take several frames after
                    // the device prompt. Only then does the handler switch to the main menu.
                    if (SaveHandler.Loaded)
                    {
                        startGame = false;
                        GameHasBegun = true;
                    }
                }
                if (timer.UpdateTimerAndCheck(gameTime))
                {
                    alternate = !alternate;
                }
                
            }
            protected override void DrawHelper(SpriteBatch spriteBatch, SpriteFont spriteFont)
            {
                spriteBatch.Draw(alternate ? image2 : image, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
            }
            public override void Input()
            {
                if (!startGame)
                {
                    InputHandler.CheckControllers();
                    // Uses IsButtonDown and not the edge check, so a button already held when this
                    // screen appears starts the game at once.
                    if (InputHandler.IsButtonDown(Buttons.Start) || InputHandler.IsButtonDown(Buttons.A))
                    {
                        startGame = true;
                    }
                    if (startGame)
                    {
                        // The device prompt is shown only when no save is loaded, and startGame
                        // blocks it from showing again while it is waiting.
                        if (!SaveHandler.Loaded)
                        {
                            SaveHandler.SaveDevice.PromptForDevice();
                        }
                            
                    }
                }
                
            }
        }
        /// <summary>
        /// Vertically scrolling background made of four copies of one image stacked end to end.
        /// Each copy moves up one pixel per Update and wraps to the bottom when it leaves the top.
        /// </summary>
        class ParallaxBackground
        {
            Vector2 position1, position2, position3, position4;
            Texture2D image;
            public ParallaxBackground(Vector2 position, Texture2D image) 
            {
                this.image = image;
                position1 = position;
                // The copies start one image height apart: y, y+h, y+2h and y+3h.
                position2 = new Vector2(position1.X, position1.Y + image.Height);
                position3 = new Vector2(position1.X, position1.Y + image.Height * 2);
                position4 = new Vector2(position1.X, position1.Y + image.Height * 3);
            }
            public void Update(GameTime gameTime)
            {
                position1.Y -= 1;
                position2.Y -= 1;
                position3.Y -= 1;
                position4.Y -= 1;
                // A copy wraps once it is more than a full height above the top, and goes directly
                // below the copy in the previous slot. That copy has already moved this frame.
                // With h 720 and a start at 0, after 721 updates position1 is at −721 and moves to
                // 1439 + 720 = 2159, just below position4.
                if(position1.Y < -image.Height)
                {
                    position1.Y = position4.Y + image.Height;
                }
                if(position2.Y < -image.Height)
                {
                    position2.Y = position1.Y + image.Height;
                }
                if(position3.Y < -image.Height)
                {
                    position3.Y = position2.Y + image.Height;
                }
                if(position4.Y < -image.Height)
                {
                    position4.Y = position3.Y + image.Height;
                }
            }
            public void Draw(SpriteBatch spriteBatch)
            {
                // All four copies are drawn every frame, so the strip covers four image heights.
                spriteBatch.Draw(image, position1, Color.White);
                spriteBatch.Draw(image, position2, Color.White);
                spriteBatch.Draw(image, position3, Color.White);
                spriteBatch.Draw(image, position4, Color.White);
            }
        }
    }
}
