using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

using Solroto;
using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Graphics;


namespace TheGame
{
    /// <summary>
    /// A thing that opens a video file.
    /// </summary>
    public class Tutorial : Menu
    {
        private Video video;
        /// <summary>
        /// Created once at construction and disposed in Shutdown, so this instance cannot be
        /// initialized again after Shutdown.
        /// </summary>
        private VideoPlayer player = new VideoPlayer();

        /// <summary>
        /// Constructor.
        /// </summary>
        public Tutorial()
            : base("tutorial")
        { }

        /// <summary>
        /// See comments in base.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);

            // Load the tutorial video and start playing it
            video = BaseGame.AssetManager.GetVideo("tutorial");

            // Loops until B starts the fade-out.
            player.IsLooped = true;
            player.Volume = BaseGame.SoundManager.SfxVolume;
            player.Play(video);
        }


        public override void Shutdown()
        {
            // Stopped before it is disposed.
            player.Stop();
            player.Dispose();
            base.Shutdown();
        }

        protected override void HandleInput(InputManager input)
        {
            // If the user presses the B button, go back to the main menu
            if (input.DidButtonGoDown(Buttons.B))
            {
                State = MenuState.FadingOut;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // A texture is fetched only while the video is playing. It is drawn after base.Draw so
            // it appears over the background.
            if (player.State == MediaState.Playing)
            {
                Texture2D vid = player.GetTexture();
                // The whole frame is the source, and it is stretched into a fixed 640x480 area at
                // (594, 109) whatever the video's own size.
                SpriteManager.EnqueueSprite(vid,
                    new Rectangle(0, 0, vid.Width, vid.Height),
                    new Rectangle(594, 109, 640, 480), color);
            }

            SpriteManager.DrawSprites();
        }
    }
}
