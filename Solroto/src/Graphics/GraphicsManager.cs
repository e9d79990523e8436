/*
 * Owns the game's graphics device and the per-frame camera and post-processing state. The
 * constructor only configures a GraphicsDeviceManager. The device-dependent objects (sprite batch,
 * projection, the dummy and gamma effects and the resolve texture) are made in the DeviceCreated
 * handler, so members that touch the device work only after that event. Each frame, Begin writes
 * the view and projection matrices into the dummy effect's parameters and the scene is drawn. End
 * then copies the back buffer into a texture and redraws it full screen through the gamma effect
 * with the current Brightness and Contrast. SetViewMatrix keeps the derived matrices and the
 * frustum in step with the view.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Solroto.Graphics
{
    public class GraphicsManager : IDisposable
    {
        private readonly GraphicsDeviceManager graphics;
        private GraphicsDevice device;
        private SpriteBatch spriteBatch;
        private Effect dummyEffect;
        private BoundingFrustum frustum;
        private ResolveTexture2D resolveTexture;
        private Matrix view;
        private Matrix projection;
        /// <summary>
        /// viewProj, viewInverse and viewRotOnly are derived from view and projection and must be
        /// refreshed through view_proj_changed whenever either one changes.
        /// </summary>
        private Matrix viewProj;
        private Matrix viewInverse;

        public float Brightness { get; set; }
        public float Contrast { get; set; }

        private Effect gammaEffect;
        private Matrix viewRotOnly;

        /// <summary>
        /// The finalizer calls Dispose only when Dispose was not called.
        /// </summary>
        ~GraphicsManager()
        {
            Dispose();
        }

        public GraphicsManager(Game owner, int width, int height)
        {
            // defer the creation of the graphics device until the last 
            // possible moment
            graphics = new GraphicsDeviceManager(owner);
            
            // The handlers are attached before the device exists, so the sample override and the
            // device setup both run when it is created.
            graphics.PreparingDeviceSettings += 
                graphics_PreparingDeviceSettings;
            
            graphics.DeviceCreated += 
                graphics_DeviceCreated;

            // Multisampling is requested here, and the PreparingDeviceSettings handler then sets
            // the sample count and quality.
            graphics.PreferMultiSampling = true;
            graphics.SynchronizeWithVerticalRetrace = true;

            // we get to decide the size, but there may be a device or platform
            // limits that actually determine the outcome (like min and max
            // supported resolutions)
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
            graphics.MinimumVertexShaderProfile = ShaderProfile.VS_2_0;
            graphics.MinimumPixelShaderProfile = ShaderProfile.PS_2_0;

            Brightness = 0.0f;
            Contrast = 0.0f;
        }

        void graphics_DeviceCreated(object sender, System.EventArgs e)
        {
            device = graphics.GraphicsDevice;

            spriteBatch = new SpriteBatch(device);

            // For a 1280 by 720 back buffer the aspect is about 1.78; the projection uses a 45
            // degree field of view, a near plane of 1 and a far plane of 500.
            float aspect = BackBufferWidth / (float)BackBufferHeight;

            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 
                aspect, 1, 500);

            // Until SetViewMatrix is called, the camera sits at the origin looking along +Z with
            // +Y up.
            view = Matrix.CreateLookAt(Vector3.Zero, Vector3.Zero + Vector3.UnitZ, Vector3.Up);

            view_proj_changed();

            // this can be used to publish view matricies to all of the effects
            dummyEffect = BaseGame.AssetManager.Content.Load<Effect>("dummy");

            // Sized and formatted like the back buffer, with a single level, so GetBackBuffer can
            // resolve the whole frame into it.
            resolveTexture = new ResolveTexture2D(device, 
                                                       BackBufferWidth, 
                                                       BackBufferHeight, 
                                                       1,
                                                       device.PresentationParameters.BackBufferFormat);


            gammaEffect = BaseGame.AssetManager.Content.Load<Effect>("gamma");

        }

        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // we can manipulate things in the presentation parameters if
            // needed
            e.GraphicsDeviceInformation.PresentationParameters.MultiSampleType = MultiSampleType.FourSamples;
            // These settings override the type PreferMultiSampling would pick: four samples at
            // quality level 1.
            e.GraphicsDeviceInformation.PresentationParameters.MultiSampleQuality = 1;

        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // Nothing is made before the device exists.
            if (spriteBatch == null)
                return;
            dummyEffect.Dispose();
            resolveTexture.Dispose();
            spriteBatch.Dispose();
        }

        // this can be used to prepare globals for each frame
        public void Begin()
        {
            // Each name must be a parameter of the dummy effect; the values are the ones last
            // computed by view_proj_changed and the device setup.
            SharedEffectParameters["ViewProj"].SetValue(viewProj);
            SharedEffectParameters["ViewInverse"].SetValue(viewInverse);
            SharedEffectParameters["ViewInverseRotation"].SetValue(viewRotOnly);
            SharedEffectParameters["View"].SetValue(view);
            SharedEffectParameters["Projection"].SetValue(projection);
        }

        public void End()
        {
            gammaEffect.Parameters["Brightness"].SetValue(Brightness);
            gammaEffect.Parameters["Contrast"].SetValue(Contrast);

            // Resolving copies what was drawn so far into resolveTexture, which is then drawn back
            // over the whole back buffer through the gamma effect, so End belongs after all scene
            // drawing.
            Texture2D tex = GetBackBuffer();
            DrawFullscreenQuad(tex, BackBufferWidth, BackBufferHeight, gammaEffect);
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public Matrix View
        {
            get { return view; }
        }

        public Matrix Projection
        {
            get { return projection; }
        }

        public EffectParameterCollection SharedEffectParameters
        {
            get { return dummyEffect.Parameters; }
        }

        public BoundingFrustum Frustum
        {
            get { return frustum; }
        }

        public void SetViewMatrix(Matrix view)
        {
            if (this.view != view)
            {
                this.view = view;
                view_proj_changed();
            }
        }

        /// <summary>
        /// This is used for post processing or to create a
        /// glass looking effect
        /// </summary>
        public RenderTarget2D CreateRenderTarget(int width, int height)
        {
            // Uses the back buffer format with one level and no multisampling arguments, at
            // whatever size the caller gives.
            RenderTarget2D rt = new RenderTarget2D(device, width, height, 
                1, device.PresentationParameters.BackBufferFormat);
            return rt;
        }

        public RenderTarget2D CreateRenderTarget()
        {
            // Matches the back buffer's size, format, multisample type and quality.
            RenderTarget2D rt = new RenderTarget2D(device, BackBufferWidth, 
                BackBufferHeight,
                 1, device.PresentationParameters.BackBufferFormat,
                 device.PresentationParameters.MultiSampleType,
                 device.PresentationParameters.MultiSampleQuality);
            
            return rt;
        }

        public void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
            Effect effect)
        {
            // Draws into the given target at the target's own size, then binds the back buffer
            // again by setting target 0 to null.
            device.SetRenderTarget(0, renderTarget);
            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect);
            device.SetRenderTarget(0, null);
        }

        public void DrawFullscreenQuad(Texture2D texture, int width, int height,
            Effect effect)
        {
            // Immediate mode lets the effect pass begun afterwards stay in force while the sprite
            // is drawn. SaveState restores the device states at End, and blend mode None makes the
            // quad overwrite the target.
            spriteBatch.Begin(SpriteBlendMode.None,
              SpriteSortMode.Immediate,
              SaveStateMode.SaveState);

            // we must call Begin on the effect before we draw
            effect.Begin();
            // Only the first pass of the current technique is used; the overload below selects a
            // pass by name.
            effect.CurrentTechnique.Passes[0].Begin();

            spriteBatch.Draw(texture,
                             new Rectangle(0, 0, width, height),
                             Color.White);

            // be sure to end the sprite batch before we're done, otherwise we
            // might forget, and things would not work...
            spriteBatch.End();

            // state the effect pass as being finished
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

        }

        public void DrawFullscreenQuad(Texture2D texture, int width, int height,
            Effect effect, string pass)
        {
            spriteBatch.Begin(SpriteBlendMode.None,
             SpriteSortMode.Immediate,
               SaveStateMode.SaveState);

            // we must call Begin on the effect before we draw
            effect.Begin();
            effect.CurrentTechnique.Passes[pass].Begin();

            spriteBatch.Draw(texture, 
                             new Rectangle(0, 0, width, height),
                             Color.White);
            
            // be sure to end the sprite batch before we're done, otherwise we
            // might forget, and things would not work...
            spriteBatch.End();

            // state the effect pass as being finished
            effect.CurrentTechnique.Passes[pass].End();
            effect.End();
        }


        public void ResetRenderStates()
        {
            device.RenderState.CullMode                 = CullMode.None;
            device.RenderState.DepthBufferEnable        = true;
            // The alpha test (Greater against reference 0) drops fully transparent pixels. The
            // blend mixes the rest as source times alpha plus destination times one minus alpha,
            // so alpha 0.25 gives 25 percent source and 75 percent destination.
            device.RenderState.AlphaTestEnable          = true;
            device.RenderState.AlphaBlendEnable         = true;
            device.RenderState.DepthBufferWriteEnable   = true;
            device.RenderState.AlphaBlendOperation      = BlendFunction.Add;
            device.RenderState.SourceBlend              = Blend.SourceAlpha;
            device.RenderState.DestinationBlend         = Blend.InverseSourceAlpha;
            device.RenderState.SeparateAlphaBlendEnabled= false;
            device.RenderState.AlphaFunction            = CompareFunction.Greater;
            device.RenderState.ReferenceAlpha           = 0;

            device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            device.SamplerStates[0].MagFilter = TextureFilter.Linear;
            device.SamplerStates[0].MinFilter = TextureFilter.Linear;
            device.SamplerStates[0].MipFilter = TextureFilter.Linear;
            device.SamplerStates[0].MipMapLevelOfDetailBias = 0.0f;
            device.SamplerStates[0].MaxMipLevel = 0;

        }

        public Vector2 ProjectVector(Vector3 vector, Matrix world)
        {
            // The depth from the projection is dropped; for a 1280 by 720 viewport at 0, 0, a
            // point straight ahead of the camera maps to about (640, 360).
            vector = device.Viewport.Project(vector, projection, view, world);
            return new Vector2(vector.X, vector.Y);
        }

        public Vector2 ProjectVector(Vector3 vector)
        {
            return ProjectVector(vector, Matrix.Identity);
        }

        public int BackBufferWidth
        {
            get { return device.PresentationParameters.BackBufferWidth; }
        }

        public int BackBufferHeight
        {
            get { return device.PresentationParameters.BackBufferHeight; }
        }

        public Texture2D GetBackBuffer()
        {
            // One texture is reused, so a later call overwrites the contents returned by an
            // earlier one.
            device.ResolveBackBuffer(resolveTexture);
            return resolveTexture;
        }

        public RenderTarget2D CreateFullScreenRenderTarget(RenderTargetUsage usage)
        {
            PresentationParameters pp = BaseGame.GraphicsManager.Device.PresentationParameters;
            GraphicsDevice device = graphics.GraphicsDevice;

            // Like the parameterless CreateRenderTarget, but with the caller's usage, which
            // controls what happens to the target's contents.
            RenderTarget2D renderTarget = new RenderTarget2D(device,
                            pp.BackBufferWidth, pp.BackBufferHeight, 1,
                            pp.BackBufferFormat,
                            pp.MultiSampleType,
                            pp.MultiSampleQuality,
                            usage);
            return renderTarget;
        }

        public GraphicsDevice Device { get { return device; } }

        private void view_proj_changed()
        {
            // viewProj is view times projection, so a point is moved into view space first.
            // Inverting the view gives the camera's world transform, and clearing its translation
            // leaves only the camera's rotation.
            Matrix.Multiply(ref view, ref projection, out viewProj);
            Matrix.Invert(ref view, out viewInverse);
            viewRotOnly = viewInverse;
            viewRotOnly.Translation = Vector3.Zero;
            // The frustum is rebuilt from viewProj, so callers reading Frustum see the latest
            // view.
            frustum = new BoundingFrustum(viewProj);
        }
    }
}
