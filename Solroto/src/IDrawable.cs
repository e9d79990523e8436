/*
 * Drawing contract with separate Draw, DrawTransparent and DrawEffects calls; only the first two
 * receive game time.
 */
using Microsoft.Xna.Framework;
using Solroto.Gameplay;

namespace Solroto
{
    public interface IDrawable
    {
        void Draw(GameTime gameTime);
        void DrawTransparent(GameTime gameTime);
        void DrawEffects();
    }
}
