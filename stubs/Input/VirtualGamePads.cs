// Stand-in for the console's game pads (none on these machines): two SDL virtual game controllers,
// attached in the same SDL library MonoGame loads and polls, so MonoGame's GamePad sees them as
// PlayerIndex.One and Two. Each frame Update() sets their buttons, sticks and triggers from keys:
//
//   Pad button                      Pad One                  Pad Two
//   Left stick up/down/left/right   Up/Down/Left/Right arrow W / S / A / D
//   Right stick up/down/left/right  I / K / J / L            T / G / F / H
//   D-pad up/down/left/right        7 / 8 / 9 / 0            1 / 2 / 3 / 4
//   A / B / X / Y                   Enter / Backspace / U / O Space / E / Q / R
//   Start / Back                    P / Delete               Tab / Z
//   Left trigger / Right trigger    Right Ctrl / Right Shift Left Ctrl / Left Shift
//   (pad One's Back, like Escape, ends the game)
//
// Test hook: KeyboardSource gives the keys held (default Keyboard.GetState), e.g.
//   VirtualGamePads.KeyboardSource = () => new KeyboardState(Keys.Enter);   // holds A on pad One
// The keys still go through the SDL virtual devices; GamePad.GetState shows them after the next
// SDL poll, i.e. on the next frame.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Input
{
    public static unsafe class VirtualGamePads
    {
        public static Func<KeyboardState> KeyboardSource = Keyboard.GetState;

        // By SDL_GameControllerButton: A, B, X, Y, Back, Guide, Start, then (after the unused stick
        // clicks and shoulders, index 11 on) DPadUp, DPadDown, DPadLeft, DPadRight.
        private static readonly Keys[][] mButtonKeys =
        {
            new Keys[] { Keys.Enter, Keys.Back, Keys.U, Keys.O, Keys.Delete, Keys.None, Keys.P, Keys.D7, Keys.D8, Keys.D9, Keys.D0 },
            new Keys[] { Keys.Space, Keys.E, Keys.Q, Keys.R, Keys.Z, Keys.None, Keys.Tab, Keys.D1, Keys.D2, Keys.D3, Keys.D4 },
        };

        // By SDL_GameControllerAxis (LeftX, LeftY, RightX, RightY, TriggerLeft, TriggerRight): the key
        // for the low end, then the key for the high end (SDL's Y axes point down).
        private static readonly Keys[][] mAxisKeys =
        {
            new Keys[] { Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.J, Keys.L, Keys.I, Keys.K, Keys.None, Keys.RightControl, Keys.None, Keys.RightShift },
            new Keys[] { Keys.A, Keys.D, Keys.W, Keys.S, Keys.F, Keys.H, Keys.T, Keys.G, Keys.None, Keys.LeftControl, Keys.None, Keys.LeftShift },
        };

        private static IntPtr[] mJoysticks = new IntPtr[2];
        private static delegate* unmanaged[Cdecl]<IntPtr, int, short, int> mSetAxis;
        private static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> mSetButton;

        public static void Attach()
        {
            // MonoGame's own handle of the SDL library it loaded (internal class Sdl).
            IntPtr lib = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            var attachVirtual = (delegate* unmanaged[Cdecl]<int, int, int, int, int>)NativeLibrary.GetExport(lib, "SDL_JoystickAttachVirtual");
            var open = (delegate* unmanaged[Cdecl]<int, IntPtr>)NativeLibrary.GetExport(lib, "SDL_JoystickOpen");
            mSetAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)NativeLibrary.GetExport(lib, "SDL_JoystickSetVirtualAxis");
            mSetButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)NativeLibrary.GetExport(lib, "SDL_JoystickSetVirtualButton");

            // SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1, SDL_CONTROLLER_AXIS_MAX = 6, SDL_CONTROLLER_BUTTON_MAX = 21, no hats.
            for (int i = 0; i < mJoysticks.Length; i++)
                mJoysticks[i] = open(attachVirtual(1, 6, 21, 0));
        }

        public static void Update()
        {
            KeyboardState keys = KeyboardSource();
            for (int i = 0; i < mJoysticks.Length; i++)
            {
                for (int b = 0; b < mButtonKeys[i].Length; b++)
                    mSetButton(mJoysticks[i], b < 7 ? b : b + 4, (byte)(keys.IsKeyDown(mButtonKeys[i][b]) ? 1 : 0));

                for (int a = 0; a < 6; a++)
                {
                    // Sticks rest at 0, triggers at -32768 (released).
                    short value = (short)(a < 4 ? 0 : -32768);
                    if (keys.IsKeyDown(mAxisKeys[i][a * 2])) value = -32768;
                    if (keys.IsKeyDown(mAxisKeys[i][a * 2 + 1])) value = 32767;
                    mSetAxis(mJoysticks[i], a, value);
                }
            }
        }
    }
}
