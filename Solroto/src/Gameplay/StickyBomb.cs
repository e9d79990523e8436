/*
 * A projectile that flies under gravity, sticks to the first actor it hits, rides along with it
 * and explodes two seconds later.
 */
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Graphics;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public class StickyBomb : ProjectileBase
    {
        enum State
        {
            Dead,
            Flying,
            CountDown
        }
        State state;
        Actor host;
        Vector3 offset;

        public StickyBomb(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            state = State.Flying;
            gravity = PhysicsConstants.Gravity;
            radiusScale = 0.5f;
        }

        public override void Update(GameTime gameTime)
        {
            if (state == State.CountDown)
            {
                // While stuck, the bomb keeps the offset from its host that it had at impact.
                // Example: a hit at (10,2,0) on a host at (8,0,0) stores (2,2,0), and when the
                // host reaches (9,0,0) the bomb sits at (11,2,0).
                position = host.Position + offset;
            }
        }

        public override void Detonate()
        {
            // Only a stuck bomb explodes, and it then becomes Dead, so an early Detonate and the
            // scheduled one cannot both explode.
            if (state == State.CountDown)
            {
                Explode(1000, 15);
                state = State.Dead;
            }
        }

        public override void OnCollision(ICollidable thing)
        {
            if (thing is Player || thing is Node || thing is ProjectileBase)
            {
                return;
            }
            velocity = Vector3.Zero;
            // Leaving the collision set stops later contacts from re-sticking or rescheduling. The
            // thing hit must be an Actor, or host is null and the offset line throws.
            gameState.RemoveCollidable(this);
            host = thing as Actor;
            offset = position - host.Position;
            state = State.CountDown;
            gameState.EventManager.ScheduleEvent(Detonate, 2.0f);
        }
    }
}
