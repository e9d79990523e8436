// Stand-in for the XNA Framework 3.1 (see README): the gamepad and keyboard. There is no device;
// both read a script from standard input, one command a line, advanced once per game update:
//   a Buttons or Keys name presses it for one update; names joined by '+' are pressed together;
//   NAME*N holds it for N updates; a whole number waits that many updates;
//   'screen' prints the last finished frame's draw list. End of input closes the game.
// Pad one is connected; the others are not.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 0x1, DPadDown = 0x2, DPadLeft = 0x4, DPadRight = 0x8, Start = 0x10, Back = 0x20,
        LeftStick = 0x40, RightStick = 0x80, LeftShoulder = 0x100, RightShoulder = 0x200,
        A = 0x1000, B = 0x2000, X = 0x4000, Y = 0x8000,
        LeftThumbstickLeft = 0x200000, RightTrigger = 0x400000, LeftTrigger = 0x800000,
        RightThumbstickUp = 0x1000000, RightThumbstickDown = 0x2000000, RightThumbstickRight = 0x4000000,
        RightThumbstickLeft = 0x8000000, LeftThumbstickUp = 0x10000000, LeftThumbstickDown = 0x20000000,
        LeftThumbstickRight = 0x40000000,
    }

    public enum Keys
    {
        None = 0, Enter = 13, PageUp = 33, PageDown = 34, Left = 37, Up = 38, Right = 39, Down = 40,
        OemPlus = 187, OemMinus = 189,
    }

    public struct GamePadState
    {
        private readonly Buttons buttons;
        private readonly bool connected;
        internal GamePadState(Buttons buttons, bool connected) { this.buttons = buttons; this.connected = connected; }
        public bool IsConnected { get { return connected; } }
        public bool IsButtonDown(Buttons button) { return (buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public struct KeyboardState
    {
        private readonly Keys[] keys;
        internal KeyboardState(Keys[] keys) { this.keys = keys; }
        public bool IsKeyDown(Keys key) { return keys != null && Array.IndexOf(keys, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One)
                return new GamePadState();
            return new GamePadState(InputScript.Buttons, true);
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return playerIndex == PlayerIndex.One;
        }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return new KeyboardState(InputScript.Keys.ToArray());
        }
    }
}

namespace Microsoft.Xna.Framework
{
    using Microsoft.Xna.Framework.Input;

    /// <summary>The script that stands in for the pad and keyboard; read from Console.In.</summary>
    internal static class InputScript
    {
        internal static Buttons Buttons;
        internal static readonly List<Keys> Keys = new List<Keys>();
        private static int waiting;
        private static int holding;

        /// <summary>Moves to the next update's input; false once the script has ended.</summary>
        internal static bool Advance()
        {
            if (holding > 0 && --holding > 0)
                return true;
            Buttons = 0;
            Keys.Clear();
            if (waiting > 0)
            {
                waiting--;
                return true;
            }
            while (true)
            {
                string line = Console.In.ReadLine();
                if (line == null)
                    return false;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "screen")
                {
                    GraphicsDevice.PrintLastFrame(Console.Out);
                    continue;
                }
                int count;
                if (int.TryParse(line, out count))
                {
                    waiting = count - 1;
                    return true;
                }
                holding = 1;
                int star = line.IndexOf('*');
                if (star >= 0)
                {
                    holding = int.Parse(line.Substring(star + 1));
                    line = line.Substring(0, star);
                }
                foreach (string name in line.Split('+'))
                {
                    Buttons button;
                    Keys key;
                    if (Enum.TryParse(name.Trim(), out button))
                        Buttons |= button;
                    else if (Enum.TryParse(name.Trim(), out key))
                        Keys.Add(key);
                    else
                        Console.Error.WriteLine("unknown input: " + name);
                }
                return true;
            }
        }
    }
}
