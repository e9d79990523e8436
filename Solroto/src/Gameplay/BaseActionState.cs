/*
 * Base for playable scenes. It extends GameState with a physics manager that mirrors every object
 * inserted or removed, a per-frame update of the effects, and a fade through a render target.
 * Subclasses assign PhysicsManager themselves; until then, inserts and removes touch only the
 * GameState lists. A faded draw runs as begin_fade, then the scene's drawing, then finish_fade.
 * Initialize must run first because it creates the render target that both fade methods use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Solroto.Physics;
using Solroto.Base;
using Solroto.Graphics;

namespace Solroto.Gameplay {
    public class BaseActionState:GameState,IPhysicsManager {
        private PhysicsManager physicsManager;

        protected RenderTarget2D fadeRenderTarget;

        protected float fadePercent;

        /// <summary>
        /// Nulling the target after disposing it makes a second call, such as the one from the
        /// finalizer, do nothing.
        /// </summary>
        public override void Dispose() {
            if (fadeRenderTarget!=null) {
                fadeRenderTarget.Dispose();
                fadeRenderTarget = null;
            }
        }
        
        ~BaseActionState() {
            Dispose();
        }

        /// <summary>
        /// Creates this state's own sprite, animation and event managers; the physics manager is
        /// left for the subclass to assign.
        /// </summary>
        public BaseActionState()
            : base() {
            this.SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
            this.SpritePlayer = new AnimatedSpritePlayer();
            this.EventManager = new EventManager();
        }

        public PhysicsManager PhysicsManager {
            get { return physicsManager; }
            set { physicsManager = value; }
        }

        /// <summary>
        /// Sends all following drawing into the off-screen target, cleared to black.
        /// </summary>
        protected void begin_fade() {
            GraphicsDevice device = BaseGame.GraphicsManager.Device;
            device.SetRenderTarget(0, fadeRenderTarget);
            device.Clear(Color.Black);
        }

        /// <summary>
        /// Restores the back buffer, then draws the captured frame over black with alpha
        /// fadePercent: 0 shows pure black, 1 shows the full frame and 0.5 shows a half-dimmed
        /// scene.
        /// </summary>
        protected void finish_fade() {
            GraphicsDevice device = BaseGame.GraphicsManager.Device;
            device.SetRenderTarget(0, null);
            device.Clear(Color.Black);
            Texture2D tex = fadeRenderTarget.GetTexture();
            Color fadeAmount = new Color(Color.White, fadePercent);
            SpriteBatch spriteBatch = BaseGame.GraphicsManager.SpriteBatch;
            // SaveState makes the sprite batch restore the device states it changes, so later 3D
            // drawing is unaffected.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, 
                SaveStateMode.SaveState);
            spriteBatch.Draw(tex, Vector2.Zero, fadeAmount);
            spriteBatch.End();
        }

        public override void Initialize() {
            base.Initialize();
            fadeRenderTarget = BaseGame.GraphicsManager.CreateRenderTarget();
            BaseGame.EffectsManager.Reset();
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
            // EffectsManager is the game-wide instance, so every action state advances the same
            // effects each frame.
            this.EffectsManager.Update(gameTime);
        }

        public override void RemoveCollidable(ICollidable thing) {
            physicsManager.RemoveObject(thing);
        }

        public override void QuickInsert(IGameObject thing) {
            base.QuickInsert(thing);
            if (physicsManager != null)
                physicsManager.InsertObject(thing);
        }

        public override void QuickRemove(IGameObject thing) {
            base.QuickRemove(thing);
            if (physicsManager != null)
                physicsManager.RemoveObject(thing);
        }
    }
}
