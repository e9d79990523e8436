/*
 * Shared base for projectiles. It fixes the physical values: mass 0.1, no friction or elasticity,
 * no rotation. It also supplies a bounding sphere as the collision shape, an integer Damage and a
 * damage type that defaults to Explosive. Derived classes implement Detonate for ITransient and
 * decide when to call Explode. Explode plays the effect and sound, removes the projectile and
 * applies area damage through the game state's physics manager.
 */
using System;
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Graphics;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public abstract class ProjectileBase : Actor, IPhysical, ITransient
    {
        public ProjectileBase(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            damageType = DamageType.Explosive;
        }

        protected Vector3 velocity;
        private Vector3 lastPosition;
        private float mass = 0.1f;
        /// <summary>
        /// The Gravity setter ignores its value, so derived classes set this field directly, as
        /// StickyBomb does.
        /// </summary>
        protected float gravity;

        public int Damage { get; set; }

        protected DamageType damageType;


        public abstract void OnCollision(ICollidable thing);

        public bool EnableCollision
        {
            get
            {
                return true;
            }
            set { }
        }

        private Sphere cachedSphere = new Sphere();

        public virtual Shape CollisionShape
        {
            get
            {
                // The cached sphere is refreshed from BoundingSphere on each access rather than
                // allocated anew.
                cachedSphere.xnaSphere = this.BoundingSphere;
                return cachedSphere;
            }
        }

        public CollidableType CollidableType()
        {
            return Solroto.Physics.CollidableType.None;
        }

        /// <summary>
        /// Deals the given damage to everything within the given radius.
        /// </summary>
        protected void Explode(int damage, float radius)
        {
            // The visual explosion size is fixed at 16, whatever radius is passed.
            gameState.EffectsManager.Explosion(position, 16);
            // The projectile is removed before the damage pass; its position is still read
            // afterwards to place the sphere.
            gameState.QuickRemove(this);
            BoundingSphere sphere = new BoundingSphere(position, radius);
            // The game state must implement IPhysicsManager, or iphys is null and the check below
            // throws NullReferenceException. Only a null PhysicsManager skips the damage.
            IPhysicsManager iphys = gameState as IPhysicsManager;
            BaseGame.SoundManager.PlaySoundOnce("explosion1");
            if (iphys.PhysicsManager != null)
            {
                iphys.PhysicsManager.DamageBySphere(sphere, damageType, damage);
            }
            // Every explosion also vibrates the controller at full strength for 0.25 s.
            BaseGame.InputManager.Vibration(TimeSpan.FromSeconds(0.25), 1.0f);
        }

        public Vector3 RotationalVelocity
        {
            get { return Vector3.Zero; }
            set { }
        }

        public float Mass
        {
            get
            {
                return mass;
            }
            set
            {
                mass = value;
            }
        }

        public Vector3 Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                velocity = value;
            }
        }

        public Vector3 LastPosition
        {
            get
            {
                return lastPosition;
            }
            set
            {
                lastPosition = value;
            }
        }

        public float Gravity
        {
            get
            {
                return gravity;
            }
            set { }
        }

        public float Friction
        {
            get
            {
                return 0;
            }
            set { }
        }

        public float Elasticity
        {
            get
            {
                return 0;
            }
            set { }
        }

        private int flag = 0;

        public int Flag
        {
            get { return flag; }
            set { flag = value; }
        }
        #region ITransient Members

        public abstract void Detonate();

        #endregion
    }
}
