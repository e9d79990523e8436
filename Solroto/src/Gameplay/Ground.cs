/*
 * The static ground actor for collision: its shape is a fixed plane through the origin with an
 * upward normal, reported to physics as StaticPlane, with collision always enabled and no reaction
 * when something hits it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Solroto.Base;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public class Ground : Actor, ICollidable
    {
        private Solroto.Physics.Plane cachedPlane;
        
        public Ground(string modelName, GameState gameState) : base(modelName, gameState)
        {
            // arbitrary normal
            cachedPlane = new Solroto.Physics.Plane(new Microsoft.Xna.Framework.Plane(0.0f, 1.0f, 0.0f, 0.0f));
        }

        protected Ground(Ground thing)
            : base(thing)
        {
            // A clone builds its own plane rather than sharing the source's, with the same fixed
            // normal.
            cachedPlane = new Solroto.Physics.Plane(new Microsoft.Xna.Framework.Plane(0.0f, 1.0f, 0.0f, 0.0f));
        }

        public override object Clone()
        {
            return new Ground(this);
        }

        public Shape CollisionShape
        {
            // The plane is built from constants alone, not from the actor's position or model.
            get { return this.cachedPlane; }
        }

        public bool EnableCollision
        {
            get {return true;}
            set {}
        }

        public CollidableType CollidableType()
        {
            return Physics.CollidableType.StaticPlane;
        }

        public override string ToString()
        {
            return "Ground";
        }

        /// <summary>
        /// Called when we collide with anything
        /// </summary>
        public void OnCollision(ICollidable anything)
        {
            
        }
    }
}
