/*
 * Wraps an XNA Effect passed in at construction and exposes it read-only through the Effect
 * property.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    public class ShaderEffect
    {
        private Effect effect;

        public ShaderEffect(Effect effect)
        {
            this.effect = effect;
        }

        public Effect Effect
        {
            get { return effect; }
        }
    }
}
