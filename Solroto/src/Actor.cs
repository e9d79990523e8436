/*
 * Represents a placed, scaled and rotated model in a game state that can draw itself, play skinned
 * animations and blink out of existence. Assigning a model name loads and clones the asset, and
 * OnSetModel then wires up an AnimationPlayer when the model is a SkinnedModel. Update advances
 * that player, and Draw hands its skin transforms to the model before rendering with WorldMatrix.
 * Bounding volumes and the world matrix are rebuilt from position, rotation and scale on every
 * read. BlinkOut starts a per-Update countdown that toggles visibility and finally removes the
 * actor from its GameState.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Graphics;

namespace Solroto
{
    public class Actor : IDrawable, IGameObject, IPosition, IUpdateable, ICloneable
    {
        #region Constants
        /// <summary>
        /// Number of Update calls spent toggling visibility after BlinkOut before the actor asks
        /// its game state to remove it.
        /// </summary>
        private const int NUM_BLINKS = 10;
        #endregion

        #region Private Fields
        private int blinkCount;
        /// <summary>
        /// Cleared on odd blink steps; Draw renders nothing while it is false.
        /// </summary>
        private bool draw = true;
        private bool blink;
        #endregion

        #region Protected Fields
        protected Vector3 position;
        protected Vector3 rotation;
        protected GameState gameState;

        protected BaseModel model;
        protected SkinningData skinningData;
        protected AnimationPlayer animationPlayer;

        /// <summary>
        /// Default world scale applied to the model's own units; WorldMatrix, BoundingSphere and
        /// BoundingBox all multiply by it.
        /// </summary>
        protected float scale = 0.001f;

        /// <summary>
        /// For objects that have radiuses, we want a way to restrict the size of the object
        /// </summary>
        protected float radiusScale = 1.0f;
        #endregion

        /// <summary>
        /// Reused by the bounding getters, which overwrite them on each read and return them by
        /// value.
        /// </summary>
        private BoundingSphere cachedSphere;
        private BoundingBox cachedBox;

        private string id;

        /// <summary>
        /// The cached, current world transformation matrix.
        /// </summary>
        private Matrix world;
        
        /// <summary>
        /// Gets or sets the game state this Actor belongs to.
        /// </summary>
        public GameState GameState
        {
            get
            {
                return this.gameState;
            }

            set
            {
                this.gameState = value;
            }
        }

        #region Constructor
        public Actor(string modelName, GameState gameState)
        {
            // Setting the model first runs OnSetModel, so skinned actors already have an animation
            // player and a starting clip when construction ends.
            ModelByName = modelName;
            this.gameState = gameState;

            // Ids are object_ followed by the first eight hex digits of a fresh Guid.
            id = Helper.GenerateObjectID();
        }

        /// <summary>
        /// Copies transform, scale, cached bounds and the id, so the copy reports the same
        /// ObjectID. The model is cloned and OnSetModel rerun, giving the copy its own
        /// AnimationPlayer. Game state and blink state keep their defaults, so a copy starts
        /// visible, not blinking and with no GameState until one is assigned.
        /// </summary>
        protected Actor(Actor thing)
        {
            this.position = thing.position;
            this.rotation = thing.rotation;
            this.scale = thing.scale;
            this.radiusScale = thing.radiusScale;
            this.cachedBox = thing.cachedBox;
            this.cachedSphere = thing.cachedSphere;
            this.id = thing.id;
            this.world = thing.world;

            model = (BaseModel)thing.model.Clone();
            OnSetModel();
        }

        /// <summary>
        /// Returns a plain Actor, so a subclass that does not override this is cloned as an Actor.
        /// </summary>
        public virtual object Clone()
        {
            return new Actor(this);
        }
        #endregion

        #region Overrides
        public virtual void DrawEffects()
        {

        }

        public virtual void DrawTransparent(GameTime gameTime)
        {

        }
        #endregion

        #region Properties
        public Vector3 Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }

        /// <summary>
        /// returns the normalized vector representing the direction of the actor
        /// </summary>
        public Vector3 Facing
        {
            get
            {
                // Heading on the XZ plane from yaw alone: yaw 0 gives (0,0,1) and yaw pi/2 gives
                // (1,0,0). Sin and cos keep it unit length, and pitch and roll are ignored.
                Vector3 direction = new Vector3((float)Math.Sin((double)(this.Yaw)), 0,
                                     (float)Math.Cos((double)(this.Yaw)));
                return direction;
            }
        }

        public Vector3 Rotation
        {
            get
            {
                return rotation;
            }

            set
            {
                rotation = value;
            }
        }

        public float Yaw
        {
            get
            {
                // Yaw lives in the Y component, matching CreateWorldMatrix, which passes
                // rotation.Y as yaw.
                return rotation.Y;
            }

            set
            {
                rotation.Y = value;
            }
        }

        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        public Matrix WorldMatrix
        {
            get
            {               
                // Rebuilt on every read as scale, then yaw/pitch/roll, then translation. The
                // rotation step is skipped when rotation is zero, and the scale step when scale is
                // one.
                Helper.CreateWorldMatrix(ref position, ref rotation, scale, out world);
                return world;
            }
        }

        public BoundingSphere BoundingSphere
        {
            get
            {
                // Centred on Position rather than on the model sphere's own centre. With a model
                // radius of 500, scale 0.001 and radiusScale 0.75, the radius is 0.375.
                this.cachedSphere.Center = Position;
                this.cachedSphere.Radius = this.model.BoundingSphere.Radius * this.scale;
                this.cachedSphere.Radius *= radiusScale;

                return this.cachedSphere;
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                // Scales and offsets the model's box but ignores rotation, so it stays axis
                // aligned. A box min of (-100,0,-100) with scale 0.001 at position (5,0,2) becomes
                // (4.9,0,1.9).
                BoundingBox box = this.model.BoundingBox;

                Vector3 min = box.Min;
                Vector3 max = box.Max;

                min *= this.scale;
                max *= this.scale;

                min += position;
                max += position;
                
                this.cachedBox.Min = min;
                this.cachedBox.Max = max;

                return this.cachedBox;
            }
        }

        public string ModelByName
        {           
            get
            {
                return model.Name;
            }

            set
            { 
                // Takes a clone rather than the asset manager's instance, since Draw writes
                // BoneTransforms onto this actor's model.
                BaseModel newModel = (BaseModel)BaseGame.AssetManager.GetModel(value).Clone();
                
                model = newModel;
                OnSetModel();
            }
        }

        public override string ToString()
        {
            return "Actor";
        }

        public BaseModel Model
        {
            get { return model; }
        }

        public string ObjectID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        #endregion

        #region Update and Draw/Render
        public virtual void Draw(GameTime gameTime)
        {
            // Skipped on the hidden steps of a blink.
            if (draw)
            {
                // Skinned models get the animation player's current bone transforms before
                // rendering; static models render as loaded.
                if (skinningData != null)
                {
                    model.BoneTransforms = animationPlayer.GetSkinTransforms();
                }

                model.Render(this.WorldMatrix);
            }            
        }

        public void BlinkOut()
        {
            // Calling again while blinking does nothing, and the count is never reset.
            if (!blink)
            {
                blink = true;
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (blink)
            {
                // Counts Update calls, not time. Steps 0 to 9 alternate visible and hidden,
                // starting visible, and the eleventh Update after BlinkOut removes the actor.
                if (blinkCount < NUM_BLINKS)
                {
                    draw = blinkCount % 2 == 0;
                    blinkCount++;
                }
                else
                {
                    gameState.QuickRemove(this); 
                }
            }

            if (skinningData != null)
            {
                // Advances the current clip by this frame's elapsed game time.
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            }
        }
        #endregion

        #region Animations
        public TimeSpan CurrentAnimationLength
        {
            get
            {
                // Only usable on skinned actors, where OnSetModel created animationPlayer and
                // started a clip.
                return this.animationPlayer.CurrentClip.Duration;
            }
        }

        public string CurrentAnimation()
        {
            return this.animationPlayer.CurrentClip.Name;
        }

        public void ChangeAnimation(
            string anim)
        {
            if (this.skinningData != null)
            {
                // Unknown clip names and unskinned models are ignored without error.
                if (this.skinningData.AnimationClips.ContainsKey(anim))
                {
                    AnimationClip clip = this.skinningData.AnimationClips[anim];
                    // The second StartClip argument is false only when no clip is current yet,
                    // which is the first call from OnSetModel. Every call here loops and passes
                    // 0.15.
                    if (this.animationPlayer.CurrentClip == null)
                    {
                        this.animationPlayer.StartClip(clip, false, 0.15f, AnimationPlayer.PlaybackMode.Loop);
                    }
                    else
                    {
                        this.animationPlayer.StartClip(clip, true, 0.15f, AnimationPlayer.PlaybackMode.Loop);
                    }
                }
            }
        }

        public void PlayAnimationOnce(
            string anim,
            bool andResume)
        {
            if (this.skinningData != null)
            {
                if (this.skinningData.AnimationClips.ContainsKey(anim))
                {
                    AnimationClip clip = this.skinningData.AnimationClips[anim];
                    // andResume selects PlayOnceAndResume, otherwise PlayOnceAndFreeze. As in
                    // ChangeAnimation, names the model lacks are ignored.
                    if (andResume)
                    {
                        this.animationPlayer.StartClip(clip, true, 0.15f, AnimationPlayer.PlaybackMode.PlayOnceAndResume);
                    }
                    else
                    {
                        this.animationPlayer.StartClip(clip, true, 0.15f, AnimationPlayer.PlaybackMode.PlayOnceAndFreeze);
                    }
                }
            }
        }
        #endregion

        #region Model (private)
        /// <summary>
        /// This will look to see if the current model is a SkinnedModel.  If so, it will set up this
        /// actor as an animated actor.
        /// </summary>
        protected void OnSetModel()
        {
            // For any other model type nothing changes here, so skinningData and animationPlayer
            // keep their previous values.
            SkinnedModel skinnedModel = model as SkinnedModel;
            if (skinnedModel != null)
            {
                model = skinnedModel;
                skinningData = skinnedModel.SkinningData;
                animationPlayer = new AnimationPlayer(skinningData);
                
                // Starts the idle clip if the model has one, otherwise the clip named Take 001.
                // ChangeAnimation skips it without error if neither exists.
                if (skinningData.AnimationClips.ContainsKey("idle"))
                {
                    ChangeAnimation("idle");
                }
                else
                {
                    ChangeAnimation("Take 001");
                }
            }
        }
        #endregion
    }
}
