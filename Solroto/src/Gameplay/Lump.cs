/*
 * Movable actor carrying the physics values the physics code reads through IPhysical: velocity,
 * last position, mass, gravity, friction, elasticity and an integer flag. New lumps start with
 * elasticity 0.8, friction 0, mass 2 and the global gravity constant. The copy constructor, used
 * by Clone, copies only those four material values. Its collision shape is one cached Aabb
 * refilled from the actor's bounding box on each read, and it reports itself as DynamicAABB.
 */
using Microsoft.Xna.Framework;

using Solroto.Utility;

using Solroto.Physics;
using Solroto.Base;

namespace Solroto.Gameplay
{
    // A lump is a moveable object that has mass and similar dynamic properties
    //
    public class Lump : Actor, IPhysical
    {
        protected Vector3 velocity;
        protected Vector3 lastPosition;

        protected float elasticity;
        protected float friction;
        protected float mass;
        protected float gravity;

        public Lump(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            elasticity = 0.8f;
            friction = 0;
            mass = 2;
            gravity = PhysicsConstants.Gravity;
        }

        /// <summary>
        /// Velocity, last position and flag are not copied, so a clone starts at rest with a zero
        /// vector for both and a flag of 0.
        /// </summary>
        protected Lump(Lump thing)
            : base(thing)
        {
            this.elasticity = thing.elasticity;
            this.friction = thing.friction;
            this.mass = thing.mass;
            this.gravity = thing.gravity;
        }

        public override object Clone()
        {
            return new Lump(this);
        }

        public override string ToString()
        {
            return "Lump";
        }

        #region ICollidable Members

        /// <summary>
        /// Collision is always reported as enabled; the setter discards its value.
        /// </summary>
        public bool EnableCollision
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// Stored only for the IPhysical Flag property; the value is assigned and read by other
        /// code.
        /// </summary>
        private int flag;
        protected Sphere cachedSphere;

        public virtual void OnCollision(ICollidable anything)
        {
        }

        #endregion 

        #region IPhysical Members
        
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

        public int Flag
        {
            get
            {
                return flag;
            }

            set
            {
                flag = value;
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

        /// <summary>
        /// The same Aabb object is returned on every read and overwritten with the current bounding
        /// box, so a caller keeping an earlier result sees it change.
        /// </summary>
        protected Aabb cachedBox = new Aabb();
        public virtual Shape CollisionShape
        {
            get 
            {
                cachedBox.xnaBoundingBox = BoundingBox;
                return cachedBox;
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

        public float Friction
        {
            get
            {
                return friction;
            }
            set
            {
                friction = value;
            }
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

        #endregion


        /// <summary>
        /// Virtual so subclasses can report a different collidable kind.
        /// </summary>
        public virtual CollidableType CollidableType()
        {
            return Physics.CollidableType.DynamicAABB;            
        }
    }
}
