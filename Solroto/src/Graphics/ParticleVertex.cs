using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Solroto.Graphics
{
    public struct ParticleVertex
    {
        public Vector3 Position;
        public uint TexCoord;
        public Color Color;

        /// <summary>
        /// Offsets follow field order: a 12-byte position, a 4-byte packed coordinate at 12, and a
        /// 4-byte color at 16, giving the 20-byte stride.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3,
                VertexElementMethod.Default, VertexElementUsage.Position, 0),
            
            new VertexElement(0, 12, VertexElementFormat.Byte4,
                VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),

            new VertexElement(0, 16, VertexElementFormat.Color,
                VertexElementMethod.Default, VertexElementUsage.Color, 0)

        };

        /// <summary>
        /// The stride between vertices in bytes, it's better to refer to this than to use Marshal.SizeOf etc
        /// </summary>
        public const int SizeInBytes = 20;
    }
}
