/*
 * Keeps a static list of particle effects and updates and draws each one in registration order;
 * nothing here removes an effect once RegisterEffect adds it.
 */
namespace Solroto.Graphics
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Graphics;

    public static class ParticleManager
    {
        private static List<ParticleEffect> effects = new List<ParticleEffect>();

        public static void Update(TimeSpan dt)
        {
            foreach (var e in effects)
            {
                // dt is boxed as object here, and ParticleEffect.Update casts it back to TimeSpan.
                e.Update(dt);
            }
        }

        public static void Draw(GraphicsDevice device)
        {
            foreach (var e in effects)
            {
                e.Draw(device);
            }
        }

        public static void RegisterEffect(ParticleEffect effect)
        {
            effects.Add(effect);
        }
    }
}
