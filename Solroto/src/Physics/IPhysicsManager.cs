/*
 * Exposes a PhysicsManager instance held by the implementing object.
 */
namespace Solroto.Physics
{
    public interface IPhysicsManager
    {
        PhysicsManager PhysicsManager { get; }
    }
}
