// Stand-in for a game controller on a machine that has none: starts the real game with SDL's
// virtual game controller attached as player one, so the game's "no pad connected" check passes
// and the keyboard drives it through InputHandler's key table. Where a real pad is plugged in,
// Program.Main stays the start.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace ProjectCrimsonNinja
{
    public static class VirtualGamePad
    {
        delegate int AttachVirtual(int type, int axes, int buttons, int hats);
        delegate IntPtr OpenJoystick(int deviceIndex);
        delegate int SetVirtualButton(IntPtr joystick, int button, byte value);

        // SDL's game controller button order: A, B, X, Y, Back, Guide, Start, LeftStick, RightStick,
        // LeftShoulder, RightShoulder, DPadUp, DPadDown, DPadLeft, DPadRight.
        static readonly Buttons[] sdlOrder = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        static IntPtr joystick;
        static SetVirtualButton setButton;

        /// <summary>
        /// Attaches the pad on the libSDL2 that MonoGame loaded, which the game's constructor has
        /// initialised.
        /// </summary>
        public static void Attach()
        {
            string path = File.ReadLines("/proc/self/maps").Where(l => l.Contains("libSDL2")).Select(l => l.Substring(l.IndexOf('/'))).First();
            IntPtr sdl = NativeLibrary.Load(path);
            int device = Function<AttachVirtual>(sdl, "SDL_JoystickAttachVirtual")(1, 6, sdlOrder.Length, 0);
            joystick = Function<OpenJoystick>(sdl, "SDL_JoystickOpen")(device);
            setButton = Function<SetVirtualButton>(sdl, "SDL_JoystickSetVirtualButton");
        }

        public static void SetButton(Buttons button, bool down)
        {
            setButton(joystick, Array.IndexOf(sdlOrder, button), (byte)(down ? 1 : 0));
        }

        static T Function<T>(IntPtr library, string name)
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        static void Main()
        {
            using (ProjectCrimsonNinja game = new ProjectCrimsonNinja())
            {
                Attach();
                game.Run();
            }
        }
    }
}
