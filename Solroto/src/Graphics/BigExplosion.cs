/*
 * A large burst of 256 additive-blended explosion sprites per start, each living two to three
 * seconds. Each particle spawns at a random offset of up to Radius from the start point. It gets a
 * constant deceleration that brings it to rest as its lifetime ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    public class BigExplosion : ParticleEffect2D
    {
        private float radius = 10.0f;

        public BigExplosion(int howManyEffects)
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

            minLifetime = 2;
            maxLifetime = 3;

            minScale = .5f;
            maxScale = 1.5f;

            minNumParticles = 256;
            maxNumParticles = 256;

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
            // Distance of the spawn offset from the start point, between 0 and radius; where is a
            // copied struct, so shifting it does not affect the caller.
            float theta = Helper.RandomBetween(0, radius);
            Vector2 direction = PickRandomDirection();
            where.X += theta * direction.X;
            where.Y += theta * direction.Y;
            base.InitializeParticle(p, where);
            // Opposes the velocity so that it falls linearly to zero at LifeTime; for 120 units/s
            // and 2 s, the acceleration is 60 units/s² backwards.
            p.Acceleration = -p.Velocity / p.LifeTime;
        }
    }
}
