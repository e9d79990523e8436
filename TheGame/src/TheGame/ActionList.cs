/*
 * A menu screen opened with the "actionList" key. It draws the base menu and then its own queued
 * sprites, and starts fading out when the B button is pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Solroto;
using Solroto.Graphics;
using Solroto.Gameplay;
using Solroto.Base;

namespace TheGame
{
    public class ActionList : Menu
    {
        public ActionList()
            : base("actionList")
        {

        }
        public override void Initialize()
        {
            base.Initialize();
            // The sprite manager is built after base.Initialize and shares the game's one
            // SpriteBatch; Draw depends on it existing, so Initialize must run before the first
            // Draw.
            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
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
                // B only switches the menu into its FadingOut state; nothing is removed from the
                // state stack here.
                State = MenuState.FadingOut;
            }
        }
    }
}
