/*
 * Level switch actor whose collision sphere comes from its bounding sphere, with radiusScale 0.5.
 * When the player touches it, it leaves the collidable set, ends the level as HitSwitch, and
 * blinks out. Its collision cannot be switched off, because the EnableCollision setter ignores its
 * value.
 */
using Microsoft.Xna.Framework;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public class LevelSwitch : Actor, ICollidable
    {
        public LevelSwitch(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            this.radiusScale = 0.5f;
        }
        protected LevelSwitch(LevelSwitch thing)
            : base(thing)
        {
        }

        public override object Clone()
        {
            return new LevelSwitch(this);
        }

        #region ICollidable

        public Shape CollisionShape
        {
            get
            {
                // Builds a new Sphere on every read.
                return new Sphere(BoundingSphere);
            }
        }

        public bool EnableCollision
        {
            get { return true; }
            set { }
        }

        public override string ToString()
        {
            return "LevelSwitch";
        }

        public CollidableType CollidableType()
        {
            return Solroto.Physics.CollidableType.None;
        }

        public void OnCollision(ICollidable thing)
        {
            if (thing is Player)
            {
                gameState.RemoveCollidable(this);
                // Comparing the top state's name keeps EndLevel from running again while the
                // LevelEnd state is already showing.
                if (BaseGame.GameStateManager.Peek().ToString() != "LevelEnd")
                    Solroto.Gamestates.Global.EndLevel(Solroto.Gamestates.Global.EndType.HitSwitch);
                this.BlinkOut();
            }
        }

        #endregion
    }
}
