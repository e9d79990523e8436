/*
 * Confirmation pop-up that fades in at 0.1 per update (about ten updates) and queues the pause
 * sound when it is initialised. It closes on A with Result Ok or on B with Result Cancel, and
 * Result stays readable after Exit.
 */
using Solroto;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Solroto.Gameplay;
using Solroto.Graphics;
using Microsoft.Xna.Framework.Audio;
using Solroto.Gamestates;
using Solroto.Base;

namespace TheGame
{
    public class ConfirmNewGame : Menu
    {
        public DialogResult Result { get; set; }

        public ConfirmNewGame()
            : base("warningPopUp")
        {
            // Fixed screen position at which Menu.Draw queues the warning texture.
            this.position = new Point(146, 339);
            State = MenuState.FadingIn;
            fadePercent = 0;
            fadeRate = 0.1f;
        }

        public override void Initialize()
        {
            base.Initialize();

            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
            EventManager = new EventManager();
            EventManager.ScheduleEvent(() => Solroto.BaseGame.SoundManager.PlaySoundOnce("pause"), 0);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteManager.DrawSprites();
        }

        protected override void HandleInput(InputManager input)
        {
            // Result keeps its default value until A or B is pressed.
            if (input.DidButtonGoDown(Buttons.B))
            {
                Result = TheGame.DialogResult.Cancel;
                Exit();
            }
            else if (input.DidButtonGoDown(Buttons.A))
            {
                Result = TheGame.DialogResult.Ok;
                Exit();
            }

            base.HandleInput(input);
        }
    }
}
