/*
 * Base for menus driven by a three-step fade. Update raises fadePercent by fadeRate while
 * FadingIn, runs HandleInput and DoUpdate while Normal, and lowers fadePercent while FadingOut
 * until Exit pops the menu and pushes nextState if one is set. Subclasses hook OnFadeInComplete
 * and OnFadeOutComplete, and Draw queues the background tinted by fadePercent.
 */
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Gameplay;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Solroto;
using Solroto.Gamestates;
using Solroto.Graphics;

namespace TheGame
{
    public abstract class Menu : GameState
    {
        public enum MenuState
        {
            FadingIn,
            Normal,
            FadingOut
        };

        public enum FadeType
        {
            ToBlack,
            ToTransparent
        }

        /// <summary>
        /// Ranges from 0 to 1: the alpha for ToTransparent, or the background's brightness for
        /// ToBlack.
        /// </summary>
        protected float fadePercent;
        protected Color color;
        protected float fadeRate = 0.025f;
        protected Point position = Point.Zero;
        protected FadeType fadeType = FadeType.ToTransparent;
        private MenuState menuState;
        protected GameState nextState;
        protected Texture2D background;
        private string backgroundName;

        public Menu(string backgroundName)
        {
            this.backgroundName = backgroundName;
            this.menuState = MenuState.FadingIn;
        }

        protected void SetBackground(string name)
        {
            background = BaseGame.AssetManager.GetTexture(name);
            backgroundName = name;
        }

        public override void Initialize()
        {
            if (backgroundName != null)
                SetBackground(backgroundName);

            base.Initialize();
        }

        public MenuState State
        {
            get { return menuState; }
            set { menuState = value; }
        }

        /// <summary>
        /// Expects this menu to be the top state. nextState is initialised before it is pushed, and
        /// this menu is shut down last.
        /// </summary>
        protected virtual void Exit()
        {
            BaseGame.GameStateManager.Pop();

            if (nextState != null)
            {
                nextState.Initialize();
                BaseGame.GameStateManager.Push(nextState);
            }

            Shutdown();
        }

        /// <summary>
        /// Finishes one update after fadePercent reaches 1; at the default 0.025 that is about 40
        /// increments, then the clamp. OnFadeInComplete runs while the state is still FadingIn,
        /// before it switches to Normal.
        /// </summary>
        private void DoFadeIn()
        {
            if (fadePercent >= 1)
            {
                fadePercent = 1;
                OnFadeInComplete();
                menuState = MenuState.Normal;
            }
            else fadePercent += fadeRate;
        }

        protected virtual void DoUpdate(GameTime gameTime)
        {
        }

        protected virtual void HandleInput(InputManager input)
        {
        }

        /// <summary>
        /// Mirrors DoFadeIn: when the value reaches zero it clamps, calls OnFadeOutComplete and
        /// then Exit in that order.
        /// </summary>
        private void DoFadeOut()
        {
            if (fadePercent <= 0)
            {
                fadePercent = 0;
                OnFadeOutComplete();
                Exit();
            }
            else fadePercent -= fadeRate;
        }

        protected virtual void OnFadeOutComplete()
        {
        }

        protected virtual void OnFadeInComplete()
        {
        }

        public override void Draw(GameTime gameTime)
        {
            GameState topState = BaseGame.GameStateManager.Peek();

            // A menu below the top draws only when the top is a Menu that is fading, or a
            // PauseScreen or ConfirmNewGame. Because && binds tighter than ||, a non-Menu top
            // always skips the draw.
            if (topState != this)
            {
                Menu menu = BaseGame.GameStateManager.Peek() as Menu;
                if (menu == null || (menu.State == MenuState.Normal) &&
                   ((menu as PauseScreen == null) && (menu as ConfirmNewGame) == null))
                {
                    return;
                }
            }

            base.Draw(gameTime);

            if (this.fadeType == FadeType.ToTransparent)
                color = new Color(1, 1, 1, fadePercent);
            else
                color = new Color(fadePercent, fadePercent, fadePercent, 1);

            if (background != null)
                base.SpriteManager.EnqueueSprite(background, position,
                color);
        }

        public override void Update(GameTime gameTime)
        {
            switch (menuState)
            {
                case MenuState.FadingIn:
                    DoFadeIn();
                    break;
                case MenuState.FadingOut:
                    DoFadeOut();
                    break;
                case MenuState.Normal:
                    HandleInput(BaseGame.InputManager);
                    DoUpdate(gameTime);
                    break;
            }

            base.Update(gameTime);
        }
    }
}
