/*
 * Collision type tags, and the contract for collidable objects: a shape, an on/off switch, a type
 * tag and a collision callback.
 */
using Solroto.Base;

namespace Solroto.Physics
{
    public enum CollidableType : sbyte
    {
        Invalid                     = -1,
        None                        = 0,   
        StaticPlane                 = 1,
        StaticAABB                  = 2,   
        StaticSphere                = 3,   
        DynamicAABB                 = 4,  
        DynamicSphere               = 5,  
        InertPlane                  = 6,  
        InertDynamicSphere          = 7,

        /// <summary>
        /// Count follows the last real value, so it equals 8, the number of tags from None to
        /// InertDynamicSphere.
        /// </summary>
        Count
    };

    public interface ICollidable : IPosition, IGameObject
    {
        Shape CollisionShape { get; }
        bool EnableCollision { get; set; }

        CollidableType CollidableType();
        void OnCollision(ICollidable thing);
    }
}
