/*
 * Holds a model's skinning data and bounding box together in one object.
 */
using Microsoft.Xna.Framework;

namespace Solroto.Graphics
{
    public class ExtraData
    {
        public SkinningData skinningData;
        public BoundingBox boundingBox;
    }
}
