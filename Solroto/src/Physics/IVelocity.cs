/*
 * Contract for objects exposing a readable and writable 3D velocity.
 */
using Microsoft.Xna.Framework;

namespace Solroto.Physics
{
    public interface IVelocity
    {
        Vector3 Velocity { get; set; }
    }

}
