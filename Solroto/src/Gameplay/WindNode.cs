/*
 * A pickup node that shows an arrow pointing left or right. When the player touches it, it
 * replaces any wind in the scene with one blowing its way, then removes itself.
 */
using System;
using Microsoft.Xna.Framework;

namespace Solroto.Gameplay {
    public class WindNode : Node,IRotateable {
        private float angle;

        public WindNode(string modelName,GameState gameState)
            : base(modelName, gameState, NodeType.Wind, "cannonbotWIND") {
        }

        public override void DoTransparent(GameTime gameTime) {
            var model = BaseGame.AssetManager.GetModel("arrow");
            var trans = Matrix.CreateTranslation(position.X, position.Y, position.Z);
            var rot=Matrix.CreateFromYawPitchRoll(0.0f, 0.0f, angle);
            var scale = Matrix.CreateScale(this.scale);
            var world = scale * rot *  trans;

            // Shifts the arrow 10 units along X toward where it points: +10 at angle 0 and -10 at
            // π.
            world.M41 += 10.0f * (float)Math.Cos(angle);
            model.Render(world);
        }

        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);
        }

        public float Angle {
            get { return angle; }
            // Snaps to one of two directions by comparing the new value with the current angle:
            // from 0, setting -0.3 gives π; from π, setting 4 gives 0.
            set {
                float delta = value - angle;
                if (delta < 0.0f)
                    angle = (float)Math.PI;
                else
                    angle = 0.0f;
            }
        }

        public override void CollideWithPlayer(Player player) {
            Wind wind = new Wind(gameState, angle);
            // Old winds are removed first, so the new one is the only Wind object in the state
            // right after insertion.
            gameState.RemoveObjects<Wind>();
            gameState.QuickInsert(wind);
            gameState.QuickRemove(this);
        }
    }
}
