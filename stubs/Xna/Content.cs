// Stand-in for the XNA Framework 3.1 (see README): loading content. As in XNA, Load<T>(name) opens
// RootDirectory + name + ".xnb", caches it, and throws ContentLoadException when it is missing.
// A placeholder .xnb here is XML: <XnaContent Type="..."> holding the values in the order a
// ContentReader reads them, one element a value (a vector or matrix as its numbers, space
// separated; a nested object as an element with its own Type, or with none for null). The
// stand-in reads its own types; the game's types are read by the game's own ContentTypeReader<T>
// classes, found by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            string file = Path.Combine(RootDirectory ?? "", assetName) + ".xnb";
            lock (loaded)
            {
                object asset;
                if (loaded.TryGetValue(file, out asset))
                    return (T)asset;
                if (!File.Exists(file))
                    throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
                XElement root;
                try
                {
                    root = XDocument.Load(file).Root;
                }
                catch (Exception e)
                {
                    throw new ContentLoadException("Error loading \"" + assetName + "\". Bad content.", e);
                }
                ContentReader reader = new ContentReader(this, Path.GetFileNameWithoutExtension(file), root.Elements());
                asset = reader.ReadTyped(typeof(T), (string)root.Attribute("Type"));
                loaded[file] = asset;
                return (T)asset;
            }
        }

        /// <summary>
        /// Only empties the cache; XNA's Unload also disposes every loaded asset that is
        /// IDisposable, so assets here stay usable after it.
        /// </summary>
        public void Unload() { lock (loaded) loaded.Clear(); }
        public void Dispose() { Unload(); }
    }

    public abstract class ContentTypeReader
    {
        internal abstract Type TargetType { get; }
        internal abstract object ReadObject(ContentReader input);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected internal abstract T Read(ContentReader input, T existingInstance);
        internal override Type TargetType { get { return typeof(T); } }
        internal override object ReadObject(ContentReader input) { return Read(input, default(T)); }
    }

    public sealed class ContentReader
    {
        private static Dictionary<string, ContentTypeReader> readers;
        private readonly IEnumerator<XElement> values;

        internal ContentReader(ContentManager manager, string assetName, IEnumerable<XElement> values)
        {
            ContentManager = manager;
            AssetName = assetName;
            this.values = values.GetEnumerator();
        }

        public ContentManager ContentManager { get; private set; }
        public string AssetName { get; private set; }

        private XElement next()
        {
            if (!values.MoveNext())
                throw new ContentLoadException("Error loading \"" + AssetName + "\". Too few values.");
            return values.Current;
        }

        private float[] numbers(int count)
        {
            XElement e = next();
            float[] result = e.Value.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (result.Length != count)
                throw new ContentLoadException("Error loading \"" + AssetName + "\". " + e.Name + " needs " + count + " numbers.");
            return result;
        }

        public int ReadInt32() { return int.Parse(next().Value.Trim(), CultureInfo.InvariantCulture); }
        public float ReadSingle() { return numbers(1)[0]; }
        public bool ReadBoolean() { return bool.Parse(next().Value.Trim()); }
        public string ReadString() { return next().Value; }
        public Vector3 ReadVector3() { float[] v = numbers(3); return new Vector3(v[0], v[1], v[2]); }
        public Matrix ReadMatrix()
        {
            float[] m = numbers(16);
            return new Matrix(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
        }

        /// <summary>The next value is an object: an element with a Type attribute, or null without one.</summary>
        public T ReadObject<T>()
        {
            XElement e = next();
            string type = (string)e.Attribute("Type");
            if (type == null)
                return default(T);
            return (T)new ContentReader(ContentManager, AssetName, e.Elements()).ReadTyped(typeof(T), type);
        }

        /// <summary>
        /// The existing instance is dropped and the type reader always gets default(T), whereas XNA
        /// passes the instance on to it.
        /// </summary>
        public T ReadObject<T>(T existingInstance) { return ReadObject<T>(); }

        internal object ReadTyped(Type wanted, string typeName)
        {
            ContentTypeReader reader;
            if (!Readers.TryGetValue(typeName ?? wanted.Name, out reader))
                throw new ContentLoadException("Error loading \"" + AssetName + "\". No reader for " + (typeName ?? wanted.Name) + ".");
            object result = reader.ReadObject(this);
            if (!wanted.IsInstanceOfType(result))
                throw new ContentLoadException("Error loading \"" + AssetName + "\". " + reader.TargetType.Name + " is not " + wanted.Name + ".");
            if (values.MoveNext())
                throw new ContentLoadException("Error loading \"" + AssetName + "\". Unread value " + values.Current.Name + ".");
            return result;
        }

        /// <summary>
        /// Built once, on first use, from the assemblies loaded at that moment, and keyed by the
        /// target type's short name, so a later reader for a type with the same short name replaces
        /// an earlier one; XNA instead uses the readers named in the .xnb header.
        /// </summary>
        private static Dictionary<string, ContentTypeReader> Readers
        {
            get
            {
                if (readers == null)
                {
                    Dictionary<string, ContentTypeReader> found = new Dictionary<string, ContentTypeReader>();
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        foreach (Type t in types)
                            if (typeof(ContentTypeReader).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                            {
                                ContentTypeReader r = (ContentTypeReader)Activator.CreateInstance(t);
                                found[r.TargetType.Name] = r;
                            }
                    }
                    readers = found;
                }
                return readers;
            }
        }
    }

    internal class Texture2DReader : ContentTypeReader<Texture2D>
    {
        protected internal override Texture2D Read(ContentReader input, Texture2D existing)
        {
            // Holds only a size and the asset's name, with no graphics device and no pixel data;
            // XNA's texture reader also reads the surface format, mip levels and pixels.
            return new Texture2D(null, input.ReadInt32(), input.ReadInt32()) { Name = input.AssetName };
        }
    }

    internal class SpriteFontReader : ContentTypeReader<SpriteFont>
    {
        protected internal override SpriteFont Read(ContentReader input, SpriteFont existing)
        {
            return new SpriteFont { LineSpacing = input.ReadInt32() };
        }
    }

    internal class EffectReader : ContentTypeReader<Effect>
    {
        private static readonly char[] space = { ' ' };
        protected internal override Effect Read(ContentReader input, Effect existing)
        {
            // Reads only lists of parameter and technique names; XNA reads compiled effect code
            // and builds the effect from it.
            string parameters = input.ReadString(), techniques = input.ReadString();
            return new Effect(parameters.Split(space, StringSplitOptions.RemoveEmptyEntries),
                techniques.Split(space, StringSplitOptions.RemoveEmptyEntries)) { Name = input.AssetName };
        }
    }

    /// <summary>Meshes (name, bounding sphere, effect), bones (name, transform), then the Tag.</summary>
    internal class ModelReader : ContentTypeReader<Model>
    {
        protected internal override Model Read(ContentReader input, Model existing)
        {
            List<ModelMesh> meshes = new List<ModelMesh>();
            for (int count = input.ReadInt32(); count > 0; count--)
                meshes.Add(new ModelMesh(input.ReadString(), new BoundingSphere(input.ReadVector3(), input.ReadSingle()),
                    input.ReadObject<Effect>()));
            List<ModelBone> bones = new List<ModelBone>();
            for (int count = input.ReadInt32(); count > 0; count--)
                bones.Add(new ModelBone(input.ReadString(), bones.Count, input.ReadMatrix()));
            return new Model(meshes, bones, input.ReadObject<object>());
        }
    }

    internal class SoundEffectReader : ContentTypeReader<SoundEffect>
    {
        protected internal override SoundEffect Read(ContentReader input, SoundEffect existing)
        {
            // Reads only a length; XNA reads the wave format and the sample data.
            return new SoundEffect(input.AssetName, TimeSpan.FromSeconds(input.ReadSingle()));
        }
    }

    internal class VideoReader : ContentTypeReader<Video>
    {
        protected internal override Video Read(ContentReader input, Video existing)
        {
            return new Video(input.AssetName, TimeSpan.FromSeconds(input.ReadSingle()), input.ReadInt32(), input.ReadInt32());
        }
    }

    internal class SongReader : ContentTypeReader<Song>
    {
        protected internal override Song Read(ContentReader input, Song existing)
        {
            return new Song(input.AssetName, TimeSpan.FromSeconds(input.ReadSingle()));
        }
    }
}
