/*
 * Contract for objects that are advanced with the current GameTime.
 */
using Microsoft.Xna.Framework;

namespace Solroto
{
    public interface IUpdateable
    {
        void Update(GameTime gameTime);
    }
}
