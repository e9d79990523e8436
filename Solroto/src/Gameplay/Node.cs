using System;
using System.Linq;

using Solroto.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Solroto.Gameplay;
using Solroto.Graphics;

namespace Solroto.Gameplay
{
    /// <summary>
    /// An interactive node that lies on the plane of the world
    /// </summary>
    public abstract class Node : Actor, ICollidable, ITransient
    {
        /// <summary>
        /// Indexed by the NodeType value, so every type used needs an index below 9.
        /// </summary>
        private static readonly string[] ActionSprites;
        static readonly Point ACTION_SPRITE_LOCATION;
        static Node()
        {
            ActionSprites = new string[9];
            ActionSprites[(int)NodeType.Boost] = "boost_256x256";
            ActionSprites[(int)NodeType.Water] = "rocket_256x256";
            ActionSprites[(int)NodeType.Rocket] = "rocket_256x256";
            ActionSprites[(int)NodeType.Decoy] = "rocket_256x256";
            ActionSprites[(int)NodeType.Dash] = "rocket_256x256";
            ActionSprites[(int)NodeType.Drill] = "rocket_256x256";
            ActionSprites[(int)NodeType.Wind] = "rocket_256x256";
            ActionSprites[(int)NodeType.Gravity] = "rocket_256x256";
            ActionSprites[(int)NodeType.Grenade] = "rocket_256x256";

            // Computed once in the static constructor, so it uses the back buffer size at first
            // use and does not follow later resizes.
            ACTION_SPRITE_LOCATION.X = BaseGame.GraphicsManager.BackBufferWidth - 256 - 160;
            ACTION_SPRITE_LOCATION.Y = BaseGame.GraphicsManager.BackBufferHeight - 256;
        }

        #region Fields
        private SkinnedModel auxModel;
        private PhysicsManager pm;
        #endregion

        #region Properties
        /// <summary>
        /// When a node is in place we turn off it's collideability
        /// </summary>
        public bool EnableCollision
        {
            get
            {
                return true;
            }

            set
            {

            }
        }

        /// <summary>
        /// When a node finishes a transition from the player, we set it in place.
        /// </summary>
        public bool InPlace 
        {
            get;
            set;
        }

        /// <summary>
        /// Rotation handed to the player's transition
        /// </summary>
        protected virtual Vector3 AuxRotation
        {
            get
            {
                return Vector3.Zero;
            }
        }
        #endregion

        #region Properties
        public Shape CollisionShape
        {
            get
            {
                // Built from the bounding sphere, which carries the 0.75 radiusScale set in the
                // constructor.
                return new Sphere(this.BoundingSphere);
            }
        }

        /// <summary>
        /// We don't care, because we don't collide
        /// </summary>
        public CollidableType CollidableType()
        {
            return Physics.CollidableType.None;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Readonly, so only field initializers and constructors can assign it. Node's constructor
        /// always sets it from its argument.
        /// </summary>
        public readonly NodeType NodeType = NodeType.Invalid;
        

        protected Node(string modelName, GameState gameState, NodeType nodeType, string auxModel)
            : base(modelName, gameState)
        {
            NodeType = nodeType;
            // Shrinks the collision sphere to 75% of the model radius.
            this.radiusScale = 0.75f;

            InPlace = false;

            if (auxModel != null)
            {
                // Loaded without cloning, so every node of a type hands the same transition model
                // to the player.
                this.auxModel = (SkinnedModel)BaseGame.AssetManager.GetModel(auxModel);
            }
        }
        #endregion

        #region ICollidable
        /// <summary>
        /// This is called when the player has collided with us.  Now we transition the player to us.
        /// And set his yaw.
        /// </summary>
        public void OnCollision(ICollidable anything)
        {
            // Here we give 'control' to the player for a brief duration
            Player player = anything as Player;
            if (player != null)
            {
                // Centers the 256 px action sprite on the player's screen position by offsetting
                // it 128 px each way.
                Vector2 t = BaseGame.GraphicsManager.ProjectVector(player.Position, player.WorldMatrix);
                Point location = new Point((int)t.X - 128, (int)t.Y - 128);
                (gameState as ISpritePlayer).SpritePlayer.PlaySprite(ActionSprites[(int)NodeType], location, false);

                // Both the physics manager and the game state are frozen while the player
                // transitions. Ready must later unfreeze both using the stored pm.
                pm = (gameState as IPhysicsManager).PhysicsManager;
                pm.Freeze = true;
                gameState.Freeze = true;

                // The player keeps this node as Signal, presumably to call Ready when its
                // transition ends. Ready depends on pm having been set here first.
                player.Signal = this;
                player.StartTransition(auxModel, AuxRotation);
                BaseGame.InputManager.Vibration(TimeSpan.FromSeconds(0.25), 1f);
            }
        }

        /// <summary>
        /// The player's transition is done: unfreeze the world and collide.
        /// </summary>
        public void Ready(Player player)
        {
            pm.Freeze = false;
            gameState.Freeze = false;
            CollideWithPlayer(player);
        }

        /// <summary>
        /// Player has made it, now we do whatever we do.
        /// </summary>
        public abstract void CollideWithPlayer(Player player);

        public virtual void OnPlayerUpdate(Player player)
        { }

        public virtual void Adios()
        { }
        #endregion

        #region Draw/Drawables
        public sealed override void DrawTransparent(GameTime gameTime)
        {
            // Saves and restores the shared Alpha around DoTransparent so other transparent draws
            // are not affected. Sealed so subclasses override DoTransparent instead.
            float oldAlpha = BaseGame.GraphicsManager.SharedEffectParameters["Alpha"].GetValueSingle();

            float alpha = 1f;
            if(InPlace)
            {
                alpha = 0.5f;
            }

            BaseGame.GraphicsManager.SharedEffectParameters["Alpha"].SetValue(alpha);

            DoTransparent(gameTime);

            BaseGame.GraphicsManager.SharedEffectParameters["Alpha"].SetValue(oldAlpha);
        }

        public virtual void DoTransparent(GameTime gameTime)
        {

        }
        #endregion

        #region Protected
        protected void Attach(Player player)
        {
            if (player != null)
            {
                // Only one node controls a player at a time. Attaching a new one first detaches
                // the old one, which removes that node from the game state.
                if (player.ControllingNode != null)
                {
                    if (player.ControllingNode == this)
                    {
                        return; // already 'controlling' the player
                    }
                    player.ControllingNode.Detach(player);
                }

                player.ControllingNode = this;
            }
        }
        #endregion

        #region Public
        public virtual void Detach(Player player)
        {
            gameState.QuickRemove(this);
            player.ControllingNode = null;
        }
        #endregion
    }
}
