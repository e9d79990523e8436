// Stand-in for the XNA Framework 3.1 (see README): the graphics device and everything drawn
// through it. There is no renderer: nothing is drawn. What SpriteBatch is asked to draw is kept as
// a list (each texture's asset name with its destination, and each string), and the list of the
// last finished frame (up to GraphicsDevice.Present) is the "screen" that the 'screen' command prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum ShaderProfile { VS_2_0, PS_2_0 }
    public enum MultiSampleType { None, FourSamples }
    public enum SurfaceFormat { Color }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum BlendFunction { Add }
    public enum CompareFunction { Always, Greater }
    public enum TextureAddressMode { Wrap, Clamp }
    public enum TextureFilter { None, Point, Linear }
    public enum PrimitiveType { LineList, TriangleList, TriangleStrip }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum RenderTargetUsage { DiscardContents, PreserveContents }
    public enum VertexElementFormat { Vector2, Vector3, Color, Byte4 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, TextureCoordinate, Color }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public byte R, G, B, A;
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(float r, float g, float b, float a) : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a)) { }
        public Color(Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }
        public Color(Color rgb, float alpha) : this(rgb.R, rgb.G, rgb.B, ToByte(alpha)) { }
        private static byte ToByte(float f) { return (byte)Math.Round(MathHelper.Clamp(f, 0, 1) * 255); }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color DarkBlue { get { return new Color(0, 0, 139, 255); } }
        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public bool Equals(Color o) { return this == o; }
        public override bool Equals(object o) { return o is Color && this == (Color)o; }
        public override int GetHashCode() { return R | G << 8 | B << 16 | A << 24; }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinDepth, MaxDepth;

        /// <summary>Object space to screen pixels; Z is the depth.</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = world * view * projection;
            Vector3 v = Vector3.Transform(source, m);
            float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            v /= w;
            return new Vector3((v.X + 1) * 0.5f * Width + X, (-v.Y + 1) * 0.5f * Height + Y,
                v.Z * (MaxDepth - MinDepth) + MinDepth);
        }
    }

    public class RenderState
    {
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool SeparateAlphaBlendEnabled { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
        public TextureFilter MagFilter { get; set; }
        public TextureFilter MinFilter { get; set; }
        public TextureFilter MipFilter { get; set; }
        public float MipMapLevelOfDetailBias { get; set; }
        public int MaxMipLevel { get; set; }
    }

    public class SamplerStateCollection
    {
        private readonly SamplerState[] states = { new SamplerState(), new SamplerState(), new SamplerState(), new SamplerState() };
        public SamplerState this[int index] { get { return states[index]; } }
    }

    public class GraphicsDevice : IDisposable
    {
        private static List<string> drawing = new List<string>();
        private static List<string> lastFrame = new List<string>();
        private static readonly object frameLock = new object();

        public GraphicsDevice(PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
            RenderState = new RenderState();
            SamplerStates = new SamplerStateCollection();
            Vertices = new VertexStreamCollection();
            Viewport = new Viewport { Width = presentationParameters.BackBufferWidth, Height = presentationParameters.BackBufferHeight, MaxDepth = 1 };
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public RenderState RenderState { get; private set; }
        public SamplerStateCollection SamplerStates { get; private set; }
        public Viewport Viewport { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        public void Clear(Color color) { }
        public void SetRenderTarget(int index, RenderTarget2D target) { }
        public IndexBuffer Indices { get; set; }
        public VertexStreamCollection Vertices { get; private set; }
        public void DrawIndexedPrimitives(PrimitiveType type, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void ResolveBackBuffer(ResolveTexture2D target) { }
        public void DrawUserPrimitives<T>(PrimitiveType type, T[] vertices, int offset, int count) { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType type, T[] vertices, int vertexOffset, int numVertices,
            short[] indices, int indexOffset, int primitiveCount) { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType type, T[] vertices, int vertexOffset, int numVertices,
            int[] indices, int indexOffset, int primitiveCount) { }

        /// <summary>Ends the frame: its draw list becomes the screen.</summary>
        public void Present()
        {
            lock (frameLock)
            {
                lastFrame = drawing;
                drawing = new List<string>();
            }
        }

        internal static void Record(string item)
        {
            lock (frameLock)
                drawing.Add(item);
        }

        internal static void PrintLastFrame(TextWriter writer)
        {
            lock (frameLock)
            {
                writer.WriteLine("screen: " + lastFrame.Count + " items");
                foreach (string item in lastFrame)
                    writer.WriteLine("  " + item);
            }
        }

        public void Dispose() { }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public string Name { get; set; }
        public virtual void Dispose() { }
    }

    public class Texture : GraphicsResource { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// A null device is accepted in this stub, while XNA's Texture2D throws for one.
        /// </summary>
        public Texture2D(GraphicsDevice device, int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice device, int width, int height, int levels, SurfaceFormat format)
            : base(device, width, height) { Name = "(back buffer)"; }
    }

    public class RenderTarget2D : GraphicsResource
    {
        private readonly Texture2D texture;
        public RenderTarget2D(GraphicsDevice device, int width, int height, int levels, SurfaceFormat format)
        { Width = width; Height = height; texture = new Texture2D(device, width, height) { Name = "(render target)" }; }
        public RenderTarget2D(GraphicsDevice device, int width, int height, int levels, SurfaceFormat format,
            MultiSampleType type, int quality) : this(device, width, height, levels, format) { }
        public RenderTarget2D(GraphicsDevice device, int width, int height, int levels, SurfaceFormat format,
            MultiSampleType type, int quality, RenderTargetUsage usage) : this(device, width, height, levels, format) { }
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>The same texture each time, as in XNA.</summary>
        public Texture2D GetTexture() { return texture; }
    }

    public class SpriteFont
    {
        public int LineSpacing { get; internal set; }
    }

    /// <summary>Draws nothing; each Draw and DrawString is added to the frame's draw list.</summary>
    public class SpriteBatch : IDisposable
    {
        public SpriteBatch(GraphicsDevice device) { GraphicsDevice = device; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// No Begin/End pairing is checked in this stub, while XNA throws when Draw is called
        /// outside Begin and End.
        /// </summary>
        public void Begin() { }
        public void Begin(SpriteBlendMode blend, SpriteSortMode sort, SaveStateMode save) { }
        public void End() { }

        public void Draw(Texture2D texture, Rectangle dest, Color color)
        {
            record(texture, dest);
        }
        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            record(texture, new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height));
        }
        public void Draw(Texture2D texture, Rectangle dest, Rectangle? source, Color color, float rotation,
            Vector2 origin, SpriteEffects effects, float depth)
        {
            // Only the destination is recorded: source, rotation, origin and flips are ignored,
            // though XNA applies them.
            record(texture, dest);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float depth)
        {
            int w = source.HasValue ? source.Value.Width : texture.Width, h = source.HasValue ? source.Value.Height : texture.Height;
            // The recorded rectangle is unrotated and unflipped, unlike what XNA draws.
            record(texture, new Rectangle((int)(position.X - origin.X * scale), (int)(position.Y - origin.Y * scale), (int)(w * scale), (int)(h * scale)));
        }
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            GraphicsDevice.Record("\"" + text.Replace("\n", "\\n") + "\" " + (int)position.X + "," + (int)position.Y);
        }

        private static void record(Texture2D texture, Rectangle dest)
        {
            GraphicsDevice.Record((texture == null ? "(null)" : texture.Name) + " " + dest.X + "," + dest.Y + " " + dest.Width + "x" + dest.Height);
        }

        public void Dispose() { }
    }

    public class EffectParameter
    {
        private object value;
        public EffectParameter(string name) { Name = name; }
        public string Name { get; private set; }
        public void SetValue(float v) { value = v; }
        public void SetValue(Matrix v) { value = v; }
        public void SetValue(Matrix[] v) { value = v; }
        public void SetValue(Vector3 v) { value = v; }
        public void SetValue(Texture v) { value = v; }
        public float GetValueSingle() { return value is float ? (float)value : 0f; }
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();
        internal void Add(EffectParameter p) { parameters[p.Name] = p; }
        /// <summary>Null for a name the effect lacks, as in XNA.</summary>
        public EffectParameter this[string name]
        {
            get { EffectParameter p; return parameters.TryGetValue(name, out p) ? p : null; }
        }
    }

    public class EffectPass
    {
        public EffectPass(string name) { Name = name; }
        public string Name { get; private set; }
        public void Begin() { }
        public void End() { }
    }

    public class EffectPassCollection : List<EffectPass>
    {
        public EffectPass this[string name] { get { return Find(p => p.Name == name); } }
    }

    public class EffectTechnique
    {
        /// <summary>
        /// Every technique gets one pass named P0, whatever the effect file defines.
        /// </summary>
        public EffectTechnique(string name) { Name = name; Passes = new EffectPassCollection(); Passes.Add(new EffectPass("P0")); }
        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public class EffectTechniqueCollection : List<EffectTechnique>
    {
        public EffectTechnique this[string name] { get { return Find(t => t.Name == name); } }
    }

    /// <summary>Keeps the parameter and technique names read from its content; draws nothing.</summary>
    public class Effect : GraphicsResource
    {
        public Effect(IEnumerable<string> parameters, IEnumerable<string> techniques)
        {
            Parameters = new EffectParameterCollection();
            foreach (string p in parameters)
                Parameters.Add(new EffectParameter(p));
            Techniques = new EffectTechniqueCollection();
            foreach (string t in techniques)
                Techniques.Add(new EffectTechnique(t));
            CurrentTechnique = Techniques.Count > 0 ? Techniques[0] : null;
        }
        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }
        public void Begin() { }
        public void Begin(SaveStateMode mode) { }
        public void End() { }
    }

    public class VertexBuffer : GraphicsResource { }
    public class IndexBuffer : GraphicsResource { }

    public class VertexStream
    {
        public void SetSource(VertexBuffer buffer, int offset, int stride) { }
    }

    public class VertexStreamCollection
    {
        private readonly VertexStream[] streams = { new VertexStream(), new VertexStream() };
        public VertexStream this[int index] { get { return streams[index]; } }
    }

    /// <summary>A mesh's one part; it holds no geometry here.</summary>
    public class ModelMeshPart
    {
        public int StreamOffset { get; private set; }
        public int VertexStride { get; private set; }
        public int BaseVertex { get; private set; }
        public int NumVertices { get; private set; }
        public int StartIndex { get; private set; }
        public int PrimitiveCount { get; private set; }
    }

    public class ModelMesh
    {
        public ModelMesh(string name, BoundingSphere sphere, Effect effect)
        {
            Name = name;
            BoundingSphere = sphere;
            // One effect and one part per mesh, while an XNA mesh has an effect for each of its
            // parts.
            Effects = new List<Effect> { effect };
            MeshParts = new List<ModelMeshPart> { new ModelMeshPart() };
        }
        public string Name { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }
        public List<Effect> Effects { get; private set; }
        public List<ModelMeshPart> MeshParts { get; private set; }
        /// <summary>
        /// VertexBuffer and IndexBuffer are never set, so they stay null, unlike on a model XNA
        /// loads.
        /// </summary>
        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }
        public void Draw() { }
    }

    public class ModelBone
    {
        public ModelBone(string name, int index, Matrix transform) { Name = name; Index = index; Transform = transform; }
        public string Name { get; private set; }
        public int Index { get; private set; }
        public Matrix Transform { get; set; }
    }

    public class Model
    {
        public Model(List<ModelMesh> meshes, List<ModelBone> bones, object tag)
        {
            Meshes = meshes;
            Bones = bones;
            Tag = tag;
        }
        public List<ModelMesh> Meshes { get; private set; }
        public List<ModelBone> Bones { get; private set; }
        public object Tag { get; set; }
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destination)
        {
            // Copies each bone's own Transform. XNA multiplies in the parent bones' transforms, so
            // the results match only where every parent is identity.
            for (int i = 0; i < Bones.Count; i++)
                destination[i] = Bones[i].Transform;
        }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat format, VertexElementMethod method,
            VertexElementUsage usage, byte usageIndex) { }
    }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(GraphicsDevice device, VertexElement[] elements) { }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate) { Position = position; TextureCoordinate = textureCoordinate; }
        /// <summary>
        /// Empty in this stub, while XNA's lists the position and texture coordinate elements.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[0];
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }
        /// <summary>
        /// Empty in this stub, while XNA's lists the position and color elements.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[0];
    }
}

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct Byte4
    {
        /// <summary>
        /// Each float is cast to a byte, which truncates, while XNA rounds and clamps each value to
        /// 0..255.
        /// </summary>
        public Byte4(float x, float y, float z, float w) { PackedValue = (uint)((byte)x | (byte)y << 8 | (byte)z << 16 | (byte)w << 24); }
        public uint PackedValue { get; set; }
    }
}
