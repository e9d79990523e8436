/// DESCRIPTION: Facilitates the player
#region

using System;
using System.Collections.Generic;
using Solroto.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Solroto.Base;
using Solroto.Gamestates;
using Solroto.Physics;
using Math = System.Math;

#endregion

namespace Solroto.Gameplay
{
    public class Player : Character, ITransient, IDisposable
    {
        private const float CANNONBOT_SCALE = 0.001f;

        #region GHOSTING
        /// <summary>
        /// The ghost render target is refreshed once every 4 ghost draws, when ghostFrameCount is
        /// 0, 4, 8 and so on.
        /// </summary>
        private const int GHOST_INTERVAL = 4;
        /// <summary>
        /// Screen pixel position of the charge bar's top-left corner.
        /// </summary>
        public static readonly Point CHARGE_BAR_LOC = new Point(580, 100);
        /// <summary>
        /// Tint applied to the ghost texture: dark blue at 0.75 alpha.
        /// </summary>
        private static readonly Color GHOST_COLOR = new Color(Color.DarkBlue, 0.75f);

        #endregion
        
        #region ECS FIELDS
            // Charge bar texture.
            private readonly Texture2D chargeBar;

            // Count inbetween ghost frames.
            private int ghostFrameCount;

            // ECS power.
            private const int MAX_POWER = 1000;
            /// <summary>
            /// Kept between 0 and MAX_POWER by the clamps in Charge and OnCollision.
            /// </summary>
            private int ecsPower;

            // If toggled will draw ghost.
            private bool enableGhost;

            // If toggled enable drilling forward.
            private bool drill;

            // ECS state.
            private enum State
            {
                /// <summary>
                /// The constructor sets initial, EnableEcs sets ecs, and certain collisions set
                /// normal.
                /// </summary>
                initial,
                normal,
                ecs,
                ecs_attack,
            }
            
            // In some attached node.
            private Node controller;
            private bool ready = true;

            // Current state.
            private State state;

            // Store ghosts in here.
            private RenderTarget2D ghostTarget;

            // Transition.
            private SkinnedModel auxModel;
            /// <summary>
            /// Drives the animation of the auxiliary model while auxModel is set.
            /// </summary>
            private AnimationPlayer auxPlayer;
            private Vector3 auxRot;
            public override string ToString()
            {
                return "Player";
            }

            // first ghost render bool.
            private bool firstGhostRender = true;
            private bool canCharge = true;
        #endregion


        // For cloning.
        protected Player(Player thing)
            : base(thing)
        {
            // Each clone gets its own ghost render target but shares the charge bar texture.
            Initialize();
            chargeBar = thing.chargeBar;
        }

        // Signalling for another player (nodes can attach to players).
        public Node Signal { get; set; }

        /// <summary>
        /// Drops the auxiliary model at once, so Draw and Update skip it. Any scheduled
        /// EndTransition still runs.
        /// </summary>
        public void StopYourGodamnAuxilaryMesh()
        {
            auxModel = null;
            auxPlayer = null;
        }

        // This is called once the transition has completed.
        public void   EndTransition()
        {
            if(auxModel != null)
            {
                // A two-clip auxiliary model switches to its looping "loop" clip and stays
                // visible. Any other clip count removes the auxiliary model.
                if (auxModel.SkinningData.AnimationClips.Count == 2)
                {
                    auxPlayer.StartClip(auxModel.SkinningData.AnimationClips["loop"], false, 0.0f, AnimationPlayer.PlaybackMode.Loop);
                }
                else
                {
                    auxModel = null;
                    auxPlayer = null;
                }
            }
            // The timer is switched back on, and the node is told the player is ready, only when a
            // Signal node was set.
            if (Signal != null)
            {
                Global.ReallyUpdateTimer = true;
                Signal.Ready(this);
            }

            // Cleared so a later transition does not notify the same node again.
            Signal = null;
        }

        // transition
        public void StartTransition(SkinnedModel aux, Vector3 rot)
        {
            // With a null model the length stays zero, so EndTransition is scheduled with no
            // delay.
            auxModel = aux;
            TimeSpan length = TimeSpan.Zero;
            if(auxModel != null)
            {
                auxModel = aux;
                auxRot = rot;

                PlayAnimationOnce("trans", true);

                auxPlayer = new AnimationPlayer(auxModel.SkinningData);
                // A single-clip model plays "Take 001". Otherwise it plays its "trans" clip.
                // Either way the clip freezes on its last frame.
                if (auxModel.SkinningData.AnimationClips.Count == 1)
                {
                    auxPlayer.StartClip(auxModel.SkinningData.AnimationClips["Take 001"], false, 0.0f, AnimationPlayer.PlaybackMode.PlayOnceAndFreeze);
                }
                else
                {
                    auxPlayer.StartClip(auxModel.SkinningData.AnimationClips["trans"], false, 0.0f, AnimationPlayer.PlaybackMode.PlayOnceAndFreeze);
                }
                length = auxPlayer.CurrentClip.Duration;
            }
            
            // Stop timer
            Global.ReallyUpdateTimer = false;

            // Schedule end
            Global.EventManager.ScheduleEvent(this.EndTransition, length);
        }

        public override object Clone()
        {
            return new Player(this);
        }

        public Player(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            // Starts in the initial state at scale 0.0013 with elasticity 0.7.
            Initialize();
            state = State.initial;

            // Create cache ecs objects.
            chargeBar = BaseGame.AssetManager.GetTexture("chargeBar");

            // Set initial scale.
            Scale = 0.0013f;

            // Set initial elasticity.
            Elasticity = 0.7f;
        }

        // Destructor.
        ~Player()
        {
            Dispose();
        }

        private void Initialize()
        {
            // PreserveContents keeps earlier ghost images in the target between renders, so
            // silhouettes build up until the target is cleared.
            ghostTarget = BaseGame.GraphicsManager.CreateFullScreenRenderTarget(RenderTargetUsage.PreserveContents);
        }

        public void Dispose()
        {
            // Setting the field to null makes repeated Dispose calls do nothing.
            if (ghostTarget != null)
            {
                ghostTarget.Dispose();
                ghostTarget = null;
            }
        }

        // Accessor for drill.
        public bool Drill
        {
            get
            {
                return drill; 
            }
            set
            {
                drill = value;
            }
        }

        // Draw charge bar.
        public void draw_charge_bar(SpriteManager spriteManager)
        {
            // Height of the bar.
            int height = chargeBar.Height;

            // ECS power.
            int power = ecsPower;

            // Ratio of width occupied.
            float width_ratio = ((float)power) / MAX_POWER;

            // Resultant width.
            int width = (int)(width_ratio * chargeBar.Width);

            // Get origin.
            Rectangle origin = new Rectangle(0, 0, width, height);

            // Get dest.
            Rectangle dest = new Rectangle(CHARGE_BAR_LOC.X, CHARGE_BAR_LOC.Y, width, height);

            // The source rectangle crops the texture instead of scaling it. For example, 500 power
            // on a 200-pixel-wide texture gives ratio 0.5 and draws the left 100 pixels.
            spriteManager.EnqueueSprite(chargeBar, origin, dest, null);
        }

        // Render a ghost image.
        private void draw_ghost(GameTime gameTime)
        {
            // If enough frames passed.
            if ((ghostFrameCount++) % GHOST_INTERVAL == 0)
            {
                // Get device.
                GraphicsDevice device = BaseGame.GraphicsManager.Device;

                // Get backbuffer.
                Texture2D backbuffer = BaseGame.GraphicsManager.GetBackBuffer();

                // Send ghost texture.
                device.SetRenderTarget(0, ghostTarget);

                // Clear if we are writing for the first time.
                if (firstGhostRender)
                {
                    // The target is cleared only on the first refresh after EnableGhost is set.
                    // Later refreshes draw over the earlier silhouettes.
                    firstGhostRender = false;

                    // Clear transparency.
                    device.Clear(Color.TransparentBlack);
                }
                base.Draw(gameTime);

                // Hand back to the back buffer.
                device.SetRenderTarget(0, null);

                SpriteBatch spritebatch = BaseGame.GraphicsManager.SpriteBatch;

                spritebatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                
                // Draws the texture taken from GetBackBuffer before the target switch back onto
                // the screen, so the frame already drawn is kept.
                spritebatch.Draw(backbuffer, Vector2.Zero, Color.White);
                
                spritebatch.End();
            }

            // The ghost texture is queued on every call, not only on refresh frames.
            gameState.SpriteManager.EnqueueSprite(ghostTarget.GetTexture(), Point.Zero, GHOST_COLOR);
        }

        // Draw self.
        public override void Draw(GameTime gameTime)
        {
            if (enableGhost)
            {
                draw_ghost(gameTime);
            }
            if (auxModel != null)
            {
                auxModel.BoneTransforms = auxPlayer.GetSkinTransforms();

                Matrix world = Matrix.Identity;
                Vector3 rot = auxRot;
                // For a two-clip (looping) model, the model is turned half a turn about Y when the
                // player faces left, so it faces the same way as the player.
                if (auxModel.SkinningData.AnimationClips.Count == 2)
                {
                    if (Facing.X < 0.0f)
                    {
                        rot.Y += (float)Math.PI;
                    }
                }
                // Uses the player's position and scale with the auxiliary rotation.
                Helper.CreateWorldMatrix(ref position, ref rot, scale, out world);
                auxModel.Render(world);
            }
            base.Draw(gameTime);
        }

        // Add charge; at full power finish off the boss.
        public void Charge(int amount)
        {
            // canCharge goes false once the boss is finished, so any later charge is ignored.
            if (canCharge)
            {
                ecsPower += amount;

                if (ecsPower >= MAX_POWER)
                {
                    // Expects the game state to hold a Boss and acts on the first one; an empty
                    // list throws.
                    IList<Boss> bosses = gameState.GatherObjects<Boss>();
                    Boss boss = bosses[0];
                    string bossName = "final";
                    BaseGame.SoundManager.PlaySoundOnce("cannonbotAceAttack");
                    PlayAnimationOnce(bossName, false);
                    boss.PlayAnimationOnce("death", false);
                    boss.BossState = Boss.BossAIState.Dead;
                    canCharge = false;
                }

                // Clamping after the check means overshoot still triggers the finish. For example,
                // 990 + 20 = 1010 finishes the boss and is stored as 1000.
                ecsPower = Helper.Clamp(ecsPower, 0, MAX_POWER);
            }
        }
        
        // Enable ecs.
        public void EnableEcs()
        {
            state = State.ecs;
            // The ECS power meter starts again from zero.
            ecsPower = 0;
        }

        // Accessor for enableghost.
        public bool EnableGhost
        {
            get
            {
                return enableGhost;
            }
            set
            {
                enableGhost = value;

                // Clear ghost target.
                firstGhostRender = true;

                // Resetting the count to 0 means the next ghost draw refreshes, and clears, the
                // target right away.
                ghostFrameCount = 0;
            }
        }

        // Current node control.
        public Node ControllingNode
        {
            get
            {
                return controller;
            }
            set
            {
                controller = value;
            }
        }

        // Update self.
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // transition.
            if (auxModel != null)
            {
                // The auxiliary animation advances with real elapsed time, alongside the player's
                // own animation.
                auxPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            }

            // Add exhaust.
            if (state != State.ecs && CurrentAnimation() == "boostup")
            {
                Vector3 facing = Facing;
                // Exhaust starts 3 units behind the facing direction and 3 below the player and is
                // emitted against the velocity.
                Vector3 thrusterPos = position - 3.0f * facing - 3.0f * Vector3.Up;
                gameState.EffectsManager.Thruster(thrusterPos, -velocity);
            }

            // Update attached node.
            if (controller != null)
            {
                // The attached node gets a callback on every update while it is set.
                controller.OnPlayerUpdate(this);
            }

            // Yaw changes only when horizontal speed is above 7, so at lower speeds the player
            // keeps its last facing. Left is -π/2 and right is π/2.
            if (Math.Abs(velocity.X) > 7.0f)
            {
                if (velocity.X < 0.0f)
                {
                    Yaw = -(float)Math.PI / 2;
                }
                else
                {
                    Yaw = (float)Math.PI / 2;
                }
            }
        }

        // on collision.
        public override void OnCollision(ICollidable thing)
        {
            // if it drill mode.
            if (drill)
            {
                DeStructure obj = thing as DeStructure;
                if (obj != null)
                {
                    // Each collision while drilling deals 50 drill damage to a DeStructure.
                    obj.Damage(50, DamageType.Drill);
                }
            }
            
            // If the thing is a structure, lump or enemy, return to the normal state.
            if (thing is Structure || thing is Lump || thing is Enemy)
            {
                // These collisions set the normal state even from ecs, and because the next check
                // is an else-if, the rocket penalty is then skipped.
                state = State.normal;
            }

            // If we're in ecs state and thing is a rocket, then decrease ecs power.
            else if (state == State.ecs && thing is Rocket)
            {
                // Each rocket hit in ecs costs 10 power, and the clamp stops it at 0.
                ecsPower += -10;
                ecsPower = Helper.Clamp(ecsPower, 0, MAX_POWER);
            }
        }
    }
}
