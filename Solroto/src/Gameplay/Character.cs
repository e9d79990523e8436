/*
 * Base for walking, physical actors. It holds the mass, gravity, friction and elasticity the
 * physics code reads, plus a velocity and a last position. For collisions it offers an
 * axis-aligned box built from the actor's bounding box, with collidable type DynamicAABB. Walk
 * turns a speed into horizontal velocity along the facing direction and switches to the walk
 * animation.
 */
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public abstract class Character : Actor, IPhysical
    {
        private const CollidableType CHARACTER_COLLISION_TYPE = Solroto.Physics.CollidableType.DynamicAABB;

        public Character(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            Yaw = MathHelper.ToRadians(90.0f); // cheap solution to have start looking to positive x axis
            radiusScale = 0.7f;
        }

        /// <summary>
        /// Velocity and Flag are not copied, so a clone starts at rest with flag 0, and its
        /// LastPosition equals its copied position.
        /// </summary>
        protected Character(Character thing) : base(thing) 
        {
            this.mass = thing.mass;
            this.gravity = thing.gravity;
            this.friction = thing.friction;
            this.elasticity = thing.elasticity;
            this.LastPosition = this.position;
        }

        protected Vector3 velocity;
        protected Vector3 lastPosition;
        protected float mass = 1.0f;
        protected float gravity = PhysicsConstants.Gravity;
        /// <summary>
        /// Friction has no initializer and the Friction setter ignores its value, so it stays 0
        /// unless a derived class writes the field.
        /// </summary>
        protected float friction;
        protected float elasticity = 0.5f;
        private int flag = 0;

        public int Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        public bool EnableCollision
        {
            get
            {
                return true;
            }
            set { }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public void Walk(float speed)
        {
            // Only the horizontal parts of Facing * speed are used; any vertical component of
            // Facing is dropped. Example: Facing (0,0,1), speed 25 and velocity.Y -3 give (0, -3,
            // 25).
            Vector3 vel = Facing * speed;
            // Preserve falling speed
            float y = velocity.Y;
            velocity = new Vector3(vel.X, y, vel.Z);
            ChangeAnimation("walk");
        }

        private Aabb cachedAabb = new Aabb();

        public virtual Shape CollisionShape
        {
            get
            {
                // One Aabb is reused and refreshed from BoundingBox on each access, instead of
                // allocating one per query.
                cachedAabb.xnaBoundingBox = this.BoundingBox;
                return cachedAabb;
            }
        }

        public virtual void OnCollision(ICollidable thing)
        {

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

        public float Friction
        {
            get
            {
                return friction;
            }
            set { }
        }

        public float Elasticity
        {
            get
            {
                return elasticity;
            }
            set
            {
                elasticity = value;
            }
        }

        public float Gravity
        {
            get
            {
                return gravity;
            }
            set
            {
                gravity = value;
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

        public CollidableType CollidableType()
        {
            return CHARACTER_COLLISION_TYPE;
        }
    }
}
