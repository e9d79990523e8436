/*
 * An exhaust effect that emits one to three stationary, alpha-blended thruster sprites per start,
 * each living half to three quarters of a second. With zero speed and acceleration, each particle
 * stays at the start point, only spinning, growing slightly and fading in and out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    public class Thruster : ParticleEffect2D
    {
        public Thruster(int howManyEffects) : base(howManyEffects) { }

        /// <summary>
        /// Sets the particle system constants.
        /// </summary>
        protected override void InitializeConstants()
        {
            textureName = "thruster";

            minInitialSpeed = .0f;
            maxInitialSpeed = .0f;

            minAcceleration = 0f;
            maxAcceleration = .0f;

            minLifetime = .5f;
            maxLifetime = .75f;

            minScale = 0.1f;
            maxScale = 0.3f;

            minNumParticles = 1;
            maxNumParticles = 3;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
        }

        /// <summary>
        /// Initializes the attributes of a particle.
        /// </summary>
        protected override void InitializeParticle(Particle2D p, Vector2 where)
        {
            // Uses the base placement unchanged, so every particle of one start sits exactly on
            // the given point.
            base.InitializeParticle(p, where);
        }
    }
}
