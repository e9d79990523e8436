/*
 * Tracks keyboard and gamepad state across frames so callers can ask whether a key or button is
 * held, or changed since the last frame, and drives a timed controller rumble. Update must be
 * called once per frame: it moves the current states into the last slots before polling again, and
 * the edge queries compare those two snapshots. Gamepad polling and vibration both use
 * ActivePlayer, so changing it switches which controller is read and shaken from the next Update
 * on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Solroto.Base
{
    public class InputManager
    {
        private KeyboardState currentKeyboardState;
        private KeyboardState lastKeyboardState;

        private GamePadState currentGamePadState;
        private GamePadState lastGamePadState;

        private PlayerIndex activePlayer;
        private TimeSpan vibration_time;
        private TimeSpan elapsed_vibration_time = TimeSpan.Zero;
        private float amplitude;
        private bool vibrating;

        public InputManager()
        {
            lastGamePadState = GamePad.GetState(activePlayer);
            lastKeyboardState = Keyboard.GetState();
        }

        public PlayerIndex ActivePlayer
        {
            get { return activePlayer; }
            set { activePlayer = value; }
        }

        public bool IsKeyDown(Keys key)
        {
            return currentKeyboardState.IsKeyDown(key);
            
        }

        public bool IsButtonDown(Buttons button)
        {
            return currentGamePadState.IsButtonDown(button);

        }

        /// <summary>
        /// True on exactly one frame per press: while the key is held, last and current are both
        /// down, so later frames return false.
        /// </summary>
        public bool DidKeyGoDown(Keys key)
        {
            if (currentKeyboardState.IsKeyDown(key) &&
               lastKeyboardState.IsKeyUp(key))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Release edge: true on the frame the button is first seen up after being down in the
        /// previous snapshot.
        /// </summary>
        public bool DidButtonGoUp(Buttons button)
        {
            if (currentGamePadState.IsButtonUp(button) &&
                lastGamePadState.IsButtonDown(button))
            {
                return true;
            }

            return false;
        }

        public bool DidButtonGoDown(Buttons button)
        {
            if (currentGamePadState.IsButtonDown(button) &&
                lastGamePadState.IsButtonUp(button))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts a vibration effect on the current controller.
        /// If vibration is already occuring, it is replaced with this one.
        /// </summary>
        public void Vibration(TimeSpan duration, float magnitude)
        {
            // Nothing reaches the controller here; the motors change on the next Update through
            // update_vibration.
            vibrating = true;
            vibration_time = duration;
            elapsed_vibration_time = TimeSpan.Zero;
            amplitude = magnitude;
        }

        private void update_vibration(TimeSpan dt)
        {
            if (vibrating)
            {
                elapsed_vibration_time += dt;

                // A zero duration stops on the first update, before the ratio below could divide
                // by zero.
                if (elapsed_vibration_time >= vibration_time)
                {
                    vibrating = false;
                    
                    GamePad.SetVibration(activePlayer, 0, 0);
                    return;
                }

                // For example, at 0.25 of the duration the ramp is 0.5 and at the midpoint it is
                // 1; the ramp scales the magnitude.
                float ratio = (float)elapsed_vibration_time.TotalSeconds / (float)vibration_time.TotalSeconds;
                // ramp function from 0 to 1 to 0
                float rampFunc = 1f - System.Math.Abs(2f * ratio - 1f);

                // Both motors get the same strength; with magnitude 0.8 at 0.75 of the duration
                // the ramp is 0.5, so each motor is set to 0.4.
                GamePad.SetVibration(activePlayer, amplitude * rampFunc, amplitude * rampFunc);
            }
        }

        public void Update(GameTime dt)
        {

            lastGamePadState = currentGamePadState;
            lastKeyboardState = currentKeyboardState;

            currentKeyboardState = Keyboard.GetState();
            currentGamePadState = GamePad.GetState(activePlayer);


            update_vibration(dt.ElapsedGameTime);
        }
    }
}
