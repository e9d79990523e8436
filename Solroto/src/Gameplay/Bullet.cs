/*
 * A short-lived projectile that deals no damage and draws its model at a tiny scale. It removes
 * itself from the game state one second after it is reset, or on its first collision with anything
 * that is not another bullet. The constructor zeroes the time counter through Reset, and Update
 * then adds frame time to it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Solroto;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public class Bullet : ProjectileBase
    {
        /// <summary>
        /// Removal happens on the first Update whose running total reaches this value, so the
        /// actual lifetime rounds up to a whole frame.
        /// </summary>
        private static readonly TimeSpan LIFE_TIME = TimeSpan.FromSeconds(1);

        TimeSpan elapsed;

        #region Constructors
        public Bullet(GameState gamestate)
            : base("bullet", gamestate)
        {
            Damage = 0;
            Scale = .005f;
            Reset();
        }
        #endregion

        #region Methods
        public override void Detonate() {}

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public override void OnCollision(ICollidable thing)
        {
            // Make sure it isn't a node of our own type, otherwise, it would collide with itself.
            if (!(thing is Bullet))
                remove();
        }

        private void Reset(){
            elapsed = TimeSpan.Zero;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            elapsed += gameTime.ElapsedGameTime;
            if (elapsed >= LIFE_TIME) {
                remove();
            }
        }

        private void remove() {
            gameState.QuickRemove(this);
        }

        #endregion
    }
}
