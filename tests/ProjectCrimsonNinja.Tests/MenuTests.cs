/*
 * Drives the main, level select, checklist, options and pause menus with virtual pad presses, as a
 * player would. It then checks the save data, audio track and component stack that result. Menu
 * internals such as option lists, lock flags and the opened submenu are read by private field name
 * through GameFixture.Private. Each test calls Fresh first and last, so it starts and leaves the
 * game on the main menu with a new save. Choose relies on that, counting its downward presses from
 * the top option.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    /// <summary>The menus, driven through the virtual pad as a player drives them.</summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;
        public MenuTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// The main menu is looked up on every use rather than kept, so each read sees whatever
        /// MenuHandler holds at that moment.
        /// </summary>
        object MainMenu { get { return GameFixture.Private(game.Menus, "mainMenu"); } }
        static IList Options(object menu) { return (IList)GameFixture.Private(menu, "optionList"); }
        static object Opened(object menu) { return GameFixture.Private(menu, "nextMenu"); }
        /// <summary>
        /// Lower is true while a menu shows a submenu opened from it, and false again once that
        /// submenu closes. Opened reads which submenu that is.
        /// </summary>
        static bool Lower(object menu) { return (bool)GameFixture.Private(menu, "onLowerMenu"); }
        static string Text(object option) { return (string)GameFixture.Private(option, "OptionText"); }
        static bool Locked(object option) { return (bool)GameFixture.Private(option, "locked"); }

        /// <summary>
        /// Swaps in the given save, or a new one, through game.Do and then returns home. Passing a
        /// prepared save lets a test start with chosen progress.
        /// </summary>
        void Fresh(SaveHandler.saveData data = null)
        {
            game.Do(() => SaveHandler.GameSaveData = data ?? new SaveHandler.saveData());
            game.Home();
        }

        /// <summary>From the main menu: down to an option and A.</summary>
        void Choose(int option)
        {
            // Counts from the first option, so it works only right after Fresh or Home: Choose(2)
            // is Level Select, 3 is Checklist and 4 is Options.
            game.Press(Buttons.DPadDown, option);
            game.Press(Buttons.A);
        }

        [Fact]
        public void StartGameLoadsTheFirstStageWithItsTitleAndMusic()
        {
            Fresh();
            Level before = game.Level;
            // A on the top option starts a new game.
            game.Press(Buttons.A);
            game.Wait(() => game.Level != before && game.Stack[0] is LevelHandler, 30);
            // A new game starts at 0-0, the stage titled First Steps, with its name showing and
            // track 0 playing.
            Assert.Equal((0, 0), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
            Assert.Equal("First Steps", GameFixture.Private(game.Level, "introLevelName"));
            Assert.True((bool)GameFixture.Private(game.Level, "introDisplayingLevelName"));
            Assert.Equal(0, AudioHandler.CurrentBGTrack);
            game.Frames(30);
            Assert.Same(game.Levels, game.Top);
            game.Home();
        }

        [Fact]
        public void ContinueIsGreyAtTheFirstStageAndOtherwiseLoadsTheSavedOne()
        {
            Fresh();
            object cont = Options(MainMenu)[1];
            // A fresh save leaves Continue locked, and choosing it does nothing: the menus stay on
            // top.
            Assert.True(Locked(cont));
            Assert.Equal("Continue", Text(cont));
            Choose(1);
            Assert.Same(game.Menus, game.Top);

            game.Do(() => { SaveHandler.GameSaveData.LastLevel = 2; SaveHandler.GameSaveData.LastChapter = 3; });
            // Two frames let the menu pick up the changed save before its lock and text are read.
            game.Frames(2);
            Assert.False(Locked(cont));
            // The save is zero-based and the text one-based, so LastLevel 2 and LastChapter 3 read
            // as 3-4.
            Assert.Equal("Continue From 3-4", GameFixture.Private(cont, "OptionDialogText"));
            Level before = game.Level;
            game.Press(Buttons.A);
            game.Wait(() => game.Level != before, 30);
            Assert.Equal((2, 3), (LevelHandler.LevelCount, LevelHandler.ChapterCount));

            // Back at 1-1 (as after Delete All Data) Continue locks again.
            game.Home();
            // LastLevel and LastChapter both at 0 is the first stage, where Continue locks again.
            game.Do(() => { SaveHandler.GameSaveData.LastLevel = 0; SaveHandler.GameSaveData.LastChapter = 0; });
            game.Frames(2);
            Assert.True(Locked(Options(MainMenu)[1]));
            Fresh();
        }

        [Fact]
        public void LevelSelectShowsSixActsAndLoadsOnlyReachedStages()
        {
            SaveHandler.saveData data = new SaveHandler.saveData();
            // Imprinting (1, 2) marks the stage shown as 2-3 as reached. 1-1 is shown open without
            // it.
            data.ImprintLevel(1, 2);
            Fresh(data);
            Choose(2);
            object levels = Opened(MainMenu);
            IList acts = (IList)GameFixture.Private(levels, "levelStuff");
            // Five, seven, eight, eight, nine and ten stages per act, 47 in all, which is the
            // number of records the checklist test times.
            Assert.Equal(new[] { 5, 7, 8, 8, 9, 10 }, new[] { ((IList)acts[0]).Count, ((IList)acts[1]).Count, ((IList)acts[2]).Count, ((IList)acts[3]).Count, ((IList)acts[4]).Count, ((IList)acts[5]).Count });
            Assert.Equal("1-1", Text(((IList)acts[0])[0]));
            // A stage not yet reached reads "???".
            Assert.Equal("???", Text(((IList)acts[0])[1]));
            Assert.Equal("2-3", Text(((IList)acts[1])[2]));

            // Right moves to the second act and three presses down reach 2-4, which is not
            // reached, so A leaves the menus on top. B then closes the level select.
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.DPadDown, 3);
            game.Press(Buttons.A);
            Assert.Same(game.Menus, game.Top);
            game.Press(Buttons.B);
            Assert.False(Lower(MainMenu));

            // The cursor is still on Level Select, so A reopens it. This time two presses down
            // reach 2-3, which loads as (1, 2).
            game.Press(Buttons.A);
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.DPadDown, 2);
            Level before = game.Level;
            game.Press(Buttons.A);
            game.Wait(() => game.Level != before, 30);
            Assert.Equal((1, 2), (LevelHandler.LevelCount, LevelHandler.ChapterCount));
            Fresh();
        }

        [Fact]
        public void ChecklistShowsEachMedalsIconAndTheTotalTimeOnceEveryStageIsTimed()
        {
            SaveHandler.saveData data = new SaveHandler.saveData();
            // Makes 47 records keyed (i / 10, i % 10), so i = 23 times (2, 3). Each record is 600
            // frames, and 47 records of 10 seconds give the 470 s counted below.
            for (int i = 0; i < 47; i++) data.AddTime(i / 10, i % 10, 600);
            Fresh(data);
            // Medals are rebuilt from the new save before the checklist opens, and again at the
            // end so that later tests see the medals of an empty save.
            game.Do(() => game.Game.Components.OfType<MedalHandler>().First().BuildMedals());
            Choose(3);
            Assert.Equal("MedalStatisticsMenu", Opened(MainMenu).GetType().Name);
            game.Frames(5);
            // Icons stand at the right of each row: "On The Run" is locked, "End Games" (47 times, 470 s) unlocked.
            Assert.Equal(new Color(67, 156, 75), game.Pixels(new Rectangle(1190, 105, 1, 1))[0]);
            // Rows stand 35 pixels apart from y 105, so the third row's icon is sampled at y 175.
            Assert.Equal(new Color(118, 148, 173), game.Pixels(new Rectangle(1190, 105 + 2 * 35, 1, 1))[0]);
            // Some white in this strip is taken as the total time being drawn.
            Assert.Contains(Color.White, game.Pixels(new Rectangle(700, 348, 505, 20)));
            game.Press(Buttons.A);
            Assert.False(Lower(MainMenu));
            Fresh();
            game.Do(() => game.Game.Components.OfType<MedalHandler>().First().BuildMedals());
        }

        [Fact]
        public void OptionsResizeTheScreenAndCycleVolumesDeadzoneAndDialogue()
        {
            Fresh();
            Choose(4);
            object options = Opened(MainMenu);
            game.Press(Buttons.A);                      // Resize Screen
            game.Press(Buttons.DPadUp);
            // With the resize screen open, Up raises the ratio from 0.9 to 0.91. B then drops the
            // change and closes the screen.
            Assert.Equal(0.91f, SaveHandler.GameSaveData.titleSafeRatio, 3);
            game.Press(Buttons.B);                      // reverts
            Assert.Equal(0.9f, SaveHandler.GameSaveData.titleSafeRatio, 3);
            Assert.False(Lower(options));
            game.Press(Buttons.A);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);                      // keeps
            // Down then A keeps 0.89, one step below 0.9.
            Assert.Equal(0.89f, SaveHandler.GameSaveData.titleSafeRatio, 3);
            game.Press(Buttons.A);
            game.Press(Buttons.X);                      // resets
            // X puts 0.9 back while the screen stays open, and the next A closes it.
            Assert.Equal(0.9f, SaveHandler.GameSaveData.titleSafeRatio, 3);
            game.Press(Buttons.A);

            game.Press(Buttons.DPadDown);               // Music
            // Music starts at 100%, and each A steps it down by 25, wrapping from 0 back to 100.
            foreach (string volume in new[] { "75", "50", "25", "0", "100" })
            {
                game.Press(Buttons.A);
                Assert.Equal("Music: " + volume + "%", Text(Options(options)[1]));
            }
            game.Press(Buttons.DPadDown);               // Sound FX
            game.Press(Buttons.A);
            // One press on Sound FX stores 0.75, the same first step that Music takes.
            Assert.Equal(0.75f, SaveHandler.GameSaveData.currentSFXVolume);
            game.Press(Buttons.DPadDown);               // Deadzone
            Assert.Equal("Deadzone: 15%", Text(Options(options)[3]));
            // Deadzone starts at 15% and steps down by 5, wrapping from 0 to 50. The save keeps
            // the fraction, so 45% is stored as 0.45.
            foreach (string deadzone in new[] { "10", "5", "0", "50", "45" })
            {
                game.Press(Buttons.A);
                Assert.Equal("Deadzone: " + deadzone + "%", Text(Options(options)[3]));
            }
            Assert.Equal(0.45f, SaveHandler.GameSaveData.deadzone);
            game.Press(Buttons.DPadDown);               // Dialogue
            game.Press(Buttons.A);
            Assert.Equal("Dialogue: Off", Text(Options(options)[4]));
            Assert.True(SaveHandler.GameSaveData.dialogueDisabled);
            Fresh();
        }

        [Fact]
        public void DeleteAllDataAsksFirstThenResetsTheSave()
        {
            // A last stage of 2-3 and a reached 1-2 give the delete something visible to undo.
            SaveHandler.saveData data = new SaveHandler.saveData { LastLevel = 1, LastChapter = 2 };
            data.ImprintLevel(0, 1);
            Fresh(data);
            Choose(4);
            object options = Opened(MainMenu);
            Assert.Equal("Delete All Data", Text(Options(options)[6]));
            game.Press(Buttons.DPadDown, 6);
            game.Press(Buttons.A);
            Assert.True(Lower(options));
            game.Press(Buttons.A);                      // the cursor starts on Back
            // Back cancels: the prompt closes and LastLevel is still 1.
            Assert.False(Lower(options));
            Assert.Equal(1, SaveHandler.GameSaveData.LastLevel);

            game.Press(Buttons.A);
            // Up moves from Back to the confirming choice, and A wipes the save, leaving LastLevel
            // at 0 and levelsComplete empty.
            game.Press(Buttons.DPadUp);
            game.Press(Buttons.A);
            Assert.Equal(0, SaveHandler.GameSaveData.LastLevel);
            Assert.Empty(SaveHandler.GameSaveData.levelsComplete);
            game.Frames(2);
            // After the wipe, Continue is locked again, and 1-2, reached before the delete, is
            // locked in the level select.
            Assert.True(Locked(Options(MainMenu)[1]));
            Choose(2);
            game.Frames(2);
            IList acts = (IList)GameFixture.Private(Opened(MainMenu), "levelStuff");
            Assert.True(Locked(((IList)acts[0])[1]));
            Fresh();
        }

        [Fact]
        public void PauseMenuResumesAndReturnsToTheMainMenuAfterConfirming()
        {
            Fresh();
            Level level = game.Play(0, 1);
            // Start during play opens the pause menu with these five options in this order.
            game.Press(Buttons.Start);
            Assert.Same(game.Menus, game.Top);
            object pause = GameFixture.Private(game.Menus, "pauseMenu");
            Assert.Equal(new[] { "Return", "Level Select", "Checklist", "Options", "Main Menu" }, new[] { Text(Options(pause)[0]), Text(Options(pause)[1]), Text(Options(pause)[2]), Text(Options(pause)[3]), Text(Options(pause)[4]) });
            // B and Return both go back to the same running stage.
            game.Press(Buttons.B);
            Assert.Same(game.Levels, game.Top);
            game.Press(Buttons.Start);
            game.Press(Buttons.A);                      // Return
            Assert.Same(game.Levels, game.Top);
            Assert.Same(level, game.Level);

            game.Press(Buttons.Start);
            // Four presses down reach Main Menu, which asks first. Up then A confirms, which ends
            // the game in progress.
            game.Press(Buttons.DPadDown, 4);
            game.Press(Buttons.A);
            game.Press(Buttons.DPadUp);
            game.Press(Buttons.A);
            Assert.False(MenuHandler.GameInProgress);
            Assert.Same(game.Menus, game.Top);
            Fresh();
        }

        [Fact]
        public void CreditsRollWithTheirTrackAndASkipsBackToTheEarlierOne()
        {
            Fresh();
            // A plain act 2 stage plays track 2, which the credits must hand back when they are
            // skipped.
            game.Play(2, 0);
            game.Press(Buttons.Start);
            game.Press(Buttons.DPadDown, 3);            // the pause menu's Options
            game.Press(Buttons.A);
            game.Press(Buttons.DPadDown, 5);            // Credits
            game.Press(Buttons.A);
            Assert.IsType<CreditsComponent>(game.Top);
            // The credits play track 10. After 30 frames, A skips them, returns to the menus and
            // restores track 2.
            Assert.Equal(10, AudioHandler.CurrentBGTrack);
            game.Frames(30);
            game.Press(Buttons.A);
            Assert.Same(game.Menus, game.Top);
            Assert.Equal(2, AudioHandler.CurrentBGTrack);
            Fresh();
        }

        [Fact]
        public void TrialPurchaseCannotSignInAndShowsTheMessage()
        {
            Fresh();
            // The test run is in trial mode, so X on the main menu opens the MessageMenu rather
            // than signing in, and that menu's Back closes it again.
            Assert.True(Guide.IsTrialMode);
            game.Press(Buttons.X);
            Assert.True(Lower(MainMenu));
            Assert.Equal("MessageMenu", GameFixture.Private(Opened(MainMenu), "Tag"));
            game.Press(Buttons.A);                      // its Back
            Assert.False(Lower(MainMenu));
            Fresh();
        }
    }
}
