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
    /// <summary>
    /// Screen showing the developers / contributors and lasts a little while before
    /// automatically getting faded back to the title screen.
    /// </summary>
    public class Credits : Menu
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Credits()
            : base("creditScreen")
        {
            // The fade moves by 0.02 per step, so a full fade takes 50 steps.
            fadeRate = 0.02f;
        }

        protected override void HandleInput(InputManager input)
        {
            // A is ignored until the fade-in has finished.
            if (State == MenuState.Normal && 
                BaseGame.InputManager.DidButtonGoDown(Buttons.A))
            {
                State = MenuState.FadingOut;
            }
        }

        protected override void OnFadeOutComplete()
        {
            base.OnFadeOutComplete();
            BaseGame.SoundManager.StopCurrentLoop(true);
        }

        protected override void OnFadeInComplete()
        {
            base.OnFadeInComplete();
  
            // Go back to the title screen weather we want to or not
            BaseGame.GameStateManager.Pop();
            // The first Pop removes this state. The loop then shuts down every state above the
            // TitleScreen, which must be in the stack, and this state is pushed back on top so
            // that fading out returns to the title.
            while (!(BaseGame.GameStateManager.Peek() is TitleScreen))
            {
                BaseGame.GameStateManager.Pop().Shutdown();
            }

            BaseGame.GameStateManager.Push(this);
        }

        public override void Initialize()
        {
            base.Initialize();

            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteManager.DrawSprites();
        }

    }
}
