/*
 * Runs a fixed pool of 512 particles for one effect whose parameters come from a key/value text
 * file. The constructor reads the file, allocates the pool and builds a fixed index buffer of two
 * triangles per particle. Start takes particles from the free queue and gives them random size,
 * lifetime, spin and direction. Update moves live particles and returns expired ones to the queue.
 * Draw rebuilds four vertices per live particle and issues one indexed draw call;
 * AnimatedTextureParticleEffect only changes which texture that call binds.
 */
namespace Solroto.Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Each particle is either active or in the free queue, never both, so particles.Length -
    /// free.Count is the live count that Update and Draw rely on.
    /// </summary>
    public class ParticleEffect : IDisposable
    {
        /// <summary>
        /// Separators for the key/value lines in the effect file.
        /// </summary>
        private static readonly char[] split = new char[] { ' ', '\t' };

        private const int MAX_PARTICLES = 512;
        /// <summary>
        /// Particle scales are divided by this before being packed into a byte, so 0..32 maps to
        /// 0..255.
        /// </summary>
        private const float MAX_SCALE = 32f;

        private Particle[] particles;
        private Queue<Particle> free;
        /// <summary>
        /// Built once in the constructor and never changed; six indices per particle slot.
        /// </summary>
        private short[] indices;
        /// <summary>
        /// Rebuilt on each Draw; only the first four entries per live particle are filled.
        /// </summary>
        private ParticleVertex[] verts;
        private VertexDeclaration decl;

        private Effect effect;

        // part that load_from_disk take care of
        private Texture2D _texture;

        private float MinSpeed;
        private float MaxSpeed;

        private float MinSize;
        private float MaxSize;

        private float MinOmega;
        private float MaxOmega;

        private float MinAccel;
        private float MaxAccel;

        private float MinLife;
        private float MaxLife;

        private Vector3 Wind;

        private AccelMode AccelMode;
        private BlendMode BlendMode;

        /// <summary>
        /// The finalizer also releases the vertex declaration if Dispose was not called.
        /// </summary>
        ~ParticleEffect()
        {
            Dispose();
        }

        /// <summary>
        /// Releases only the vertex declaration; a second call does nothing because the field is
        /// nulled.
        /// </summary>
        public void Dispose()
        {
            if (decl != null)
            {
                decl.Dispose();
                decl = null;
            }
        }

        /// <summary>
        /// The file is loaded before the pool is built, so a missing or malformed file throws
        /// before any particle exists.
        /// </summary>
        public ParticleEffect(GraphicsDevice device, string filename)
        {
            decl = new VertexDeclaration(device, ParticleVertex.VertexElements);

            // create and estimated number of particles we will need for the maximum
            particles = new Particle[MAX_PARTICLES];
            free = new Queue<Particle>(MAX_PARTICLES);

            // Four vertices and six indices per particle; 512 * 4 = 2048 vertices keeps every
            // index within short range.
            verts = new ParticleVertex[4 * MAX_PARTICLES];
            indices = new short[6 * MAX_PARTICLES];

            // load from disk
            load_from_disk(filename);

            // create indices and setup storage
            int index = 0;
            for (int i = 0; i < MAX_PARTICLES; i++)
            {
                var p = new Particle();
                particles[i] = p;
                free.Enqueue(p);

                // Slot i gets triangles (4i, 4i+1, 4i+2) and (4i, 4i+2, 4i+3), matching the four
                // vertices update_geometry writes per particle; slot 1, for example, uses 4,5,6
                // and 4,6,7.
                indices[index++] = (short)(i * 4);
                indices[index++] = (short)(i * 4 + 1);
                indices[index++] = (short)(i * 4 + 2);

                indices[index++] = (short)(i * 4);
                indices[index++] = (short)(i * 4 + 2);
                indices[index++] = (short)(i * 4 + 3);
            }
        }

        /// <summary>
        /// Lines are "Key Value" separated by spaces or tabs; blank lines and lines starting with
        /// // are skipped, unknown keys are ignored.
        /// </summary>
        private void load_from_disk(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            string texture = null;
            string effectName = "Particle";

            while (sr.EndOfStream == false)
            {
                var line = sr.ReadLine().Trim();
                if (string.IsNullOrEmpty(line) || line.StartsWith("//")) continue;
                // A key with no value makes split[1] throw IndexOutOfRangeException; tokens after
                // the second are ignored.
                var split = line.Split(ParticleEffect.split, StringSplitOptions.RemoveEmptyEntries);
                var lhs = split[0];
                var rhs = split[1];

                switch (lhs)
                {
                    case "Texture":
                        texture = rhs;
                        break;

                    case "MinSpeed":
                        // Numbers parse with the invariant culture, so a decimal point is expected
                        // whatever the machine's locale.
                        MinSpeed = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MaxSpeed":
                        MaxSpeed = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MinSize":
                        MinSize = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MaxSize":
                        MaxSize = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    // The rotation-speed keys fill the Omega fields, which set RotSpeed in Start.
                    case "MinRotSpeed":
                        MinOmega = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MaxRotSpeed":
                        MaxOmega = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MinAccel":
                        MinAccel = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MaxAccel":
                        MaxAccel = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MinLife":
                        MinLife = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "MaxLife":
                        MaxLife = float.Parse(rhs, CultureInfo.InvariantCulture);
                        break;

                    case "Wind":
                        Wind = Helper.ParseVector3(rhs);
                        break;

                    // Enum names must match a member exactly; Enum.Parse throws ArgumentException
                    // for an unknown name.
                    case "AccelMode":
                        AccelMode = (AccelMode)Enum.Parse(typeof(AccelMode), rhs);
                        break;

                    case "BlendMode":
                        BlendMode = (BlendMode)Enum.Parse(typeof(BlendMode), rhs);
                        break;
                }
            }
            sr.Close();

            // The shader name is always Particle; only the texture comes from the file, looked up
            // by file name without directory or extension, so smoke.png is requested as smoke.
            effect = BaseGame.AssetManager.GetShader(effectName).Effect; 
            _texture = BaseGame.AssetManager.GetTexture(Path.GetFileNameWithoutExtension(texture));
        }

        /// <summary>
        /// Dequeues num_particles particles from the pool; asking for more than are free makes
        /// Queue.Dequeue throw InvalidOperationException.
        /// </summary>
        public void Start(Vector3 where, Vector3? baseVelocity, int num_particles)
        {
            for (int i = 0; i < num_particles; i++) {
                Particle p = free.Dequeue();
                p.Active = true;
                p.Rotation = 0;
                p.ElapsedLife = TimeSpan.Zero;
                p.Position = where;
                p.Scale = Helper.RandomBetween(MinSize, MaxSize);
                p.LifeTime = TimeSpan.FromSeconds(Helper.RandomBetween(MinLife, MaxLife));
                p.RotSpeed = Helper.RandomBetween(MinOmega, MaxOmega);
                // direction is of a life of its own
                Vector3 d = Helper.RandomDirection3D();
                p.Velocity = d * Helper.RandomBetween(MinSpeed, MaxSpeed);
                // Acceleration is set after this addition, so InverseVelocity divides the full
                // velocity by the lifetime. With velocity (10,0,0) and a 2 s life the acceleration
                // is (-5,0,0) plus Wind, which brings velocity to zero at the end of life when
                // Wind is zero.
                if (baseVelocity != null)
                    p.Velocity += baseVelocity.Value;

                // constant acceleration (thrust)
                if (AccelMode == AccelMode.Normal)
                    p.Acceleration = d * Helper.RandomBetween(MinAccel, MaxAccel) + Wind;
                // linear deceleration (drag)
                else if (AccelMode == AccelMode.InverseVelocity)
                    p.Acceleration = -p.Velocity / (float)p.LifeTime.TotalSeconds + Wind;
            }
        }

        /// <summary>
        /// arg must be a boxed TimeSpan, which is how ParticleManager passes dt. The method returns
        /// at once when no particle is live.
        /// </summary>
        public virtual void Update(object arg)
        {
            if (free.Count == particles.Length)
                return;

            var dt = (TimeSpan)arg;
            float d = (float)dt.TotalSeconds;

            foreach (var p in particles)
            {
                if (p.Active == true)
                {

                    // Expiry is checked before moving the particle, so a particle whose life just
                    // ran out is drawn once more and freed on the next Update.
                    if (p.ElapsedLife >= p.LifeTime)
                    {
                        p.Active = false;
                        free.Enqueue(p);
                    } 

                    else
                    {
                        // Velocity is updated before position, so this step's acceleration already
                        // affects this step's movement.
                        p.Velocity += p.Acceleration * d;
                        p.Position += p.Velocity * d;
                        p.Rotation += p.RotSpeed * d;
                        // Wraps rotation into 0..2π for the byte packing: -0.5 becomes (-0.5 +
                        // 6.283) % 6.283 ≈ 5.783. This holds while a single step turns by less
                        // than 2π.
                        p.Rotation = (p.Rotation + MathHelper.TwoPi) % MathHelper.TwoPi;

                        // last thing, update the particles life, so it doesnt dipslay something that's dead
                        p.ElapsedLife += dt;
                    }
                }
            }
        }

        /// <summary>
        /// Writes live particles into verts in pool order, four consecutive vertices each, so the
        /// first (live count × 4) entries line up with the index slots Draw uses.
        /// </summary>
        void update_geometry()
        {
            int index = 0;
            foreach (var p in particles)
            {
                if (p.Active)
                {
                    // Fraction of life used: 0 at spawn and 1 at expiry.
                    float m = (float)(p.ElapsedLife.TotalSeconds / p.LifeTime.TotalSeconds);

                    // fade in & out
                    float a = 4 * m * (1 - m);

                    // Alpha peaks at mid-life as 4m(1 - m): m = 0 gives 0, m = 0.25 gives 0.75 and
                    // m = 0.5 gives 1.
                    var verticesColor = new Color(new Vector4(1.0f, 1.0f, 1.0f, a));

                    // Size grows from 75% of Scale at spawn to the full Scale at expiry.
                    var scale = p.Scale * (0.75f + 0.25f * m);

                    // packing here
                    byte si = (byte)((scale / MAX_SCALE) * byte.MaxValue);
                    // Each value is scaled into one byte: a rotation of π gives ri 127, and a
                    // scale of 16 gives si 127.
                    byte ri = (byte)((p.Rotation / MathHelper.TwoPi) * byte.MaxValue);

                    // Rotation goes in the top byte and size in the next; the lower 16 bits are
                    // filled per vertex below.
                    uint angleNScale = ((uint)ri << 24) | ((uint)si << 16);

                    // The four vertices share position, color and upper bits. They differ only in
                    // the low 16 bits, whose two bytes are each 0xFF or 0x00, giving the four
                    // combinations in the order the index buffer's triangles use.
                    verts[index].Position = p.Position; verts[index].Color = verticesColor; verts[index++].TexCoord = angleNScale | 0x0000FFFF;
                    verts[index].Position = p.Position; verts[index].Color = verticesColor; verts[index++].TexCoord = angleNScale | 0xFF00;
                    verts[index].Position = p.Position; verts[index].Color = verticesColor; verts[index++].TexCoord = angleNScale | 0x0000u;
                    verts[index].Position = p.Position; verts[index].Color = verticesColor; verts[index++].TexCoord = angleNScale | 0x00FFu;
                }
            }
        }

        /// <summary>
        /// Returns when nothing is live. Otherwise it rebuilds the geometry, binds Texture, which a
        /// subclass may override, and draws every live particle in one call. It then restores
        /// render state.
        /// </summary>
        public void Draw(GraphicsDevice device)
        {
            if (particles.Length == free.Count)
                return;

            update_geometry();

            var visible_particles = particles.Length - free.Count;
            //particle shader....
            effect.Parameters["Texture"].SetValue(Texture);

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            device.RenderState.CullMode = CullMode.None;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaTestEnable = true;

            // Depth testing and writing are off, so particles neither hide each other nor get
            // hidden by scene geometry.
            device.RenderState.DepthBufferEnable = false;
            device.RenderState.DepthBufferWriteEnable = false;

            // Additive adds alpha-weighted source color onto the target; any other mode blends by
            // alpha.
            if (BlendMode == BlendMode.Additive)
            {
                device.RenderState.SourceBlend = Blend.SourceAlpha;
                device.RenderState.DestinationBlend = Blend.One;
                device.RenderState.DepthBufferWriteEnable = false;
            }
            else
            {
                device.RenderState.SourceBlend = Blend.SourceAlpha;
                device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            }

            device.VertexDeclaration = decl;
            // Draws visible_particles * 4 vertices as visible_particles * 2 triangles, starting at
            // the front of verts and indices.
            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, verts, 0, visible_particles * 4, indices, 0, visible_particles * 2);

            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            // Restores render state for later drawing: back-face culling, blending off, standard
            // alpha factors, depth on.
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.AlphaTestEnable = false;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.DepthBufferEnable = true;
        }


        // simple hack-ish solution to animated textures
        public virtual Texture2D Texture { get { return _texture; } }
    }

    /// <summary>
    /// Steps the texture that the base Draw binds through 12 frames at 12 frames per second;
    /// particle motion is unchanged.
    /// </summary>
    public class AnimatedTextureParticleEffect : ParticleEffect
    {
        List<Texture2D> _frames;
        int _currentFrame;
        TimeSpan _elasped = TimeSpan.Zero;
        readonly static TimeSpan _frameDuration = TimeSpan.FromSeconds(1.0 / 12.0);

        public AnimatedTextureParticleEffect(GraphicsDevice device, string filename)
            : base(device,filename)
        {
            _frames = new List<Texture2D>();

            // The frames are fixed texture names 01 to 12, independent of the effect file.
            _frames.Add(BaseGame.AssetManager.GetTexture("01"));
            _frames.Add(BaseGame.AssetManager.GetTexture("02"));
            _frames.Add(BaseGame.AssetManager.GetTexture("03"));
            _frames.Add(BaseGame.AssetManager.GetTexture("04"));
            _frames.Add(BaseGame.AssetManager.GetTexture("05"));
            _frames.Add(BaseGame.AssetManager.GetTexture("06"));
            _frames.Add(BaseGame.AssetManager.GetTexture("07"));
            _frames.Add(BaseGame.AssetManager.GetTexture("08"));
            _frames.Add(BaseGame.AssetManager.GetTexture("09"));
            _frames.Add(BaseGame.AssetManager.GetTexture("10"));
            _frames.Add(BaseGame.AssetManager.GetTexture("11"));
            _frames.Add(BaseGame.AssetManager.GetTexture("12"));
        }
        public override void Update(object arg)
        {
            var dt = (TimeSpan)arg;

            _elasped += dt;
            // Elapsed time resets to zero instead of carrying over, so the frame advances at most
            // once per Update. With 50 ms steps the 83 ms frame time is reached every second step,
            // giving 100 ms per frame.
            if (_elasped >= _frameDuration)
            {
                // After frame index 11 it wraps to 0.
                _currentFrame = (_currentFrame + 1) % _frames.Count;
                _elasped = TimeSpan.Zero;
            }

            // bad practice....
            base.Update(arg);
        }
        public override Texture2D Texture { get { return _frames[_currentFrame]; } }
    }
}
