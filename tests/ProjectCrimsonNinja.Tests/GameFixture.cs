using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    /// <summary>
    /// One running game for the whole test run (ImageBank and InputHandler hold static state). It
    /// runs its own loop on its own thread, started as the README's start does, with the virtual
    /// pad attached; tests hand it work that runs inside an Update, between frames.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly List<(int frames, Action action, ManualResetEventSlim done)> work = new List<(int, Action, ManualResetEventSlim)>();
        readonly Thread thread;
        Exception failure;

        public ProjectCrimsonNinja Game { get; private set; }

        public GameFixture()
        {
            SaveDevice.RootFolder = Path.Combine(Path.GetTempPath(), "crimson-tests-" + Guid.NewGuid());
            ManualResetEventSlim started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Game = new ProjectCrimsonNinja();
                    VirtualGamePad.Attach();
                    Game.Components.Add(new Driver(this));
                    started.Set();
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                    started.Set();
                }
            });
            thread.IsBackground = true;
            thread.Start();
            started.Wait();
            Do(() =>
            {
                Menus = (MenuHandler)Stack.Find(c => c is MenuHandler);
                Levels = (LevelHandler)Stack.Find(c => c is LevelHandler);
            });
            // The logo shows for 4 s, then the title waits for A or Start.
            Wait(() => Private(Private(Menus, "logoMenu"), "onLowerMenu").Equals(true), 600);
            Press(Buttons.A);
            Wait(() => MenuHandler.GameHasBegun, 120);
        }

        class Driver : GameComponent
        {
            readonly GameFixture fixture;
            public Driver(GameFixture fixture) : base(fixture.Game) { this.fixture = fixture; }

            public override void Update(GameTime gameTime)
            {
                lock (fixture.work)
                {
                    for (int i = 0; i < fixture.work.Count; i++)
                    {
                        var item = fixture.work[i];
                        if (item.frames-- > 0)
                        {
                            fixture.work[i] = item;
                            continue;
                        }
                        fixture.work.RemoveAt(i--);
                        try { item.action(); }
                        catch (Exception e) { fixture.failure = e; }
                        item.done.Set();
                    }
                }
            }
        }

        /// <summary>Runs the action on the game's thread after the given number of frames.</summary>
        public void Do(Action action, int afterFrames = 0)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            lock (work) work.Add((afterFrames, action, done));
            bool finished = done.Wait(TimeSpan.FromSeconds(120));
            Exception error = failure;
            failure = null;
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            Assert.True(finished, "the game stopped running");
        }

        public T Get<T>(Func<T> read)
        {
            T value = default(T);
            Do(() => value = read());
            return value;
        }

        public void Frames(int count)
        {
            Do(() => { }, count);
        }

        /// <summary>Runs frames until the condition holds, failing after the limit.</summary>
        public void Wait(Func<bool> condition, int limit)
        {
            for (int i = 0; i < limit; i++)
            {
                if (Get(condition)) return;
            }
            Assert.Fail("the game never reached the awaited state");
        }

        public void Hold(Buttons button, bool down)
        {
            Do(() => VirtualGamePad.SetButton(button, down));
        }

        /// <summary>Presses and releases a button on the virtual pad, a few frames each.</summary>
        public void Press(Buttons button, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Hold(button, true);
                Frames(3);
                Hold(button, false);
                Frames(3);
            }
        }

        /// <summary>The game's screen stack; read it on the game's thread.</summary>
        public List<EngineComponent> Stack { get { return (List<EngineComponent>)Private(Game, "componentStack"); } }
        public EngineComponent Top { get { return Get(() => Stack[0]); } }
        public MenuHandler Menus { get; private set; }
        public LevelHandler Levels { get; private set; }
        internal Level Level { get { return (Level)Private(Levels, "currentLevel"); } }

        /// <summary>Back to a fresh main menu, as Delete All Data and Main Menu leave it.</summary>
        public void Home()
        {
            Do(() =>
            {
                Menus.ResetMainMenu();
                Menus.BuildMenu();
                Stack.RemoveAll(c => c is CreditsComponent);
                Game.GivePriorityTo("MenuHandler");
                CollisionEngine.ResetGravity();
            });
            Frames(3);
        }

        /// <summary>Starts a stage the way the menus' level options do, and returns it once built.</summary>
        internal Level Play(int level, int chapter)
        {
            Level before = Level;
            Do(() =>
            {
                MenuHandler.GameInProgress = true;
                LevelHandler.LevelCount = level;
                LevelHandler.ChapterCount = chapter;
                LevelHandler.SetupLoad = true;
                Menus.GoToGame = true;
            });
            Wait(() => Level != before && Stack[0] is LevelHandler, 30);
            return Level;
        }

        /// <summary>Places the player left of the target and swings the sword at it on the pad.</summary>
        internal void Strike(Level level, CollisionBody target)
        {
            Do(() =>
            {
                level.PlayerOne.Body.MoveToVector2(target.Position - new Vector2(target.Width / 2 + 60, 0));
                VirtualGamePad.SetButton(Buttons.DPadRight, true);
                VirtualGamePad.SetButton(Buttons.X, true);
            });
            Frames(4);
            Hold(Buttons.DPadRight, false);
            Hold(Buttons.X, false);
            Frames(20);
        }

        /// <summary>Pixels of the last frame drawn, before it is scaled to the window.</summary>
        public Color[] Pixels(Rectangle area)
        {
            Color[] pixels = new Color[area.Width * area.Height];
            Do(() => ((RenderTarget2D)Private(typeof(FinalRenderHandler), "target")).GetData(0, area, pixels, 0, pixels.Length));
            return pixels;
        }

        /// <summary>Reads a private field, for state the game keeps to itself.</summary>
        public static object Private(object owner, string field)
        {
            Type type = owner is Type ? (Type)owner : owner.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (info != null) return info.GetValue(owner is Type ? null : owner);
            }
            throw new MissingFieldException(field);
        }

        public void Dispose()
        {
            try { Do(() => Game.Exit()); } catch { }
            thread.Join(TimeSpan.FromSeconds(10));
            try { Directory.Delete(SaveDevice.RootFolder, true); } catch { }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
