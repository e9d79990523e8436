/*
 * Runs the title menu, with a looping splash video behind a cursor over four choices: New Game,
 * Continue, Options and Exit. Up and down wrap the selection and A acts on it. Holding both
 * triggers while clicking the left stick unlocks every level through the score manager. New Game
 * pushes a confirmation popup, and a later input pass reads its answer. Continue opens stage
 * select only if scores are already in memory or can be loaded from storage. The video is paused
 * before stage select is pushed and restarted only while this screen is the top state.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Solroto;
using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Graphics;


namespace TheGame
{
    /// <summary>
    /// Represents the title screen.
    /// </summary>
    public class TitleScreen : Menu
    {
        private const int X_ADJUST = -164;

        /// <summary>
        /// There is one cursor position per Selection value, indexed by the enum's integer value in
        /// Draw, so this order must match the order of Selection.
        /// </summary>
        private static readonly Point[] CURSOR_LOCATIONS = new Point[4]
        {
            new Point(206, 348),
            new Point(206, 398),
            new Point(206, 446),
            new Point(206, 492)
        };

        enum Selection
        {
            NewGame,
            Continue,
            Options,
            Exit
        };

        private static readonly TimeSpan IDLE_TIME = TimeSpan.FromSeconds(10);

        /// <summary>
        /// These two fields are set when the confirmation popup is pushed. HandleInput reads the
        /// popup's Result on a later call and then clears both, so any answer other than Ok simply
        /// cancels.
        /// </summary>
        private bool pendingNewGame = false;
        private ConfirmNewGame newGamePopup = null;

        private Video splash;
        private VideoPlayer videoPlayer;
        private TimeSpan idle;
        private AnimatedSprite cursor;
        private Selection selected;
        /// <summary>
        /// This flag marks that the fade-out was started by choosing Exit. OnFadeOutComplete then
        /// quits the game instead of only finishing the fade.
        /// </summary>
        private bool exit = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TitleScreen()
            : base("titleScreenA_1")
        {
            State = MenuState.FadingIn;
            fadeRate = 0.025f;
            selected = Selection.NewGame;
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);

            splash = BaseGame.AssetManager.GetVideo("titleScreen");
            videoPlayer = new VideoPlayer();
            idle = TimeSpan.Zero;
            cursor = new AnimatedSprite("StageSelect_64X64");

            // Start the loop
            BaseGame.SoundManager.PlayLoop("mainMenu");

            EventManager = new EventManager();
        }

        /// <summary>
        /// Starts the looping splash video if it is stopped, or resumes it if it is paused. In any
        /// other state the call does nothing.
        /// </summary>
        private void play_video()
        {
            if (videoPlayer.State == MediaState.Stopped)
            {
                videoPlayer.Play(splash);
                videoPlayer.Volume = BaseGame.SoundManager.SfxVolume;
                videoPlayer.IsLooped = true;
            }
            else if (videoPlayer.State == MediaState.Paused)
            {
                videoPlayer.Resume();
            }
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        public override void Shutdown()
        {
            videoPlayer.Dispose();

            base.Shutdown();
        }

        /// <summary>
        /// Called when the transition comes back from the game
        /// </summary>
        protected override void OnFadeInComplete()
        {
            base.OnFadeInComplete();

            // Play the video once we're visible
            EventManager.ScheduleEvent(new TimerCallback(play_video), 0.0f);
        }

        /// <summary>
        /// Update.
        /// </summary>
        /// <param name="gameTime">See comments in base.</param>
        public override void Update(GameTime gameTime)
        {
            // Playing only while this screen is on top keeps the video from running behind stage
            // select, where it was paused. Returning to the title screen resumes it.
            if (BaseGame.GameStateManager.Peek() == this &&
                videoPlayer.State != MediaState.Playing)
            {
                play_video();
            }

            // Update the base class objects
            base.Update(gameTime);

            cursor.Update(gameTime);
        }

        /// <summary>
        /// Handles input unique to the title screen.use
        /// </summary>
        /// <param name="input">See comments in base.</param>
        protected override void HandleInput(InputManager input)
        {
            if (pendingNewGame)
            {
                // Only Ok starts a new game, so ResetScores wipes earlier progress and unlocks the
                // starting levels only after the player confirms.
                if (newGamePopup.Result == DialogResult.Ok)
                {
                    // reset the scores and len the player pick a mission
                    Game1.ScoreManager.ResetScores();
                    videoPlayer.Pause();
                    BaseGame.PushState<StageSelect>();
                }

                pendingNewGame = false;
                newGamePopup = null;
            }

            // Check for the cheat code
            if (input.IsButtonDown(Buttons.LeftTrigger) &&
                input.IsButtonDown(Buttons.RightTrigger) &&
                input.DidButtonGoDown(Buttons.LeftStick))
            {
                // Unlock rebuilds the level list from the Levels folder and marks every level
                // unlocked with the top grade and four soldiers. The chord skips the normal menu
                // handling for that input pass.
                if (Game1.ScoreManager != null)
                {
                    Game1.ScoreManager.Unlock();

                    BaseGame.SoundManager.PlaySoundOnce("male_scream");
                }
            }
            else
            {
                // Check for up
                if (input.DidButtonGoDown(Buttons.DPadUp))
                {
                    BaseGame.SoundManager.PlaySoundOnce("cursorMove");
                    // Adding 4 before the modulo keeps the index from going negative. From NewGame
                    // (0), (0 - 1 + 4) % 4 = 3 wraps to Exit.
                    selected = (Selection)(((int)selected - 1 + 4) % 4);
                }

                // Check for down
                else if (input.DidButtonGoDown(Buttons.DPadDown))
                {
                    BaseGame.SoundManager.PlaySoundOnce("cursorMove");
                    // From Exit (3), (3 + 1 + 4) % 4 = 0 wraps to NewGame. Going down, the extra 4
                    // makes no difference.
                    selected = (Selection)(((int)selected + 1 + 4) % 4);
                }

                else if (input.DidButtonGoDown(Buttons.A))
                {
                    switch (selected)
                    {
                        case Selection.NewGame:
                            // The popup is built, initialized and pushed here so this screen keeps
                            // a reference and can read its Result on a later input pass.
                            pendingNewGame = true;

                            // create a popup to ask if they really want to do this
                            newGamePopup = new ConfirmNewGame();
                            newGamePopup.Initialize();
                            BaseGame.GameStateManager.Push(newGamePopup);


                            break;

                        case Selection.Continue:
                            // if we have loaded scores previously, go right to the level
                            // select screen
                            if (Game1.ScoreManager.HasScores)
                            {
                                videoPlayer.Pause();
                                BaseGame.PushState<StageSelect>();
                            }

                            // if we can load some existing scores, do so
                            else if (Game1.ScoreManager.LoadScores())
                            {
                                // This branch is reached only when LoadScores found a save file.
                                // With no storage device or no file, LoadScores returns false and
                                // the title screen stays.
                                videoPlayer.Pause();
                                BaseGame.PushState<StageSelect>();
                            }
                            break;

                        case Selection.Options:
                            BaseGame.PushState<Options>();
                            break;

                        case Selection.Exit:
                            // Choosing Exit fades to black. Because the exit flag is set,
                            // OnFadeOutComplete then sets Game1.Quit.
                            State = MenuState.FadingOut;
                            exit = true;
                            fadeType = FadeType.ToBlack;
                            break;
                    }
                   
                }
            }
        }

        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="gameTime">See comments in base.</param>
        public override void Draw(GameTime gameTime)
        {
            // The video frame is queued before base.Draw and the cursor, so it sits ahead of them
            // in the sprite queue. No frame is queued while the player is stopped.
            if (videoPlayer.State != MediaState.Stopped)
            {
                Texture2D vid = videoPlayer.GetTexture();
                SpriteManager.EnqueueSprite(vid, new Point(0, 0), color);
            }

            base.Draw(gameTime);

            SpriteManager.EnqueueSprite(cursor, CURSOR_LOCATIONS[(int)selected], color);

            SpriteManager.DrawSprites();
        }

        protected override void OnFadeOutComplete()
        {
            if (exit)
            {
                Game1.Quit = true;
            }
            base.OnFadeOutComplete();
        }
    }
}
