/*
 * Game-over screen that fades in at 0.02 per update, about 50 updates. Once it is opaque, it
 * clears every state between itself and the TitleScreen. It then waits for A to fade out, stop the
 * current sound loop and exit, which leaves the TitleScreen on top.
 */
using Microsoft.Xna.Framework;
using TheGame;
using Solroto;
using Solroto.Base;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Solroto.Gameplay;
using Solroto.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace TheGame
{
    public class GameOver : Menu
    {
        public GameOver()
            : base("GameOver")
        {
            fadeRate = 0.02f;
        }

        protected override void HandleInput(InputManager input)
        {
            input.DidButtonGoDown(Buttons.B);
        }

        public override void Initialize()
        {
            base.Initialize();
            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
        }

        protected override void OnFadeOutComplete()
        {
            base.OnFadeOutComplete();
            BaseGame.SoundManager.StopCurrentLoop(true);
        }

        protected override void OnFadeInComplete()
        {
            base.OnFadeInComplete();
            // Pops itself, then pops and shuts down each state above the TitleScreen, and pushes
            // itself back so that Exit later reveals the TitleScreen.
            BaseGame.GameStateManager.Pop();
            while (!(BaseGame.GameStateManager.Peek() is TitleScreen))
            {
                BaseGame.GameStateManager.Pop().Shutdown();
            }
            BaseGame.GameStateManager.Push(this);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // A is polled here rather than in HandleInput, and only after the fade-in has
            // finished.
            if (State == MenuState.Normal &&
                BaseGame.InputManager.DidButtonGoDown(Buttons.A))
            {
                State = MenuState.FadingOut;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

           SpriteManager.DrawSprites();
        }
    }
}
