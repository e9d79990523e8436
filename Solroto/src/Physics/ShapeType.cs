/*
 * Collision shape tags stored as sbyte; Count equals 4, the number of real shapes.
 */
namespace Solroto.Physics
{
    public enum ShapeType : sbyte
    {
        Invalid     = -1,
        Sphere      = 0,
        AABB        = 1,
        Plane       = 2,
        Segment     = 3,   // ray casting

        Count
    };
}
