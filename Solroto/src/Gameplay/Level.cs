/*
 * Keeps a level's game objects, scripted sprites and settings (limits, camera, next level,
 * transition, par and lock-out times, allowed node types), and reads and writes them as XML. Load
 * reads each SceneObjects child in two passes: objects without an IController child first, then
 * controller objects, whose ControlledObject references are matched by ObjectID against the
 * objects already in the list. Save goes the other way: it picks a converter by each object's
 * runtime class name and appends IPhysical, IDamageable, ICollidable and IController child nodes
 * by interface. Clone copies the settings, copies the sprite list and clones every object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml;
using Solroto.Physics;
using Solroto.Base;
using System.IO;
using System.Globalization;

namespace Solroto.Gameplay
{
	// A level is a collection of physical objects (basic entities).
	public class Level: ICloneable
	{
		/// <summary>
		/// Objects in load order. Save writes them in this order, and controllers look up their
		/// targets in this list as it stands during the second load pass.
		/// </summary>
		private List<IGameObject> objects;
        private List<ScriptedSprite> sprites;
		private Vector3 camera = Vector3.Zero;
        private int nodeLimit;
        private int timeLimit;
        /// <summary>
        /// Holds only the file name part of the loaded path, not its directory.
        /// </summary>
        private string filename;
        private bool hitSwitch;
        /// <summary>
        /// Set to the string "NULL" by Load when the XML has no NextLevel attribute; Save writes
        /// the value back as is.
        /// </summary>
        private string nextLevel;
        private TransitionType transitionType;

        public enum TransitionType { None = 0, Scroll, Fade };
        /// <summary>
        /// Starts with the nine NodeType values 0 to 8. A loaded AllowedNodes element replaces the
        /// whole list.
        /// </summary>
        public List<NodeType> AllowedNodes;
        
		public LevelType LevelType
		{
			get;
			set;
		}

		public float LockOutTime
		{
			get;
			set;
		}

		public float ParTime
		{
			get;
			set;
		}

        /// <summary>
        /// Builds a separate Level. Settings and the allowed-node list are copied by value, the
        /// sprite list is a new list, and each object is replaced by the result of its own Clone.
        /// </summary>
        public object Clone()
        {
            // Copies the scalar settings and the sprite list.
            Level level = new Level();
            level.nodeLimit = this.nodeLimit;
            level.timeLimit = this.timeLimit;
            level.filename = this.filename;
            level.camera = this.camera;
            level.hitSwitch = this.hitSwitch;
            level.nextLevel = this.nextLevel;
            level.transitionType = this.transitionType;
            level.ParTime = this.ParTime;
            level.LevelType = this.LevelType;
            level.LockOutTime = this.LockOutTime;
            // Clears the defaults added by the new Level's constructor so the clone ends up with
            // exactly this level's entries.
            level.AllowedNodes.Clear();
            level.AllowedNodes.AddRange(this.AllowedNodes);
            // A new list holding the same ScriptedSprite instances, so adding or removing sprites
            // on one level does not change the other.
            level.sprites = new List<ScriptedSprite>(this.sprites);


            // Each object is cast to ICloneable and cloned, so the two levels do not share object
            // instances.
            for (int i = 0; i < this.objects.Count; i++)
            {
                ICloneable obj = this.objects[i] as ICloneable;
                level.Objects.Add((IGameObject)obj.Clone());
            }

            return level;
        }

        public bool SwitchWasHit
        {
            get
            {
                return hitSwitch;
            }
            set
            {
                hitSwitch = value;
            }
        }

        public TransitionType Transition
        {
            get
            {
                return transitionType;
            }
            set
            {
                transitionType = value;
            }
        }

        public List<ScriptedSprite> Sprites
        {
            get
            {
                return sprites;
            }
        }

        public int TimeLimit
        {
            get
            {
                return timeLimit;
            }
            set
            {
                timeLimit = value;
            }
        }

        public int NodeLimit
        {
            get
            {
                return nodeLimit;
            }
            set
            {
                nodeLimit = value;
            }
        }

        public Vector3 Camera
        {
            get
            {
                return camera;
            }
            set
            {
                camera = value;
            }
        }

        public string NextLevel
        {
            get
            {
                return nextLevel;
            }
            set
            {
                nextLevel = value;
            }
        }

		public Level()
		{
			// Objects and sprites start empty. AllowedNodes starts with every node type cast from
			// 0 through 8.
			objects = new List<IGameObject>();
            sprites = new List<ScriptedSprite>();
            AllowedNodes = new List<NodeType>();
            for (int i = 0; i < 9; i++)
            {
                AllowedNodes.Add((NodeType)i);
            }
		}

		// Count the number of objects of given type.
		public int Count<T>() where T : IGameObject
		{
			// Uses an is test, so objects of classes derived from T are counted too.
			int val = 0;
			for (int i = 0; i < objects.Count; i++)
			{
				if (objects[i] is T)
					val++;
			}

			return val;
		}

		// Load given xml file.
		public void LoadFromAssets(string filename)
		{
            // Resolves the name under the content root's Levels folder, e.g. "a.xml" becomes
            // RootDirectory/Levels/a.xml.
            string file = Path.Combine(BaseGame.AssetManager.Content.RootDirectory, "Levels", filename);
            Load(file);
		}

        public string Filename
        {
            get
            {
                return filename;
            }
        }

        public void LoadFromAnywhere(string path)
        {
            Load(path);
        }

        /// <summary>
        /// Adds to the existing objects and sprites lists without clearing them, so loading twice
        /// into one Level keeps both sets. Missing required elements or attributes end in an
        /// exception part way through.
        /// </summary>
        private void Load(string path)
        {
            // Read the xml file.
            XmlDocument xmlDoc = new XmlDocument();

            // The file name is recorded before the XML is read, so it is set even if xmlDoc.Load
            // throws.
            filename = Path.GetFileName(path);

            xmlDoc.Load(path);

            // SceneObjects is found anywhere in the document, while Level must be the root
            // element.
            XmlNode SceneObjectsNode = xmlDoc.SelectSingleNode("descendant::SceneObjects");
            XmlNode levelNode = xmlDoc.SelectSingleNode("Level");

            // First pass - parse all basic node types.
            foreach (XmlNode node in SceneObjectsNode.ChildNodes)
            {
                // First pass: plain objects go in first, so every possible controller target is in
                // the list before any controller is resolved.
                if (node.SelectSingleNode("IController") == null)
                {
                    Actor newThing = ParseNode(node);
                    objects.Add(newThing);
                }
            }

            // Second pass - parse all nodes that may have controllers.
            foreach (XmlNode node in SceneObjectsNode.ChildNodes)
            {
                // Look for controller child node.
                if (node.SelectSingleNode("IController") != null)
                {
                    // Second pass: the object is built the same way, its controlled objects are
                    // resolved, and only then is it added. A controller can therefore refer to
                    // controllers earlier in the file but not to itself or to later ones.
                    Actor newController = ParseNode(node);

                    ParseController(newController as IController, node, objects);

                    objects.Add(newController);
                }
            }

            NodeType nodes;
            // Each child's element name is parsed, ignoring case, as a NodeType. Without this
            // element the constructor's default list is kept.
            XmlNode AllowedNodes = levelNode.SelectSingleNode("AllowedNodes");
            if (AllowedNodes != null)
            {
                this.AllowedNodes.Clear();
                foreach (XmlNode node in AllowedNodes.ChildNodes)
                {
                    nodes = (NodeType)Enum.Parse(typeof(NodeType), node.Name, true);
                    this.AllowedNodes.Add(nodes);
                }
            }

            ScriptedSprite sprite;
            // Each ScriptedSprites child becomes a sprite built from that XML node and is
            // appended.
            XmlNode sprites = levelNode.SelectSingleNode("ScriptedSprites");
            if(sprites != null)
            {
                foreach(XmlNode node in sprites.ChildNodes)
                {
                    sprite = new ScriptedSprite(node);
                    this.sprites.Add(sprite);
                }
            }
            
            // NULL for no next level.
            nextLevel = levelNode.Attributes["NextLevel"] == null ? "NULL" : levelNode.Attributes["NextLevel"].Value;
            // Missing TransitionType means None. Otherwise the name is parsed ignoring case.
            transitionType = levelNode.Attributes["TransitionType"] == null ? TransitionType.None : (TransitionType)Enum.Parse(typeof(TransitionType), levelNode.Attributes["TransitionType"].Value, true);
            // NodeLimit is the one required level attribute. Without it this line throws.
            nodeLimit = int.Parse(levelNode.Attributes["NodeLimit"].Value);
            // Defaults when absent: TimeLimit 0, Camera zero, ParTime 10, LevelType Normal,
            // LockOutTime 0. Float values are parsed with the invariant culture, so "12.5" reads
            // the same on any locale.
            timeLimit = levelNode.Attributes["TimeLimit"] == null ? 0 : int.Parse(levelNode.Attributes["TimeLimit"].Value);
            camera = levelNode.Attributes["Camera"] == null ? Vector3.Zero : Helper.ParseVector3(levelNode.Attributes["Camera"].Value);
            ParTime = levelNode.Attributes["ParTime"] == null ? 10.0f : float.Parse(levelNode.Attributes["ParTime"].Value, CultureInfo.InvariantCulture);

            LevelType = levelNode.Attributes["LevelType"] == null ? LevelType.Normal : (LevelType)Enum.Parse(typeof(LevelType), levelNode.Attributes["LevelType"].Value, true);
            LockOutTime = levelNode.Attributes["LockOutTime"] == null ? 0.0f : float.Parse(levelNode.Attributes["LockOutTime"].Value, CultureInfo.InvariantCulture);
            
        }

		// Save to given file.
		public void Save(string filename)
		{
			// Create the document.
			XmlDocument xmlDoc = new XmlDocument();

			// Create the level root node.
			XmlNode levelNode = xmlDoc.CreateElement("Level");
			// Level is the root element. SceneObjects, AllowedNodes and ScriptedSprites go under
			// it, and the scalar settings become attributes on it.
			xmlDoc.AppendChild(levelNode);

			// Create scene objects node.
			XmlNode sceneObjects = xmlDoc.CreateElement("SceneObjects");
			levelNode.AppendChild(sceneObjects);

            // Create the allowed nodes node.
            XmlNode allowedNodes = xmlDoc.CreateElement("AllowedNodes");
            levelNode.AppendChild(allowedNodes);
            // Each allowed node type is written as an empty element named after the enum value,
            // which matches how Load reads them back.
            foreach(NodeType node in this.AllowedNodes)
            {
                XmlNode ndNode = xmlDoc.CreateElement(node.ToString());
                allowedNodes.AppendChild(ndNode);
            }

			// Traverse list of objects in the level, and create xmlnode for each object.
			foreach (IGameObject gameObject in objects)
			{
				// The converter is chosen by the exact runtime class name. Boss, Enemy/BlowBot and
				// StartMarker add an extra attribute on top of the basic entity attributes.
				string	type = gameObject.GetType().Name;
				XmlNode	node = null;

				switch (type)
				{
					case "BlowBot":
					case "Enemy":
						node = ConvertEnemy(xmlDoc, gameObject as Enemy, type);
						break;
					case "StartMarker":
						node = ConvertStartMarker(xmlDoc, gameObject as StartMarker, type);
						break;
                    case "Boss":
                        node = ConvertBoss(xmlDoc, gameObject as Boss, type);
                        break;
					case "WaterWing":
					case "Soldier":
					case "Rock":
					case "Ground":
					case "DeStructure":
					case "Structure":
					case "Entity":
                    case "Actor":
                    case "LevelSwitch":
                    case "WindMill":
						node = ConvertBasicEntity(xmlDoc, gameObject as Actor, type);
						break;
					// An object whose class name is not listed gets no node and is left out of the
					// saved file.
					default:
						break;
				}

				// Interface nodes are added for whatever interfaces the object implements, in the
				// order IPhysical, IDamageable, ICollidable, IController.
				if (node != null)
				{
					// Append its physical node to it.
					if (gameObject is IPhysical)
					{
						XmlNode physicsNode = ConvertIPhysical(xmlDoc, gameObject as IPhysical);
						node.AppendChild(physicsNode);
					}

                    // Append its damageable node to it.
                    if (gameObject is IDamageable)
                    {
                        XmlNode damageNode = ConvertIDamageable(xmlDoc, gameObject as IDamageable);
                        node.AppendChild(damageNode);
                    }

					// Append its collidable node to it.
					if (gameObject is ICollidable)
					{
						XmlNode collidableNode = ConvertICollidable(xmlDoc, gameObject as ICollidable);
						node.AppendChild(collidableNode);
					}

					// Append its controller node to it.
					if (gameObject is IController)
					{
						XmlNode controllerNode = ConvertIController(xmlDoc, gameObject as IController);
						node.AppendChild(controllerNode);
					}

					// Append its objectID as attribute.
					XmlAttribute objId = xmlDoc.CreateAttribute("ObjectID");
					// ObjectID is always written, because controllers in the file refer to their
					// targets through it when the file is loaded.
					objId.Value = gameObject.ObjectID;
					node.Attributes.Append(objId);

					// Append the current node as a child to scene object.
					sceneObjects.AppendChild(node);
				}
			}

			// Node for scripted sprites.
			XmlNode SSNode = xmlDoc.CreateElement("ScriptedSprites");
			levelNode.AppendChild(SSNode);
			foreach (ScriptedSprite sprite in this.sprites)
			{
				SSNode.AppendChild(sprite.CreateNode(xmlDoc));
			}

            // Every setting is written, including the defaults, so a saved file never depends on
            // Load's fallback values.
            XmlAttribute camAttrib = xmlDoc.CreateAttribute("Camera");
            camAttrib.Value = Helper.VectorToString(camera);
            levelNode.Attributes.Append(camAttrib);

            XmlAttribute limitAttrib = xmlDoc.CreateAttribute("NodeLimit");
            limitAttrib.Value = nodeLimit.ToString();
            levelNode.Attributes.Append(limitAttrib);

            XmlAttribute timeAttrib = xmlDoc.CreateAttribute("TimeLimit");
            timeAttrib.Value = timeLimit.ToString();
            levelNode.Attributes.Append(timeAttrib);

            XmlAttribute nextLvlAttr = xmlDoc.CreateAttribute("NextLevel");
            nextLvlAttr.Value = nextLevel;
            levelNode.Attributes.Append(nextLvlAttr);

            XmlAttribute transitionType = xmlDoc.CreateAttribute("TransitionType");
            transitionType.Value = this.transitionType.ToString();
            levelNode.Attributes.Append(transitionType);

            XmlAttribute parTimeAttrb = xmlDoc.CreateAttribute("ParTime");
            // ParTime and LockOutTime use the invariant culture so that Load's invariant parse can
            // read them back.
            parTimeAttrb.Value = this.ParTime.ToString(CultureInfo.InvariantCulture);
            levelNode.Attributes.Append(parTimeAttrb);

            XmlAttribute lvlTypeAttrib = xmlDoc.CreateAttribute("LevelType");
            lvlTypeAttrib.Value = this.LevelType.ToString();
            levelNode.Attributes.Append(lvlTypeAttrib);

            XmlAttribute lockOut = xmlDoc.CreateAttribute("LockOutTime");
            lockOut.Value = this.LockOutTime.ToString(CultureInfo.InvariantCulture);
            levelNode.Attributes.Append(lockOut);

			// Save to xml document.
			xmlDoc.Save(filename);
		}

		// Objects getter and setter.
		public List<IGameObject> Objects
		{
			// The setter replaces the list itself. Save and Count use whatever list is current.
			get
			{
				return objects;
			}

			set
			{
				objects = value;
			}
		}

		//******************************* Auxiliary functions **********************

		private XmlNode ConvertIPhysical(XmlDocument xmlDoc, IPhysical thing)
		{
			// Floats are written with the invariant culture to match ParsePhysical.
			XmlNode		physical = xmlDoc.CreateElement("IPhysical");

			XmlAttribute mass = xmlDoc.CreateAttribute("Mass");
			XmlAttribute gravity = xmlDoc.CreateAttribute("Gravity");
			XmlAttribute elasticity = xmlDoc.CreateAttribute("Elasticity");
			XmlAttribute friction = xmlDoc.CreateAttribute("Friction");

			mass.Value			= thing.Mass.ToString(CultureInfo.InvariantCulture);
			gravity.Value		= thing.Gravity.ToString(CultureInfo.InvariantCulture);
			elasticity.Value	= thing.Elasticity.ToString(CultureInfo.InvariantCulture);
			friction.Value		= thing.Friction.ToString(CultureInfo.InvariantCulture);

			physical.Attributes.Append(mass);
			physical.Attributes.Append(gravity);
			physical.Attributes.Append(elasticity);
			physical.Attributes.Append(friction);

			return physical;
		}

		private XmlNode ConvertIController(XmlDocument xmlDoc, IController thing)
		{
			// Writes one ControlledObject child with an ObjectID attribute for each controlled
			// object. ParseController reads every child of IController this way.
			XmlNode		controller = xmlDoc.CreateElement("IController");

			// Controlled objects
			foreach (IGameObject controlled in thing.ControlledObjects)
			{
				XmlNode	object_enabled = xmlDoc.CreateElement("ControlledObject");
				XmlAttribute id = xmlDoc.CreateAttribute("ObjectID");

				id.Value = controlled.ObjectID;

				object_enabled.Attributes.Append(id);

				controller.AppendChild(object_enabled);
			}
			return controller;
		}

		private XmlNode ConvertICollidable(XmlDocument xmlDoc, ICollidable thing)
		{
			XmlNode		collidable = xmlDoc.CreateElement("ICollidable");
			XmlAttribute enable = xmlDoc.CreateAttribute("EnableCollision");

			// bool.ToString gives "True" or "False", which bool.Parse accepts on load.
			enable.Value = thing.EnableCollision.ToString();

			collidable.Attributes.Append(enable);
			
			return collidable;
		}

        private XmlNode ConvertIDamageable(XmlDocument xmlDoc, IDamageable thing)
        {
            XmlNode damageable = xmlDoc.CreateElement("IDamageable");

            XmlAttribute life = xmlDoc.CreateAttribute("Life");
            life.Value = thing.Life.ToString();
            damageable.Attributes.Append(life);

            return damageable;
        }

        /// <summary>
        /// Boss state is written as the enum name and read back by ParseNode, which requires this
        /// attribute for Boss nodes.
        /// </summary>
        private XmlNode ConvertBoss(XmlDocument xmlDoc, Boss thing, string type)
        {
            XmlNode boss = this.ConvertBasicEntity(xmlDoc, thing, type);

            XmlAttribute state = xmlDoc.CreateAttribute("BossState");
            state.Value = thing.BossState.ToString();
            boss.Attributes.Append(state);

            return boss;
        }

		private XmlNode ConvertEnemy(XmlDocument xmlDoc, Enemy thing, string type)
		{
			XmlNode enemy = this.ConvertBasicEntity(xmlDoc, thing, type);

            XmlAttribute immune = xmlDoc.CreateAttribute("ImmuneTo");
            immune.Value = thing.ImmuneTo.ToString();
            enemy.Attributes.Append(immune);

			return enemy;
		}

        private XmlNode ConvertStartMarker(XmlDocument xmlDoc, StartMarker thing, string type)
        {
            XmlNode startMarker = this.ConvertBasicEntity(xmlDoc, thing, type);

            XmlAttribute startType = xmlDoc.CreateAttribute("StartType");
            startType.Value = thing.StartType.ToString();
            startMarker.Attributes.Append(startType);

            return startMarker;
        }


		/// <summary>
		/// Writes the element named after the class, plus the Model, Position, Rotation and Scale
		/// attributes that ParseNode requires on every node.
		/// </summary>
		private XmlNode ConvertBasicEntity(XmlDocument xmlDoc, Actor thing, string type)
		{
			// Create node tag.
            XmlNode entity = xmlDoc.CreateElement(type);

			// All scene objects have model, position and rotation properties.
			XmlAttribute model		= xmlDoc.CreateAttribute("Model");
			XmlAttribute position	= xmlDoc.CreateAttribute("Position");
			XmlAttribute rotation	= xmlDoc.CreateAttribute("Rotation");
			XmlAttribute scale		= xmlDoc.CreateAttribute("Scale");

            model.Value = thing.ModelByName;
			position.Value			= Helper.VectorToString(thing.Position);
			rotation.Value			= Helper.VectorToString(thing.Rotation);
			// Scale uses the invariant culture because ParseNode parses it that way.
			scale.Value				= thing.Scale.ToString(CultureInfo.InvariantCulture);

            entity.Attributes.Append(model);
			entity.Attributes.Append(position);
			entity.Attributes.Append(rotation);
			entity.Attributes.Append(scale);

			return entity;
		}

		// Parsing helper functions.

		private void ParsePhysical(IPhysical thing, XmlNode node)
		{
			// Exceptions are swallowed. Values are set in the order Mass, Gravity, Friction,
			// Elasticity, so a failure keeps the ones set before it and skips the rest.
			try
			{
                thing.Mass = float.Parse(node.Attributes["Mass"].Value, CultureInfo.InvariantCulture);
				thing.Gravity = float.Parse(node.Attributes["Gravity"].Value, CultureInfo.InvariantCulture);
				thing.Friction = float.Parse(node.Attributes["Friction"].Value, CultureInfo.InvariantCulture);
				thing.Elasticity = float.Parse(node.Attributes["Elasticity"].Value, CultureInfo.InvariantCulture);
			}
			catch
			{
			}
		}

		private void ParseDamageable(IDamageable thing, XmlNode node)
		{
			// Life is parsed as an integer with the current culture. A missing attribute throws.
			thing.Life = int.Parse(node.Attributes["Life"].Value);
		}

		private void ParseCollidable(ICollidable thing, XmlNode node)
		{
			// Expects "True" or "False", ignoring case.
			thing.EnableCollision = bool.Parse(node.Attributes["EnableCollision"].Value);
		}

		private void ParseController(IController thing, XmlNode node, List<IGameObject> objects)
		{
			// Every child of the IController node is treated as a reference and must carry
			// ObjectID, or the Value access throws.
			XmlNode iController = node.SelectSingleNode("IController");
			XmlNode controlleds = iController.SelectSingleNode("ControlledObjects");

			foreach (XmlNode ctrled in iController.ChildNodes)
			{
				string ObjectID = ctrled.Attributes["ObjectID"].Value;

				// Traverse through objects and find one with matching ID.
				foreach (IGameObject gameObject in objects)
				{
					// All objects with a matching ID are added, so duplicate IDs give duplicate
					// links. An ID with no match is skipped without error.
					if (gameObject.ObjectID == ObjectID)
					{
						thing.ControlledObjects.Add(gameObject);
					}
				}
			}
		}

		// Parse the xml node.
		private Actor ParseNode(XmlNode node)
		{
            // The element name selects the class. Position, Rotation, Scale and Model must all be
            // present before any object is built.
            string type = node.Name;

			Vector3 posn = Helper.ParseVector3(node.Attributes["Position"].Value);
			Vector3 rot = Helper.ParseVector3(node.Attributes["Rotation"].Value);
			float scale = float.Parse(node.Attributes["Scale"].Value, CultureInfo.InvariantCulture);
			string model = node.Attributes["Model"].Value;

			Actor newThing = null;
			switch (type)
			{
				case "Ground":
					newThing = new Ground(model, null);
					break;
				case "Structure":
					newThing = new Structure(model, null);
					break;
				case "DeStructure":
					newThing = new DeStructure(model, null);
					break;
				case "Enemy":
                    Enemy enemy = new Enemy(model, null);
                    // ImmuneTo is optional and is parsed ignoring case.
                    XmlAttribute immAttrb = node.Attributes["ImmuneTo"];
                    if (immAttrb != null)
                    {
                        DamageType dt = (DamageType)Enum.Parse(typeof(DamageType), immAttrb.Value, true);
                        enemy.ImmuneTo = dt;
                    }
					newThing = enemy;
					break;
				case "Soldier":
					newThing = new Soldier(model, null);
					break;
				case "Rock":
					newThing = new Rock(model, null);
					break;
				case "WaterWing":
					newThing = new WaterWing(model, null);
					break;
                case "WindMill":
                    newThing = new WindMill(model, null);
                    break;
                case "BlowBot":
                    newThing = new BlowBot(model, null);
                    break;
                case "Boss":
                    Boss boss = new Boss(model, null);
                    // BossState is required for a Boss and is parsed ignoring case.
                    boss.BossState = (Boss.BossAIState)Enum.Parse(typeof(Boss.BossAIState), node.Attributes["BossState"].Value, true);
                    newThing = boss;
                    break;
				case "StartMarker":
					StartMarker sm = new StartMarker(model, null);
					XmlAttribute rndStrtyAttrb = node.Attributes["StartType"];
					if (rndStrtyAttrb != null)
					{
						// StartType is optional but is parsed case-sensitively, so it must match
						// the enum name exactly.
						sm.StartType = (StartMarker.StartTypes)Enum.Parse(typeof(StartMarker.StartTypes), rndStrtyAttrb.Value, false);
					}
					newThing = sm;
					break;
                case "LevelSwitch":
                    newThing = new LevelSwitch(model, null);
                    break;
				// Any other element name, including "Actor", loads as a plain Actor.
				default:
					newThing = new Actor(model, null);
					break;
			}

			// Get node.
			XmlNode physics = node.SelectSingleNode("IPhysical");
			// Each interface section is read only when its child element exists. The object's
			// fields keep their constructor defaults otherwise.
			if (physics != null)
			{
				ParsePhysical(newThing as IPhysical, physics);
			}

			// Get node.
			XmlNode damageable = node.SelectSingleNode("IDamageable");
			if (damageable != null)
			{
				ParseDamageable(newThing as IDamageable, damageable);
			}

			// Get node.
			XmlNode collidable = node.SelectSingleNode("ICollidable");
			if (collidable != null)
			{
				ParseCollidable(newThing as ICollidable, collidable);
			}

			// Get object ID.
			XmlAttribute objectID = node.Attributes["ObjectID"];
			// Without an ObjectID attribute the object keeps whatever ID its constructor gave it.
			if (objectID != null)
			{
				newThing.ObjectID = objectID.Value;
			}

			// Assign.
			newThing.Position = posn;
			// Position, scale and rotation are applied last, after the type-specific setup.
			newThing.Scale = scale;
			newThing.Rotation = rot;

			return newThing;
		}

	}
}
