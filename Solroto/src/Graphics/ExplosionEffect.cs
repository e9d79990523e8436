/*
 * A smaller, shorter burst of 30 to 40 additive-blended explosion sprites per start, each living
 * half a second to one second. Spawning works as in the big explosion: each particle starts at a
 * random offset of up to Radius from the start point. A deceleration stops each particle as it
 * dies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    public class ExplosionEffect : ParticleEffect2D    
    {
        private float radius = 10.0f;

        public ExplosionEffect(int howManyEffects)
            : base(howManyEffects)
        {
        }

        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        /// <summary>
        /// Sets the particle system constants.
        /// </summary>
        protected override void InitializeConstants()
        {
            
            textureName = "explosion";

            minInitialSpeed = 40.0f;
            maxInitialSpeed = 120.0f;

            minAcceleration = 0;
            maxAcceleration = 0;

            // The pool holds howManyEffects times 40 particles, so a start that finds too few free
            // particles adds fewer than it picked.
            minLifetime = 0.5f;
            maxLifetime = 1;

            minScale = .5f;
            maxScale = 1f;

            minNumParticles = 30;
            maxNumParticles = 40;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // Additive blending is very good at creating fiery effects.
            spriteBlendMode = SpriteBlendMode.Additive;
        }

        /// <summary>
        /// Initializes the attributes of a particle.
        /// </summary>
        protected override void InitializeParticle(Particle2D p, Vector2 where)
        {
            float theta = Helper.RandomBetween(0, radius);
            Vector2 direction = PickRandomDirection();
            where.X += theta * direction.X;
            where.Y += theta * direction.Y;
            base.InitializeParticle(p, where);
            // For a speed of 80 and a lifetime of 0.5 s the deceleration is 160 units/s², bringing
            // the particle to rest at the end of its life.
            p.Acceleration = -p.Velocity / p.LifeTime;
        }
    }
}
