/*
 * Immovable collidable actor. Collision can be turned off with EnableCollision, in which case
 * CollidableType returns None; otherwise it returns StaticAABB. The collision shape is a cached
 * Aabb refilled from the current bounding box on each read. OnCollision does nothing here, and
 * subclasses such as WaterWing override it.
 */
using Microsoft.Xna.Framework;

using Solroto.Physics;
using Solroto.Gamestates;
using Solroto.Base;

namespace Solroto.Gameplay
{
    // An immoveable actor that exists in the game.  This actor can be collided
    // against but it will have no response because it does not have mass or
    // other dynamic properties
    //
    public class Structure : Actor, ICollidable
    {
        public Structure(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
        }

        /// <summary>
        /// enableCollision is not taken from the source, so a clone starts with collision enabled
        /// through the field initializer.
        /// </summary>
        protected Structure(Structure thing)
            :base(thing)
        {            
        }

        public override object Clone()
        {
            return new Structure(this);
        }

        public override string ToString()
        {
            return "Structure";
        }

        #region ICollidable Members

        /// <summary>
        /// Defaults to true, so a new structure collides until it is switched off.
        /// </summary>
        bool enableCollision = true;

        public bool EnableCollision
        {
            get
            {
                return enableCollision;
            }
            set
            {
                enableCollision = value;
            }
        }

        Aabb cachedAAbb = new Aabb();
        /// <summary>
        /// The cached box is reused and overwritten on each read, so its contents always match the
        /// latest bounding box.
        /// </summary>
        public Shape CollisionShape
        {
            get
            {
                cachedAAbb.xnaBoundingBox = BoundingBox;
                return cachedAAbb;
            }
        }

        public virtual CollidableType CollidableType()
        {
            if (!enableCollision)
            {
                return Physics.CollidableType.None;
            }

            return Physics.CollidableType.StaticAABB;
        }

        public virtual void OnCollision(ICollidable other)
        {
        }
        #endregion
    }
}
