/*
 * A smoke puff that emits one alpha-blended particle per start, drifting at up to 10 units per
 * second with no acceleration and living 0.4 to 1.2 seconds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    public class IdleSmoke : ParticleEffect2D
    {
        public IdleSmoke(int howManyEffects)
            : base(howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureName = "smoke";

            minInitialSpeed = .0f;
            maxInitialSpeed = 10.0f;

            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minLifetime = 0.4f;
            maxLifetime = 1.2f;

            minScale = 0.1f;
            maxScale = 0.5f;

            minNumParticles = 1;
            maxNumParticles = 1;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
        }

        /// <summary>
        /// Uses the base placement unchanged: the particle starts exactly at the given point and
        /// moves in a random direction.
        /// </summary>
        protected override void InitializeParticle(Particle2D p, Vector2 where)
        {
            base.InitializeParticle(p, where);
        }
    }
}
