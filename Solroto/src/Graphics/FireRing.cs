/*
 * A ring effect that places each particle at a random point between InnerRadius and OuterRadius
 * around the start point, instead of at the point itself. Its constants give zero speed and
 * acceleration. So the one particle emitted per start stays where it was placed, spinning and
 * fading over a quarter to half a second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    public class FireRing : ParticleEffect2D
    {
        private float innerRadius = 5.0f;
        private float outerRadius = 10.0f;

        public FireRing(int howManyEffects)
            : base(howManyEffects)
        {
        }

        public float InnerRadius
        {
            get { return innerRadius; }
            set { innerRadius = value; }
        }

        public float OuterRadius
        {
            get { return outerRadius; }
            set { outerRadius = value; }
        }

        // We add a circular arrangement of the particles
        protected override void InitializeParticle(Particle2D p, Vector2 where)
        {
            // Motion direction and ring position use separate random directions; the motion values
            // still come from the base class ranges, so the constants control them.
            Vector2 direction = PickRandomDirection();
            float velocity = Helper.RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = Helper.RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = Helper.RandomBetween(minLifetime, maxLifetime);
            float scale = Helper.RandomBetween(minScale, maxScale);
            float rotationSpeed = Helper.RandomBetween(minRotationSpeed, maxRotationSpeed);

            // Get the radius and direction of the circle
            float innerRadius = Helper.RandomBetween(this.innerRadius, outerRadius);
            Vector2 radiusDirection = PickRandomDirection();
            float dirX = radiusDirection.X;
            float dirY = radiusDirection.Y;

            // Get the point on the circle
            Vector2 normal = new Vector2();
            normal.X = where.X + innerRadius * dirX;
            normal.Y = where.Y + innerRadius * dirY;

            // Position is the ring point, while velocity and acceleration are both scaled from the
            // same unit direction.
            p.Initialize(normal, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }

        /// <summary>
        /// Sets up the particle system constants.
        /// </summary>
        protected override void InitializeConstants()
        {
            textureName = "defense";

            minInitialSpeed = 0.0f;
            maxInitialSpeed = 0.0f;

            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minLifetime = 0.25f;
            maxLifetime = 0.5f;

            minScale = 0.5f;
            maxScale = .7f;

            minNumParticles = 1;
            maxNumParticles = 1;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // Additive blending is very good at creating fiery effects.
            spriteBlendMode = SpriteBlendMode.Additive;
        }
    }

}
