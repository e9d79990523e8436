using Microsoft.Xna.Framework;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    /// <summary>
    /// Flies straight, with no gravity, and explodes on the first enemy, structure, rock or ground
    /// it hits: what the flight path preview stops at.
    /// </summary>
    public class Rocket : ProjectileBase
    {
        private const float BLAST_RADIUS = 15;

        private bool exploded;

        public Rocket(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            Damage = 100;
        }

        public override void OnCollision(ICollidable thing)
        {
            if (thing is Enemy || thing is Structure || thing is Lump || thing is Ground)
            {
                Detonate();
            }
        }

        public override void Detonate()
        {
            // Only once, however many things it touches in the same step.
            if (!exploded)
            {
                exploded = true;
                Explode(Damage, BLAST_RADIUS);
            }
        }
    }
}
