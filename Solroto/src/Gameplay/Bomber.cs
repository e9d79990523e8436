/*
 * A flying enemy that moves by its velocity each frame and drops bombs on a timer that reschedules
 * itself in its state's event manager.
 */
using Microsoft.Xna.Framework;
using Solroto.Graphics;
using Solroto.Base;
using Solroto.Physics;

namespace Solroto.Gameplay {
    public class Bomber : Actor,IVelocity {
        /// <summary>
        /// Checked after each drop: clearing it ends the chain once the drop that is already
        /// scheduled has fired.
        /// </summary>
        public static bool DropBombs=true;
        public Bomber(string modelName, GameState gameState)
            : base(modelName, gameState) {
            // The first drop comes 0 to 0.5 seconds after creation.
            gameState.EventManager.ScheduleEvent(drop_bomb, Helper.RandomBetween(0.0f, 0.5f));
        }

        private Vector3 velocity;
        public Vector3 Velocity {
            get { return velocity; }
            set { velocity = value; }
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
            float adjDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Velocity is per second; at 1/60 s a frame, a velocity of (6,0,0) moves the bomber
            // 0.1 units.
            position += velocity * adjDelta;
        }

        private void drop_bomb() {
            Bomb bomb = new Bomb("grenadeA", gameState);
            // The bomb starts 0.5 below on Z and inherits the bomber's velocity; later drops
            // follow every 0.5 to 1.0 seconds.
            Vector3 pos = this.position;
            pos.Z -= 0.5f;
            bomb.Scale = 0.0015f;
            bomb.Position = pos;
            bomb.Velocity = this.velocity;
            bomb.BlastRadius = 200.0f;
            gameState.QuickInsert(bomb);
            if (DropBombs) {
                float time = Helper.RandomBetween(0.5f, 1.0f);
                gameState.EventManager.ScheduleEvent(drop_bomb, time);
            }
        }
    }
}
