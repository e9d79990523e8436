/*
 * A gravity-affected projectile that turns into a Decoy on landing. Hitting a Structure or Ground
 * requests four smoke effects at its position, inserts a new Decoy built from the "decoyA" model
 * at the same spot and removes the bomb; collisions with anything else are ignored.
 */
using Solroto.Base;
using Solroto.Physics;
using Microsoft.Xna.Framework;

namespace Solroto.Gameplay
{
    public class DecoyBomb : ProjectileBase
    {
        public DecoyBomb(string modelName, GameState gameState) : base (modelName, gameState)
        {
            gravity = PhysicsConstants.Gravity;
        }
        public override void OnCollision(ICollidable thing)
        {
            if (thing is Structure || thing is Ground)
            {
                gameState.EffectsManager.Smoke(this.Position);
                gameState.EffectsManager.Smoke(this.Position);
                gameState.EffectsManager.Smoke(this.Position);
                gameState.EffectsManager.Smoke(this.Position);
                
                Decoy d = new Decoy("decoyA", gameState);
                d.Position = this.position;
                gameState.QuickInsert(d);

                gameState.QuickRemove(this);
            }
        }
        public override void Detonate()
        {
            
        }
    }
}
