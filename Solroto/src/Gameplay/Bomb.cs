/*
 * Bomb projectile that uses physics gravity, deals InstantDeath damage, and detonates on touching
 * ground or a character. Detonate shows an explosion effect at its position, removes the bomb from
 * the game state, plays a sound and vibrates the controller for a quarter second.
 */
using System;
using Microsoft.Xna.Framework;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public class Bomb : ProjectileBase
    {
        /// <summary>
        /// Shared tally, raised by each construction and lowered only after a collision-triggered
        /// detonation.
        /// </summary>
        private static int count = 0;
        
        public Bomb(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            gravity = PhysicsConstants.Gravity;
            damageType = DamageType.InstantDeath;
            BlastRadius = 40;
            count++;
        }

        override public void OnCollision(ICollidable thing)
        {
            if (thing is Ground || thing is Character)
            {
                Detonate();
                count--;
            }            
        }

        public float BlastRadius { get; set; }

        override public void Detonate()
        {
            gameState.EffectsManager.Explosion(position, 16);
            gameState.QuickRemove(this);
            BaseGame.SoundManager.PlaySoundOnce("explosion1");
            BaseGame.InputManager.Vibration(TimeSpan.FromSeconds(0.25), 1);
        }

        override public void Update(GameTime gameTime)
        {
        }
    }
}
