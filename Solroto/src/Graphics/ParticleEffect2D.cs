/*
 * A pooled 2D particle system. Each subclass supplies its ranges and texture name, and the base
 * class preallocates particles, hands them out from a free queue, moves them each frame and draws
 * them with a fade-in, fade-out alpha. Initialize must run before any other call, since it reads
 * the constants that size the pool and loads the texture. StartEffect takes free particles and
 * lets InitializeParticle place them. Update advances live ones and returns each to the queue on
 * the frame it dies, and Draw renders every live one in a single sprite batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    /// <summary>
    /// A single particle counts as alive only while its elapsed time is under its lifetime, so a
    /// freshly constructed one, with both at 0, is dead.
    /// </summary>
    public class Particle2D
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        public float Rotation;
        public float RotationSpeed;
        public float Scale;
        public float LifeTime;
        public float ElapsedLife;
        public Color Color = Color.White;

        public bool Alive
        {
            get { return ElapsedLife < LifeTime; }
        }

        /// <summary>
        /// Velocity is updated before position, so the position step already uses this frame's
        /// velocity.
        /// </summary>
        public void Update(float dt)
        {
            // Integrate velocity
            Velocity += Acceleration * dt;

            // Integrate position
            Position += Velocity * dt;

            // Integrate rotation
            Rotation += RotationSpeed * dt;

            // Bump up time alive
            ElapsedLife += dt;
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            LifeTime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            ElapsedLife = 0;
            // The starting rotation is random across the full turn, so otherwise identical
            // particles do not all face the same way.
            Rotation = Helper.RandomBetween(0, MathHelper.Pi * 2);
        }
    }

    public abstract class ParticleEffect2D
    {
        private Particle2D[] particles;
        private Queue<Particle2D> freeParticles;
        private Texture2D texture;
        private Vector2 origin;
        private int howManyEffects;

        public int FreeParticleCount { get { return freeParticles.Count; } }

        protected string textureName;
        protected int minNumParticles;
        protected int maxNumParticles;
        protected float minInitialSpeed;
        protected float maxInitialSpeed;
        protected float minAcceleration;
        protected float maxAcceleration;
        protected float minRotationSpeed;
        protected float maxRotationSpeed;
        protected float minLifetime;
        protected float maxLifetime;
        protected float minScale;
        protected float maxScale;
        protected SpriteBlendMode spriteBlendMode;
        protected abstract void InitializeConstants();

        protected ParticleEffect2D(int howManyEffects)
        {
            this.howManyEffects = howManyEffects;
        }

        /// <summary>
        /// Returns every particle to the free queue and marks each one dead, so none is drawn or
        /// updated afterwards; Initialize must have run first.
        /// </summary>
        public void Reset()
        {
            freeParticles.Clear();
            for (int i = 0; i < particles.Length; i++)
            {
                freeParticles.Enqueue(particles[i]);
                particles[i].ElapsedLife = 999; // just in case something still tries to update, won't be constrained
                //To the range of [0,1]
            }
        }

        public void Initialize()
        {
            InitializeConstants();

            // The pool holds enough particles for howManyEffects full-size starts; for example, 2
            // effects with maxNumParticles 40 give 80 particles.
            particles = new Particle2D[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle2D>(howManyEffects * maxNumParticles);

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle2D();
                freeParticles.Enqueue(particles[i]);
            }

            texture = BaseGame.AssetManager.GetTexture(textureName);

            // Origin is just the middle of the texture
            origin.X = texture.Width / 2;
            // Both halves use integer division, so a 65-pixel side gives 32.
            origin.Y = texture.Height / 2;
        }

        public void StartEffect(Vector3 where)
        {
        }

        public void StartEffect(Vector2 where)
        {
            // When fewer free particles remain than the count chosen, the loop stops early and the
            // rest of the burst is dropped.
            int numParticles = Helper.RandomBetween(minNumParticles, maxNumParticles);
            
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle2D p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }

        protected virtual void InitializeParticle(Particle2D p, Vector2 where)
        {
            // The direction is completely random.
            Vector2 direction = PickRandomDirection();

            // Pick some random values for our particle
            float velocity = Helper.RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = Helper.RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = Helper.RandomBetween(minLifetime, maxLifetime);
            float scale = Helper.RandomBetween(minScale, maxScale);
            float rotationSpeed = Helper.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }

        protected virtual Vector2 PickRandomDirection()
        {
            float angle = Helper.RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public void Update(GameTime gameTime)
        {
            // Frame time in seconds; all particle rates are per second.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < particles.Length; i++)
            {
                Particle2D p = particles[i];
                if (p.Alive)
                {
                    p.Update(dt);
                    // A particle is enqueued only on the update where it crosses its lifetime, so
                    // it enters the free queue once per life.
                    if (!p.Alive)
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(spriteBlendMode, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            foreach (Particle2D p in particles)
            {
                if (p.Alive)
                {
                    // As we go from 0 to 1, we want to go from transparent back to transparent
					//  We use a y = 4x(1 - x) curve
                    float normalizedLifetime = p.ElapsedLife / p.LifeTime;
                    // Alpha rises from 0 at birth to 1 at half life and falls back to 0; at a
                    // quarter of its life it is 0.75.
                    float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);

                    Color color = new Color(new Vector4(1, 1, 1, alpha));
                    // Size grows linearly from 75% to 100% of the particle's scale over its life.
                    float scale = p.Scale * (0.75f + 0.25f * normalizedLifetime);

                    // Draw the particle
                    spriteBatch.Draw(texture, p.Position, null, color, p.Rotation, origin, scale,
                        SpriteEffects.None, 0);
                }
            }
            spriteBatch.End();
        }
    }
}
