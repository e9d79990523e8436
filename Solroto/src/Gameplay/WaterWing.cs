/*
 * Structure that rests on a height surface through IHeight and IFloater. Height is the bottom of
 * its bounding box, taken as position.Y minus half the box height, and the setter moves the centre
 * that far above the given value. It counts collisions with any Character, and on the 51st it
 * spawns an explosion, plays a sound and removes itself from the game state.
 */
using Microsoft.Xna.Framework;

using Solroto.Physics;
using Solroto.Gamestates;

namespace Solroto.Gameplay
{
    // an actor that can float on a HeightMap/terrain
    //
    public class WaterWing : Structure, IFloater, IHeight
    {
        public WaterWing(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
        }

        protected WaterWing(WaterWing thing)
            : base(thing)
        {
        }

        public override object Clone()
        {
            return new WaterWing(this);
        }

        public override string ToString()
        {
            return "WaterWing";
        }

        #region ICollidable Members

        /// <summary>
        /// Unlike the base class, this ignores EnableCollision and always reports StaticAABB.
        /// </summary>
        public override CollidableType CollidableType()
        {
            return Physics.CollidableType.StaticAABB;
        }        

        int _collisionCounter;

        public override void OnCollision(ICollidable other)
        {
            if (other is Character)
            {                
                // The pre-increment lets 50 contacts pass; the 51st triggers the explosion. Each
                // OnCollision call counts, so a long contact adds up quickly.
                if (++_collisionCounter > 50)
                {
                    gameState.EffectsManager.Explosion(position, 16);

                    BaseGame.SoundManager.PlaySoundOnce("explosion1");
                    gameState.QuickRemove(this);
                }
            }

            base.OnCollision(other);
        }

        #endregion

        #region IHeight Members

        public float Height
        {
            get
            {
                BoundingBox box = this.BoundingBox;

                // Example: a box from Y 2 to 6 gives halfHeight 2, so a position.Y of 4 reports a
                // Height of 2.
                float halfHeight = 0.5f * (box.Max.Y - box.Min.Y);

                return position.Y - halfHeight;
            }

            set
            {
                BoundingBox box = this.BoundingBox;

                float halfHeight = 0.5f * (box.Max.Y - box.Min.Y);

                // Setting Height to 2 with the same box puts position.Y at 4, which places the box
                // bottom on the surface.
                position.Y = value + halfHeight;
            }
        }

        #endregion
    }
}
