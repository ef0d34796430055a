/*
 * Reads one gamepad and the keyboard each frame and answers button queries that merge pad buttons,
 * left-stick directions and keyboard keys. Update runs as a game component and shifts each current
 * state into the old one. The "old" and pressed-this-frame queries therefore compare against the
 * previous frame. All state is static: constructing the component fills the mapping tables, and a
 * second instance would throw on duplicate keys in Dictionary.Add. CheckControllers chooses which
 * pad index is read.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ProjectCrimsonNinja
{
    class InputHandler : GameComponent
    {
        /// <summary>
        /// Both start as default states, which report disconnected until the first Update.
        /// </summary>
        private static GamePadState oldPlayerState = new GamePadState();
        private static GamePadState currentPlayerState = new GamePadState();
        private static PlayerIndex playerIndex = PlayerIndex.One;

        public static PlayerIndex CurrentIndex
        {
            get
            {
                return playerIndex;
            }
        }

        /// <summary>
        /// equivalents maps each D-pad button to a left-stick direction; keyboardEquivalents maps
        /// pad buttons to keys.
        /// </summary>
        private static Dictionary<Buttons, Buttons> equivalents = new Dictionary<Buttons, Buttons>();
        private static Dictionary<Buttons, Keys> keyboardEquivalents = new Dictionary<Buttons, Keys>();

        /// <summary>
        /// Both states start equal, so IsKeyDownAndLastFrameNot stays false until the first Update.
        /// </summary>
        private static KeyboardState oldKeyboardState = Keyboard.GetState();
        private static KeyboardState keyboardState = Keyboard.GetState();

        public InputHandler(Game game)
            : base(game)
        {
            equivalents.Add(Buttons.DPadLeft, Buttons.LeftThumbstickLeft);
            equivalents.Add(Buttons.DPadUp, Buttons.LeftThumbstickUp);
            equivalents.Add(Buttons.DPadDown, Buttons.LeftThumbstickDown);
            equivalents.Add(Buttons.DPadRight, Buttons.LeftThumbstickRight);

            keyboardEquivalents.Add(Buttons.DPadLeft, Keys.Left);
            keyboardEquivalents.Add(Buttons.DPadRight, Keys.Right);
            keyboardEquivalents.Add(Buttons.DPadUp, Keys.Up);
            keyboardEquivalents.Add(Buttons.DPadDown, Keys.Down);

            keyboardEquivalents.Add(Buttons.A, Keys.A);
            keyboardEquivalents.Add(Buttons.B, Keys.Z);
            keyboardEquivalents.Add(Buttons.X, Keys.S);
            keyboardEquivalents.Add(Buttons.Y, Keys.X);

            keyboardEquivalents.Add(Buttons.LeftTrigger, Keys.W);
            keyboardEquivalents.Add(Buttons.RightTrigger, Keys.E);
            keyboardEquivalents.Add(Buttons.RightShoulder, Keys.R);

            keyboardEquivalents.Add(Buttons.Start, Keys.Escape);
        }

        public override void Update(GameTime gameTime)
        {
            // The current state has to become the old state before the new read, or both would
            // hold the same frame.
            oldPlayerState = currentPlayerState;
            currentPlayerState = GamePad.GetState(playerIndex);

            oldKeyboardState = keyboardState;
            keyboardState = Keyboard.GetState();

            base.Update(gameTime);
        }

        public static bool ControllerConnected()
        {
            return currentPlayerState.IsConnected;
        }

        /// <summary>
        /// Reads all four pads directly instead of the cached states. If several pads press at
        /// once, the last one checked wins: pads One and Three together select Three. Enter selects
        /// pad One only.
        /// </summary>
        public static void CheckControllers()
        {
            if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) || IsKeyDown(Keys.Enter))
            {
                SetPlayer(PlayerIndex.One);
            }
            if (GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.Start) || GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.A))
            {
                SetPlayer(PlayerIndex.Two);
            }
            if (GamePad.GetState(PlayerIndex.Three).IsButtonDown(Buttons.Start) || GamePad.GetState(PlayerIndex.Three).IsButtonDown(Buttons.A))
            {
                SetPlayer(PlayerIndex.Three);
            }
            if (GamePad.GetState(PlayerIndex.Four).IsButtonDown(Buttons.Start) || GamePad.GetState(PlayerIndex.Four).IsButtonDown(Buttons.A))
            {
                SetPlayer(PlayerIndex.Four);
            }
        }

        public static void SetPlayer(PlayerIndex index)
        {
            playerIndex = index;
        }

        /// <summary>
        /// A D-pad button counts as down if the stick is past the deadzone, its mapped key is held,
        /// or the real button is down. For example, DPadLeft is true for stick X below -deadzone,
        /// the Left arrow, or the D-pad itself.
        /// </summary>
        public static bool IsButtonDown(Buttons button)
        {
            if (equivalents.ContainsKey(button))
            {
                if (CheckDeadzone(button, currentPlayerState))
                {
                    return true;
                }

                if (button != Buttons.DPadUp && button != Buttons.DPadDown && button != Buttons.DPadLeft && button != Buttons.DPadRight)
                {
                    if (IsButtonDown(equivalents[button]))
                    {
                        return true;
                    }
                }                
            }

            if (keyboardEquivalents.ContainsKey(button))
            {
                if (IsKeyDown(keyboardEquivalents[button]))
                {
                    return true;
                }
            }

            // Uses the pad at the index chosen through SetPlayer.
            return currentPlayerState.IsButtonDown(button);
        }

        /// <summary>
        /// Same checks as IsButtonDown, but against the previous frame's pad and keyboard states.
        /// </summary>
        public static bool IsOldButtonDown(Buttons button)
        {
            if (equivalents.ContainsKey(button))
            {
                if (CheckDeadzone(button, oldPlayerState))
                {
                    return true;
                }

                if (button != Buttons.DPadUp && button != Buttons.DPadDown && button != Buttons.DPadLeft && button != Buttons.DPadRight)
                {
                    if (IsOldButtonDown(equivalents[button]))
                    {
                        return true;
                    }
                }                
            }

            if (keyboardEquivalents.ContainsKey(button))
            {
                if (IsOldKeyDown(keyboardEquivalents[button]))
                {
                    return true;
                }
            }

            return oldPlayerState.IsButtonDown(button);
        }

        /// <summary>
        /// The button must be a key of equivalents, or the lookups throw KeyNotFoundException. The
        /// comparisons are strict: with a deadzone of 0.25, a stick at exactly 0.25 does not count.
        /// </summary>
        private static bool CheckDeadzone(Buttons button, GamePadState state)
        {
            float deadzone = SaveHandler.GameSaveData.deadzone;

            if (equivalents[button] == Buttons.LeftThumbstickUp)
            {
                if (state.ThumbSticks.Left.Y > deadzone)
                {
                    return true;
                }
            }

            if (equivalents[button] == Buttons.LeftThumbstickDown)
            {
                if (state.ThumbSticks.Left.Y < -deadzone)
                {
                    return true;
                }
            }

            if (equivalents[button] == Buttons.LeftThumbstickRight)
            {
                if (state.ThumbSticks.Left.X > deadzone)
                {
                    return true;
                }
            }

            if (equivalents[button] == Buttons.LeftThumbstickLeft)
            {
                if (state.ThumbSticks.Left.X < -deadzone)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only on the first frame of a press: held in the current state and not in the
        /// previous one.
        /// </summary>
        public static bool IsButtonDownAndLastFrameNot(Buttons button)
        {
            if (IsButtonDown(button) && !IsOldButtonDown(button))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the state cached by the last Update, not the live keyboard.
        /// </summary>
        public static bool IsKeyDown(Keys key)
        {
            return keyboardState.IsKeyDown(key);
        }

        public static bool IsOldKeyDown(Keys key)
        {
            return oldKeyboardState.IsKeyDown(key);
        }

        public static bool IsKeyDownAndLastFrameNot(Keys key)
        {
            if (IsKeyDown(key) && !IsOldKeyDown(key))
            {
                return true;
            }

            return false;
        }
    }
}
