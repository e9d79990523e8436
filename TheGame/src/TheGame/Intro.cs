/*
 * Plays the intro cutscene once and fades the screen out when playback ends. Initialize creates
 * and starts the player. Each update checks whether playback has stopped, each draw passes the
 * current video frame to the base menu, and Shutdown releases the player.
 */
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
    /// Cutscene shown at the beginning of the game when a new game is started.
    /// </summary>
    public class Intro : Menu
    {
        private Video video;
        private VideoPlayer player;

        public Intro()
            : base(null)
        {
        }

        public override void Shutdown()
        {
            base.Shutdown();

            if (player != null)
            {
                player.Dispose();
                // Setting the reference to null means a second Shutdown call skips disposal
                // instead of disposing the player again.
                player = null;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
            video = BaseGame.AssetManager.GetVideo("introCutScene");
            player = new VideoPlayer();
            player.Volume = BaseGame.SoundManager.SfxVolume;
            player.Play(video);
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            base.DoUpdate(gameTime);

            // The player is not set to loop, so it reports Stopped once the cutscene has played
            // through. That triggers the fade-out.
            if (player.State == MediaState.Stopped)
            {
                State = MenuState.FadingOut;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The frame is assigned before base.Draw so the base menu draws the current video
            // frame as its background. The constructor passes no image name, so there is no static
            // background.
            background = player.GetTexture();
            base.Draw(gameTime);

            SpriteManager.DrawSprites();
        }
    }
}
