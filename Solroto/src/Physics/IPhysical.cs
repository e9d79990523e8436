/*
 * Collidable with velocity, mass, friction, elasticity, gravity, previous position and an integer
 * flag.
 */
using Microsoft.Xna.Framework;

namespace Solroto.Physics
{
    public interface IPhysical : ICollidable, IVelocity
    {
        float Mass { get; set; }
        Vector3 LastPosition { get; set; }
        float Friction { get; set; }
        float Elasticity { get; set; }
        float Gravity { get; set; }
        int Flag { get; set; }
    }
}
