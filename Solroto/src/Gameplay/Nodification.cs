/*
 * Lets the player place nodes, up to the scene's node limit, on a snapped grid while this state
 * sits pushed over another game state. A preview node follows a cursor that HandleInput moves.
 * Update snaps the preview to a 10-unit grid and keeps it on screen, and place_node commits it to
 * a stack after collision checks. Input and node drawing stay off until the unlock event scheduled
 * in Initialize fires. Pressing X pops the state and hands its objects and placed nodes to the
 * state below. Physics queries also reach that underlying state, through the PhysicsManager
 * property.
 */
namespace Solroto.Gameplay
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Solroto.Base;
    using Solroto.Graphics;
    using Solroto.Physics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Solroto.Gamestates;

    public class Nodification : GameState, IPhysicsManager
    {
        #region ::Declarations::

        /// <summary>
        /// Cursor positions snap to multiples of this value in validate_cursor.
        /// </summary>
        private const int GRID_SPACING = 10; //16x16 @ 1280x720
        private const int WIDTH = 16;
        private const int HEIGHT = 16;

        private static readonly Matrix scale = Matrix.CreateScale(0.001f);
        /// <summary>
        /// Screen position of the current node type's icon on the HUD.
        /// </summary>
        private static readonly Point ICONS_POSITION = new Point(910, 32);

        private SpriteFrameData icons;
        private Texture2D helper;

        private bool drawGrid = true;

        /// <summary>
        /// World-space XY position the preview node follows; HandleInput moves it, and Update
        /// reverts any axis that would take the node outside the allowed screen area.
        /// </summary>
        private Vector2 cursor = Vector2.Zero;

        /// <summary>
        /// Type of the preview node; Invalid (-1) once the node limit is reached, which also
        /// selects icon frame 0 in Draw.
        /// </summary>
        public NodeType CurrentNodeType = NodeType.Invalid;
        /// <summary>
        /// Placed nodes, newest on top, so B can undo the most recent placement.
        /// </summary>
        private Stack<Node> nodes = new Stack<Node>();
        /// <summary>
        /// Preview node being positioned; null right after a placement until advance_node_type
        /// builds the next one, and it stays null once the limit is reached.
        /// </summary>
        private Node currentNode = null;

        /// <summary>
        /// Number of placed nodes, compared against the scene's NodeLimit; place_node and the B
        /// undo keep it equal to the size of nodes.
        /// </summary>
        public int nodeCount = 0;
        /// <summary>
        /// Set by the scheduled unlock event; until then input is ignored and neither nodes nor the
        /// grid are drawn.
        /// </summary>
        private bool unlocked = false;
        private static Matrix arrowScale = Matrix.CreateScale(0.0005f);

        /// <summary>
        /// Shared scratch stack for the PhysicsManager getter, cleared at the start of each use.
        /// </summary>
        static Stack<GameState> stack = new Stack<GameState>();

        #endregion

        #region ::Custom Methods::

        ~Nodification()
        {
            Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        void unlock()
        {
            unlocked = true;
        }
        #endregion

        #region ::Data Management::

        public Nodification()
        {
            // Starting from Invalid (-1) and stepping by 1 gives (-1 + 1 + 9) % 9 = 0, so the
            // search for an allowed type starts at 0 and moves upward.
            advance_node_type(1);
        }

        #endregion

        #region ::Updating::

        /// <summary>
        /// Input runs first so the moved cursor can be tested: the node is projected to screen
        /// space, and any axis that lands outside x 0..1280 or y 50..650 goes back to its value
        /// from before input.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            var old_cursor = cursor;
            HandleInput();

            if (currentNode != null)
            {
                // The snapped position must be set before projecting, so the bounds test checks
                // where the node will actually be drawn.
                currentNode.Position = new Vector3(validate_cursor(cursor), 0);
                // sort of tedious to have to calculate world matrix ourselves - well not really, but this approach coupled with
                // reference semantics can significantly reduce overhead when calculating the matrices if they change infrequently  (ex: static objects)
                var currentNodeScreenCoord = BaseGame.GraphicsManager.ProjectVector(currentNode.Position, currentNode.WorldMatrix);
                if (currentNodeScreenCoord.X < 0
                    || currentNodeScreenCoord.X > 1280)
                {
                    cursor.X = old_cursor.X;
                }

                if (currentNodeScreenCoord.Y < 50
                    || currentNodeScreenCoord.Y > 650)
                {
                    cursor.Y = old_cursor.Y;
                }

                // Set again after the bounds test, so a reverted axis also moves the node back.
                currentNode.Position = new Vector3(validate_cursor(cursor), 0);
                // Lifts the preview 0.1 on Z; place_node sets Z back to 0 when the node is
                // committed.
                currentNode.Position += new Vector3(0, 0, 0.1f);
                currentNode.Update(gameTime);
            }
            // temporary - since this is a rigdged state, do this after updating physics
            // we still need to update the Player object
            Global.SpritePlayer.Update(gameTime);

            Global.EventManager.Update(gameTime.ElapsedGameTime);
            base.Update(gameTime);
        }
        #endregion

        #region ::Rendering::
        /// <summary>
        /// Placed nodes draw in stack order, newest first, followed by the preview.
        /// </summary>
        private void draw_nodes(GameTime gameTime)
        {
            foreach (Node node in nodes)
            {
                node.Draw(gameTime);
            }

            if (currentNode != null)
            {
                currentNode.Draw(gameTime);
            }
        }

        public override void DrawTransparent(GameTime gameTime)
        {
            BaseGame.GraphicsManager.Device.RenderState.AlphaTestEnable = true;
            BaseGame.GraphicsManager.Device.RenderState.AlphaBlendEnable = true;

            // Transparent passes for nodes run only after unlock, matching the draw_nodes guard in
            // Draw.
            if (unlocked == true)
            {
                foreach (Node node in nodes)
                {
                    node.DrawTransparent(gameTime);
                }

                if (currentNode != null)
                {
                    currentNode.DrawTransparent(gameTime);
                }
            }
        }

        /// <summary>
        /// The angle is fixed at 0, so the rotation is identity and the arrow gets only the 0.0005
        /// scale plus a translation 8 units along the player's facing.
        /// </summary>
        void DrawCannonbotArrow()
        {
            var facing = Global.Player.Facing;
            var angle = 0.0f;

            var model = BaseGame.AssetManager.GetModel("arrow");

            Matrix rotation;
            Matrix.CreateRotationZ(angle, out rotation);

            Matrix result;
            Matrix.Multiply(ref arrowScale, ref rotation, out result);

            result.Translation = Global.Player.Position + 8 * facing;

            model.Render(result);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            Global.Player.Draw(gameTime);

            // hack hack hack
            DrawCannonbotArrow();

            // Offset by one, so Invalid (-1) uses frame 0 and node types 0..8 use frames 1..9.
            int helperIndex = (int)CurrentNodeType + 1;
            Rectangle iconRect = icons.Frames[helperIndex].Rectangle;

            if (unlocked == true && drawGrid == true)
            {
                var texture = BaseGame.AssetManager.GetTexture("GridOverlay");
                SpriteManager.EnqueueSprite(texture);
            }

            // The first flush draws the queued sprites, including the grid overlay, before the 3D
            // nodes; the HUD sprites queued afterward go out in the second flush at the end.
            DrawSprites();
            if (unlocked == true)
            {
                draw_nodes(gameTime); //we want to keep the stencil buffer
            }
            DrawTransparent(gameTime);

            Global.SpritePlayer.Draw(SpriteManager);

            int node_count_left = Global.CurrentScene.NodeLimit - nodeCount;
            SpriteManager.EnqueueSprite(Global.HudTexture);
            SpriteManager.EnqueueSprite(helper);
            SpriteManager.EnqueueSprite(icons.Texture, iconRect, ICONS_POSITION);
            SpriteManager.EnqueueText(Global.TimerFont, "TIME " + Global.BuildTimerString(Global.TimeLeft), Global.TIMER_POS);
            Point node_count_pos = Global.NODE_COUNT_POS;
            // Single-digit counts move 12 pixels right: with 7 left the text draws at
            // NODE_COUNT_POS.X + 12, and with 10 left at NODE_COUNT_POS.X.
            if (node_count_left <= 9)
            {
                node_count_pos.X += 12;
            }
            SpriteManager.EnqueueText(Global.TimerFont, node_count_left.ToString(), node_count_pos);
            DrawSprites();
        }

        #endregion

        #region ::GameState members::

        /// <summary>
        /// Reads Global.CurrentScene for the lock-out time without a null check; the player is
        /// optional and only sets where the cursor starts.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
								
            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
            EventManager = new EventManager();

            icons = BaseGame.AssetManager.GetSpriteFrameData("actionScript_256x64");

            helper = BaseGame.AssetManager.GetTexture("actionModeHelper");

            // Starts the cursor 20 units right of and above the player; without a player it stays
            // at the origin.
            if (Global.Player != null)
            {
                cursor.X = Global.Player.Position.X + 20;
                cursor.Y = Global.Player.Position.Y + 20;
            }
            // unlock runs once the scene's LockOutTime has passed, enabling input and node
            // drawing.
            EventManager.ScheduleEvent(unlock, Global.CurrentScene.LockOutTime);

            // Amount 0 keeps the current type; when a preview of that allowed type already exists,
            // InsertNewNode returns early and the existing node is kept.
            advance_node_type(0);
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void QuickInsert(IGameObject thing)
        {
            base.QuickInsert(thing);
        }

        #endregion

        #region ::Input Handling::
        /// <summary>
        /// Cycles CurrentNodeType through the values 0..8 by amount, skipping types the scene does
        /// not allow, then asks InsertNewNode for a matching preview. Adding 9 before the modulus
        /// keeps the result non-negative: from 0 with amount -1, (0 - 1 + 9) % 9 = 8.
        /// </summary>
        public void advance_node_type(int amount)
        {
            int current = (int)CurrentNodeType;
            // At or above the node limit no type is searched, and the type becomes Invalid, for
            // which InsertNewNode creates no node.
            if (nodeCount < Global.CurrentScene.NodeLimit)
            {
                do
                {
                    current = (current + amount + 9) % 9;
                } while (!Global.CurrentScene.AllowedNodes.Contains((NodeType)current));
            }
            else
            {
                current = -1;   // i.e. NodeType.Invalid
            }

            InsertNewNode((NodeType)current);
        }

        /// <summary>
        /// At most one action runs per frame. The edge-triggered buttons are checked in order: X,
        /// then type cycling, place, undo and grid toggle. Cursor movement and rotation or scaling
        /// run only on frames where none of those went down.
        /// </summary>
        void HandleInput()
        {
            //we execute the method called unlock via an EventManager after a certain timelag
            if (unlocked == false)
            {
                return;
            }

            var input = BaseGame.InputManager;

            if (input.DidButtonGoDown(Buttons.X))
            {
                // Pop removes the top state, which must be this one for the hand-off below to
                // reach the state underneath.
                BaseGame.GameStateManager.Pop();  //pops actionmode
                // Objects and placed nodes move to the state now on top before this state clears
                // its own list and shuts down.
                BaseGame.GameStateManager.Peek().InsertRange(this.Objects); //koolhack (adds the objects to the pacmode)
                BaseGame.GameStateManager.Peek().InsertRange(nodes);
                this.Objects.Clear();
                Shutdown();
                return;
            }
            else

                if (input.DidKeyGoDown(Keys.PageUp) || input.DidButtonGoDown(Buttons.RightShoulder))
                {
                    advance_node_type(1);
                }

                else

                    if (input.DidKeyGoDown(Keys.PageDown) || input.DidButtonGoDown(Buttons.LeftShoulder))
                    {
                        advance_node_type(-1);
                    }

                    else

                        if (input.DidKeyGoDown(Keys.Enter) || input.DidButtonGoDown(Buttons.A))
                        {
                            place_node();
                        }

                        else

                            if (input.DidButtonGoDown(Buttons.B))
                            {
                                // Undo: the newest placed node becomes the preview again at its
                                // old position and the count drops by one. It also leaves the
                                // update list that place_node added it to. Any preview held before
                                // is replaced.
                                if (nodes.Count > 0)
                                {
                                    nodeCount--;
                                    currentNode = nodes.Pop();
                                    this.CurrentNodeType = currentNode.NodeType;
                                    currentNode.InPlace = false;
                                    cursor.X = currentNode.Position.X;
                                    cursor.Y = currentNode.Position.Y;
                                    base.updateableList.Remove(currentNode);
                                    BaseGame.SoundManager.PlaySoundOnce("placenode");
                                }
                            }
                            else

                                if (input.DidButtonGoDown(Buttons.RightTrigger))
                                {
                                    // Toggles the grid overlay, which is drawn only after unlock.
                                    drawGrid = !drawGrid;
                                }

                                else

            if (currentNode != null)
            {
                //Movement
                float MOVE_AMOUNT = 1.75f;  //mulitple of 10 = better if we want to snap to grid
                // Per-frame steps are 1.75 units of movement, 0.04 of rotation and 1.0 of scale;
                // holding either trigger multiplies all three by 0.25, so movement becomes 0.4375.
                float ROTATE_AMOUNT = 0.04f;
                float SCALE_AMOUNT = 1.0f;

                bool decrement = input.IsButtonDown(Buttons.LeftTrigger) || input.IsButtonDown(Buttons.RightTrigger);

                if (decrement == true)
                {
                    MOVE_AMOUNT *= 0.25f;
                    ROTATE_AMOUNT *= 0.25f;
                    SCALE_AMOUNT *= 0.25f;
                }

                if (input.IsKeyDown(Keys.Left) || input.IsButtonDown(Buttons.LeftThumbstickLeft))
                {
                    cursor.X -= MOVE_AMOUNT;
                }
                else
                    if (input.IsKeyDown(Keys.Right) || input.IsButtonDown(Buttons.LeftThumbstickRight))
                    {
                        cursor.X += MOVE_AMOUNT;
                    }

                // Up raises cursor Y. Because of the else chain below, rotate or scale input is
                // read only on frames with neither Up nor Down held.
                if (input.IsKeyDown(Keys.Up) || input.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    cursor.Y += MOVE_AMOUNT;
                }
                else
                    if (input.IsKeyDown(Keys.Down) || input.IsButtonDown(Buttons.LeftThumbstickDown))
                    {
                        cursor.Y -= MOVE_AMOUNT;
                    }

                else
                if (input.IsKeyDown(Keys.OemPlus) || input.IsButtonDown(Buttons.RightThumbstickRight))
                {
                    // A rotateable node takes the angle change; a node that is only scalable
                    // changes Magnitude instead; a node that is both only rotates.
                    if (currentNode is IRotateable)
                    {
                        var currentNode = this.currentNode as IRotateable;
                        currentNode.Angle += ROTATE_AMOUNT;
                    }
                    else
                        if (currentNode is IScalable)
                        {
                            var currentNode = this.currentNode as IScalable;
                            currentNode.Magnitude += SCALE_AMOUNT;
                        }
                }
                else
                    if (input.IsKeyDown(Keys.OemMinus) || input.IsButtonDown(Buttons.RightThumbstickLeft))
                    {
                        if (currentNode is IRotateable)
                        {
                            var currentNode = this.currentNode as IRotateable;
                            currentNode.Angle -= ROTATE_AMOUNT;
                        }
                        else
                            if (currentNode is IScalable)
                            {
                                var currentNode = this.currentNode as IScalable;
                                currentNode.Magnitude -= SCALE_AMOUNT;
                            }
                    }
            }
        }
        #endregion

        #region ::Utility:: Helper methods
        /// <summary>
        /// Snaps toward zero onto the grid by truncating twice, first to int and then by integer
        /// division: 37.8 becomes 37 and then 30, and -7.5 becomes -7 and then 0.
        /// </summary>
        Vector2 validate_cursor(Vector2 cursor)
        {
            int x = (int)cursor.X;
            int y = (int)cursor.Y;

            x = GRID_SPACING * (x / GRID_SPACING); // OK since ints will truncate the decimal anyway...
            y = GRID_SPACING * (y / GRID_SPACING);

            Vector2 ret = new Vector2(x, y);

            return ret;
        }

        /// <summary>
        /// Builds a fresh preview node for type, but keeps the existing one when the type is
        /// unchanged. A type with no case, such as Invalid, leaves currentNode as it is, which is
        /// null right after a placement.
        /// </summary>
        void InsertNewNode(NodeType type)
        {
            if (type == CurrentNodeType && currentNode != null) { return; }

            switch (type)
            {

                case NodeType.Boost:
                    currentNode = new BoostNode("boostup", this);
                    break;
                case NodeType.Rocket:
                    currentNode = new RocketNode("rocketNodeA", this);
                    break;
                case NodeType.Dash:
                    currentNode = new DashNode("dash", this);
                    break;
                case NodeType.Decoy:
                    currentNode = new DecoyNode("decoy", this);
                    break;
                case NodeType.Drill:
                    currentNode = new DrillNode("drill", this);
                    break;
                case NodeType.Gravity:
                    currentNode = new GravityNode("fire", this);
                    break;
                case NodeType.Water:
                    currentNode = new WaterNode("water", this);
                    break;
                case NodeType.Wind:
                    currentNode = new WindNode("wind", this);
                    break;
                case NodeType.Grenade:
                    currentNode = new GrenadeNode("grenade", this);
                    break;	
                    
            }

            // A new preview starts at the raw cursor; Update snaps it on the next frame.
            if (currentNode != null)
            {
	    	currentNode.Position = new Vector3(cursor, 0); 
            }

            CurrentNodeType = type;
        }

        /// <summary>
        /// Commits the preview only if every physics collision it has is with a Soldier and its
        /// shape overlaps no placed node. Otherwise it plays the error sound and keeps the preview
        /// where it is.
        /// </summary>
        void place_node()
        {
            if (currentNode != null)
            {
                var soldiers = PhysicsManager.GetCollisions(currentNode);
                bool validplacement = true;

                for (var i = 0; i < soldiers.Count; i++)
                {
                    var soldier = soldiers[i] as Soldier;

                    if (soldier == null)
                    {
                        validplacement = false;
                        break;
                    }
                }

                foreach (var node in nodes)
                {
                    if (PhysicsManager.TestCollision(node.CollisionShape, currentNode.CollisionShape) == true)
                    {
                        validplacement = false;
                        break;
                    }
                }

                if (validplacement == true)
                {
                    BaseGame.SoundManager.PlaySoundOnce("placenode");
                    // Added to updateableList so the placed node updates with this state; the B
                    // undo removes it again.
                    updateableList.Add(currentNode);

                    // Setting Z to 0 undoes the 0.1 lift applied in Update.
                    var pos = currentNode.Position;
                    pos.Z = 0;
                    currentNode.Position = pos;

                    nodes.Push(currentNode);
                    currentNode.InPlace = true;
                    nodeCount++;
                    currentNode = null;

                    // currentNode is now null, so InsertNewNode cannot return early. This builds a
                    // new preview of the same type, or sets Invalid once the limit has been
                    // reached.
                    advance_node_type(0);
                }

                else
                {
                    BaseGame.SoundManager.PlaySoundOnce("error");
                }
            }
        }
        #endregion

        #region IPhysicsManager Members

        /// <summary>
        /// Finds the physics manager of the state directly below this one. States above this one
        /// are popped into the static stack, then this state is popped so the state beneath it can
        /// be peeked, and everything is pushed back. With Pac, Nodification, A, B (B on top), B and
        /// then A are popped and Pac is peeked. Nodification, A and B are then pushed back in their
        /// original order.
        /// </summary>
        public PhysicsManager PhysicsManager
        {
            get
            {
                //Since there is no reason for the game world to know about the Nodification state
                //but the nodification needs to know about this....
                stack.Clear();
                // This instance must be on the manager's stack; the loop stops only when it
                // reaches it.
                while (BaseGame.GameStateManager.Peek() != this)
				{
                    stack.Push(BaseGame.GameStateManager.Pop());
				}
                BaseGame.GameStateManager.Pop(); //removes Nodification itself
                // The state below must implement IPhysicsManager; otherwise manager is null and
                // the return line throws a NullReferenceException.
                var manager = BaseGame.GameStateManager.Peek() as IPhysicsManager;
                BaseGame.GameStateManager.Push(this); //re-adds, leaving GameStateMgr unchanged
                while (stack.Count > 0)
                {
                    BaseGame.GameStateManager.Push(stack.Pop());
                }

                return manager.PhysicsManager;
            }
        }
        #endregion
    }
}
