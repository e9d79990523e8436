/*
 * Mutable state of one pooled particle that ParticleEffect reuses: position, motion, spin, size
 * and how long it has lived.
 */
namespace Solroto.Graphics
{
    using System;
    using Microsoft.Xna.Framework;

    public class Particle
    {
        public TimeSpan ElapsedLife;
        public TimeSpan LifeTime;
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        public float Rotation;
        public float RotSpeed;
        public bool Active;
        public float Scale;
    }
}
