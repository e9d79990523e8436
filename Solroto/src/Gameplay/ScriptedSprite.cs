/*
 * A timed cue of a sprite plus a sound, read from and written to XML. The XmlNode constructor
 * parses one ScriptedSprite element, and CreateNode writes an element that the same constructor
 * can read back. Play fires the cue. Simulation schedules Play on the global event manager, Time
 * seconds after a scene starts. Width and Height are optional and stay null when their attributes
 * are absent.
 */
using System;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Solroto.Gamestates;

namespace Solroto.Gameplay {
    public class ScriptedSprite : ICloneable {
        private float time;
        private Point location = Point.Zero;
        private String sound;
        private String sprite;
        private int? width, height;

        #region ICloneable Members

        public object Clone() {
            // All fields are value types or immutable strings, so a field-by-field copy gives an
            // independent cue.
            return new ScriptedSprite { time = time, location = location, sprite = sprite, width = width, height = height, sound=sound};
        }

        #endregion

        public ScriptedSprite() {
            // Defaults for a cue built in code, before its real sprite and sound are set.
            sprite = "<nothing>";
            sound = "beep2";
        }

        public override string ToString() {
            return "Sprite: "+sprite+" Time: "+time;
        }

        /// <summary>
        /// Time, Sprite, Sound and Location are required: if one is missing, the attribute lookup
        /// returns null and reading its Value throws.
        /// </summary>
        public ScriptedSprite(XmlNode node) {
            // Parses with the invariant culture so that "1.5" reads the same under any locale,
            // matching how CreateNode writes it.
            time = float.Parse(node.Attributes["Time"].Value,System.Globalization.CultureInfo.InvariantCulture);
            sprite = node.Attributes["Sprite"].Value;
            sound = node.Attributes["Sound"].Value;
            location = Helper.ParsePoint(node.Attributes["Location"].Value);
            width = null;
            if (node.Attributes["Width"] != null)
                width = int.Parse(node.Attributes["Width"].Value);
            height = null;
            if (node.Attributes["Height"] != null)
                height = int.Parse(node.Attributes["Height"].Value);
        }

        public Point Location {
            get { return location; }
            set { location = value; }
        }

        public float Time {
            get { return time; }
            set { time = value; }
        }

        public String Sound {
            get { return sound; }
            set { sound = value; }
        }

        public String Sprite {
            get { return sprite; }
            set { sprite = value; }
        }

        public int? Width {
            get { return width; }
            set { width = value; }
        }

        public int? Height {
            get { return height; }
            set { height = value; }
        }

        public void Play() {
            // Uses the global sprite player and sound manager, so the cue needs no owning state.
            Global.SpritePlayer.PlaySprite(sprite, location, width, height, false,false);
            BaseGame.SoundManager.PlaySoundOnce(sound);
        }

        public XmlNode CreateNode(XmlDocument xmlDoc) {
            XmlNode node = xmlDoc.CreateElement("ScriptedSprite");
            XmlAttribute spriteAttrib = xmlDoc.CreateAttribute("Sprite");
            spriteAttrib.Value = sprite;
            XmlAttribute soundAttrib = xmlDoc.CreateAttribute("Sound");
            soundAttrib.Value = sound;
            XmlAttribute locationAttrib = xmlDoc.CreateAttribute("Location");
            locationAttrib.Value = Helper.PointToString(location);
            XmlAttribute timeAttrib = xmlDoc.CreateAttribute("Time");
            timeAttrib.Value = time.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Width and Height are written only when set, so reading the node back restores unset
            // ones as null.
            if (width != null) {
                XmlAttribute widthAttrib = xmlDoc.CreateAttribute("Width");
                widthAttrib.Value = width.ToString();
                node.Attributes.Append(widthAttrib);
            }
            if (height != null) {
                XmlAttribute heightAttrib = xmlDoc.CreateAttribute("Height");
                heightAttrib.Value = height.ToString();
                node.Attributes.Append(heightAttrib);
            }
            // Attribute order doesn't matter to the reader, which looks up each attribute by name.
            node.Attributes.Append(spriteAttrib);
            node.Attributes.Append(soundAttrib);
            node.Attributes.Append(locationAttrib);
            node.Attributes.Append(timeAttrib);
            return node;
        }
    }
}
