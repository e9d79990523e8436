/*
 * Pause popup drawn at a fixed position over the game, shown at once without a fade-in. B exits
 * the popup and returns to the game. X sets stage select as the next state, exits, and restarts
 * the main menu music. The pause sound plays when the popup opens and again on either choice.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Solroto;
using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Graphics;

namespace TheGame
{
    public class PauseScreen : Menu
    {
        public PauseScreen()
            : base("pausePOPUP")
        {
            // Initialization
            position = new Point(554, 303);
            // Starting in Normal with fadePercent at 1.0 makes the popup fully visible on its
            // first frame.
            State = MenuState.Normal;
            fadePercent = 1.0f;
        }

        public override void Initialize()
        {
            base.Initialize();

            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);

            EventManager = new EventManager();
            // The opening pause sound is queued on the event manager with zero delay instead of
            // being played directly here.
            EventManager.ScheduleEvent(delegate() { BaseGame.SoundManager.PlaySoundOnce("pause"); }, 0.0f);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteManager.DrawSprites();
        }

        protected override void HandleInput(InputManager input)
        {
            if (input.DidButtonGoDown(Buttons.B))
            {
                BaseGame.SoundManager.PlaySoundOnce("pause");

                // Go back to the game
                Exit();
            }
            else if (input.DidButtonGoDown(Buttons.X))
            {
                BaseGame.SoundManager.PlaySoundOnce("pause");

                // Quit back to the stage select screen
                nextState = new StageSelect();
                Exit();

                BaseGame.SoundManager.PlayLoop("mainMenu");


            }
        }
    }
}
