/*
 * Shows a loading picture while game.DoLoad runs on a background thread, then shows a prompt and
 * waits for Start on a connected gamepad. Update drives a forward-only state machine. New starts
 * the thread, and Loading polls it for completion each frame. WaitingForInput checks pads One to
 * Four, records the first one holding Start as the active player and exits to a TitleScreen.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Solroto;
using Solroto.Base;
using Solroto.Graphics;
using Solroto.Gameplay;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace TheGame
{
    public class LoadScreen : Menu
    {
        private Texture2D prompt;
        private LoadState loadState;
        private Thread thread;
        private Game1 game;

        private enum LoadState
        {
            New,
            Loading,
            WaitingForInput,
            Done
        }

        /// <summary>
        /// The finalizer disposes the background texture when the screen is collected.
        /// </summary>
        ~LoadScreen()
        {
            background.Dispose();
        }

        public LoadScreen(string image, Game1 game)
            : base(image)
        {
            string path = Path.Combine(BaseGame.AssetManager.TEXTURE_ROOT, image);
            // The background is loaded synchronously here, so the picture is ready before the
            // loader thread starts.
            background = BaseGame.AssetManager.Content.Load<Texture2D>(path);
            State = MenuState.Normal;
            fadePercent = 1.0f;
            this.game = game;
        }

        public override void Update(GameTime gameTime)
        {
            if (loadState == LoadState.New)
            {
                thread = new Thread(new ThreadStart(game.DoLoad));
                thread.Name = "Asset Loader";
                thread.IsBackground = true;
                thread.Start();
                loadState = LoadState.Loading;
            }

            if(loadState == LoadState.Loading)
            {
                // Join(1) waits at most one millisecond and returns true once DoLoad has returned.
                // Until then the frame continues after a one-millisecond sleep.
                if(thread.Join(1))
                {
                    loadState = LoadState.WaitingForInput;
                    // The prompt texture is fetched only after loading has finished.
                    prompt = BaseGame.AssetManager.GetTexture("loadA_Overlay");
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            else if (loadState == LoadState.WaitingForInput)
            {
                // Reads GamePad directly rather than InputManager, because no active player is
                // chosen yet. Pads are checked One to Four, so the lowest-numbered pad holding
                // Start wins.
                for (PlayerIndex playerIndex = PlayerIndex.One ; playerIndex <= PlayerIndex.Four ; playerIndex++)
                {
                    GamePadState gs = GamePad.GetState(playerIndex);  
                    if (gs.IsConnected && gs.IsButtonDown(Buttons.Start))
                    {
                        BaseGame.InputManager.ActivePlayer = playerIndex;
                        loadState = LoadState.Done;
                        nextState = new TitleScreen();
                        this.Exit();
                        break;
                    }
                }
            }
            
            base.Update(gameTime);
        }

        public override void Initialize()
        {
            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
        }

        public override void Draw(GameTime gameTime)
        {
            if(loadState == LoadState.Loading)
            {
                Thread.Sleep(1);
            }
            else if (loadState == LoadState.WaitingForInput)
            {
                // The prompt is queued every frame at pixel (384, 464), and the queued sprites are
                // drawn before the base menu.
                SpriteManager.EnqueueSprite(prompt, new Point(384, 464));
            }
            SpriteManager.DrawSprites();
            base.Draw(gameTime);           
        }
    }
}
