using Microsoft.Xna.Framework;

using Solroto.Gameplay;
using Solroto.Graphics;

namespace Solroto.Gameplay
{
    /// <summary>
    /// * This was the first non-contrived type of interactible node
    /// </summary>
    public class WaterNode : Node
    {
        #region Fields
        Water water;
        #endregion

        #region Constructor
        /// <summary>
        /// Key difference of this constructor to the base class is that it sets a
        /// type and a transition model.
        /// </summary>
        public WaterNode(string modelName, GameState gameState)
            : base(modelName, gameState, NodeType.Water, "cannonbotWATER")
        {
            // This water is only the preview drawn while the node is not in place.
            this.water = new Water(position.Y, gameState, 0.35f);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// insert a new patch of geometry and then destroy ourselves
        /// </summary>
        /// <param name="player"></param>
        public override void CollideWithPlayer(Player player)
        {
            // Replaces the preview with fresh water at the node's height using the two-argument
            // form. The node then removes itself in the same step.
            water = new Water(position.Y, gameState);
            gameState.QuickInsert(water);
            gameState.QuickRemove(this);            
        }

        public override void DoTransparent(GameTime gameTime)
        {
            if (!InPlace)
            {
                water.DrawTransparent(gameTime);
            }
        }

        public override void Update(GameTime gameTime)
        {
            /// Inherit the base class so it can remove itself from 
            /// the game state if necessary. (See "BlinkOut" and "CollideWithPlayer")
            base.Update(gameTime);

            if (!InPlace)
            {
                /// make sure the water is always at the same level
                /// as the node, animate it.
                water.worldHeight = this.position.Y;
                // Geometry animates from total game time, so the waves stay continuous across
                // frames no matter what the frame rate is.
                float seconds = (float)gameTime.TotalGameTime.TotalSeconds;
                water.update_geometry(seconds);
            }
        }


        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        #endregion
    }
}
