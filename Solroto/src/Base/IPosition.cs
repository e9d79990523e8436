/*
 * Gives an object a readable and writable 3D world position.
 */
using Microsoft.Xna.Framework;

namespace Solroto.Base
{
    public interface IPosition
    {
        Vector3 Position { get; set; }
    }
}
