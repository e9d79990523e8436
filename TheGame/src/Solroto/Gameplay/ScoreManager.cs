using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

using Solroto.Base;
using Solroto.Gamestates;


namespace Solroto.Gameplay
{
    /// <summary>
    /// Tracks general game information, such as score and which levels the user has
    /// completed.  This object is also responsible for saving and loading 
    /// this information to the players XBox Live memory.
    /// </summary>
    public class ScoreManager
    {
        /// <summary>
        /// The save file name inside the container opened with TITLE. LoadScores and the save
        /// worker both build the path from these two constants, so a rename changes where saves are
        /// looked for.
        /// </summary>
        private const string SAVE_FILE = "cannonbot_saves.data";
        private const string TITLE = "CannonBotGo";

        /// <summary>
        /// The storage device we're playing on.
        /// </summary>
        public static StorageDevice StorageDevice;

        /// <summary>
        /// In this we can't use the device because there was no 
        /// device available.
        /// </summary>
        public static bool NoDevice = false;

        /// <summary>
        /// Both checks are needed because a device chosen earlier can be disconnected later, so a
        /// non-null device alone is not enough.
        /// </summary>
        private bool IsDeviceReady { get { return StorageDevice != null && StorageDevice.IsConnected; } }

        /// <summary>
        /// Guards the scores dictionary and the storage container between the game thread and the
        /// thread-pool save.
        /// </summary>
        private readonly object syncObject = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScoreManager()
        {
            scores = new Dictionary<string, ScoreInfo>();
        }

        /// <summary>
        /// Returns information about the level in a ScoreInfo object.  If the name
        /// of the level is not valid, an exception will occur.  
        /// </summary>
        /// <param name="level">The in question.</param>
        /// <returns>The ScoreInfo for that level.</returns>
        public ScoreInfo GetScoreInfo(string level)
        {
            // Throws KeyNotFoundException for a name that is not in the dictionary, for example
            // before ResetScores or LoadScores has filled it.
            return scores[level];
        }

        /// <summary>
        /// Tells whether or not there are scores for the levels that the
        /// player has completed on this gaming device.
        /// </summary>
        public bool HasScores
        {
            get { return scores.Count > 0; }
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ScoreManager()
        {
            Dispose();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Reset all score to the default settings.
        /// </summary>
        public void ResetScores()
        {
            lock (syncObject)
            {
                // First, clear the dictionary
                scores.Clear();

                // Then re-add all the levels
                string rootDirectory = Path.Combine(BaseGame.AssetManager.Content.RootDirectory, "Levels");
                // Keys are file names with their extension, so the lookups below must use names
                // like "LEVEL01a.level". Each of those lookups throws if that level file is
                // absent.
                string[] levelPaths = Directory.GetFiles(rootDirectory);
                foreach (string levelPath in levelPaths)
                {
                    string levelName = Path.GetFileName(levelPath);
                    ScoreInfo info = new ScoreInfo(levelName);
                    scores.Add(levelName, info);
                }

                // Unlock Level01a
                ScoreInfo one = scores["LEVEL01a.level"];
                // The five opening levels start unlocked with 4 soldiers. Every other level keeps
                // the ScoreInfo defaults: locked, NotPlayed and 0 soldiers.
                one.Soldiers = 4;
                one.Unlocked = true;

                // Unlock Level01b
                ScoreInfo two = scores["LEVEL01b.level"];
                two.Soldiers = 4;
                two.Unlocked = true;

                // Unlock Level01c
                ScoreInfo three = scores["LEVEL01c.level"];
                three.Soldiers = 4;
                three.Unlocked = true;

                // Unlock Level01d
                ScoreInfo four = scores["LEVEL01d.level"];
                four.Soldiers = 4;
                four.Unlocked = true;

                // Unlock Level02a
                ScoreInfo five = scores["LEVEL02a.level"];
                five.Soldiers = 4;
                five.Unlocked = true;
            }
        }

        private void storage_device_error()
        {
            // Pushes the NoStorageDevice state only the first time. Once NoDevice is set, later
            // calls do nothing.
            if (!NoDevice)
            {
                BaseGame.PushState<NoStorageDevice>();
                NoDevice = true;
            }
        }

        /// <summary>
        /// Attempts to load all score information about the levels that the
        /// player has tried (and gotten points for).
        /// </summary>
        /// <returns>True if loads, false if there was no save file that could be loaded.</returns>
        public bool LoadScores()
        {
            // With no ready device this returns false after the one-time device error, the same
            // result as when no save file exists.
            if (!IsDeviceReady)
            {
                storage_device_error();
            }
            else
            {
                lock (syncObject)
                {
                    using (StorageContainer container = StorageDevice.OpenContainer(TITLE))
                    {
                        string filename = Path.Combine(container.Path, SAVE_FILE);

                        // A missing file leaves the current scores untouched and returns false.
                        if (File.Exists(filename))
                        {
                            do_load_scores(filename);
                            return true;
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// The caller must hold syncObject. The dictionary is cleared first, so an exception while
        /// parsing leaves only the entries read so far.
        /// </summary>
        private void do_load_scores(string filename)
        {
            scores.Clear();

            XmlDocument document = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities referenced
            // by the file.
            document.XmlResolver = null;
            document.Load(filename);
            // Expects the "Scores" root written by do_save_scores. If the root is missing, the
            // result is null and the loop throws.
            XmlNode nodeScores = document.SelectSingleNode("Scores");

            foreach (XmlNode node in nodeScores.ChildNodes)
            {
                // Get the current score and add it to the dictionary
                ScoreInfo score = new ScoreInfo(node.Attributes["Name"].Value);
                // Grade is parsed case-insensitively from its enum name, which matches
                // Grade.ToString() on save. Unlocked reads the "True"/"False" text that
                // bool.ToString() writes.
                score.Grade = (Grade)Enum.Parse(typeof(Grade), node.Attributes["Score"].Value, true);
                score.Unlocked = bool.Parse(node.Attributes["Unlocked"].Value);
                score.Soldiers = int.Parse(node.Attributes["Soldiers"].Value);
                // A duplicate Name in the file makes Add throw ArgumentException.
                scores.Add(score.Name, score);
            }
        }

        /// <summary>
        /// Thread-pool entry point. The signature matches WaitCallback, and the state argument is
        /// null when queued without one.
        /// </summary>
        private void internal_save_scores(object param)
        {
            lock (syncObject)
            using (StorageContainer container = StorageDevice.OpenContainer(TITLE))
            {
                string filename = Path.Combine(container.Path, SAVE_FILE);

                do_save_scores(filename);
            }
        }

        /// <summary>
        /// The caller must hold syncObject, because enumerating scores.Values throws if the
        /// dictionary changes meanwhile.
        /// </summary>
        private void do_save_scores(string filename)
        {    
            // First, create a new XML document
            XmlDocument document = new XmlDocument();
            XmlNode root = document.CreateElement("Scores");
            document.AppendChild(root);

            // Each level will be represented by a node named, "Level," and will
            // be inside the Scores node.  Each level will have attributes 
            // defining their name and grade.  
            foreach (ScoreInfo score in scores.Values)
            {
                XmlNode node = document.CreateElement("Level");

                XmlAttribute name = document.CreateAttribute("Name");
                name.Value = score.Name;

                XmlAttribute grade = document.CreateAttribute("Score");
                grade.Value = score.Grade.ToString();

                XmlAttribute unlocked = document.CreateAttribute("Unlocked");
                unlocked.Value = score.Unlocked.ToString();

                XmlAttribute soldiers = document.CreateAttribute("Soldiers");
                soldiers.Value = score.Soldiers.ToString();

                // Attribute order is irrelevant because do_load_scores reads each attribute by
                // name.
                node.Attributes.Append(unlocked);
                node.Attributes.Append(name);
                node.Attributes.Append(grade);
                node.Attributes.Append(soldiers);

                root.AppendChild(node);
            }

            // Replaces any existing save file.
            document.Save(filename);
        }

        /// <summary>
        /// Saves all the score information to the XBox live drive.
        /// </summary>
        public void SaveScores()
        {
            // Checked before queueing, so the worker only runs when a device was ready at the time
            // of the call.
            if (!IsDeviceReady)
            {
                storage_device_error();
                return;
            }

            lock (syncObject)
            {
                // Returns before the file is written. The worker takes the lock itself, so the
                // save waits for any load or reset in progress.
                System.Threading.ThreadPool.QueueUserWorkItem(
                    new System.Threading.WaitCallback(internal_save_scores));
            }
        }

        /// <summary>
        /// Every level is unlocked with the top grade and 4 soldiers. Any exception, such as a
        /// missing opening level in ResetScores, is swallowed and leaves whatever entries were
        /// built.
        /// </summary>
        public void Unlock()
        {
            try
            {
                // First, clear the dictionary
                scores = new Dictionary<string, ScoreInfo>();
                // ResetScores refills the dictionary from the Levels directory, so every level
                // file has an entry before the loop.
                ResetScores();

                // Then unlock all the levels
                foreach (ScoreInfo score in scores.Values)
                {
                    score.Unlocked = true;
                    score.Grade = Grade.BossDefeated;
                    score.Soldiers = 4;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Keyed by level file name, the same value as ScoreInfo.Name.
        /// </summary>
        private Dictionary<string, ScoreInfo> scores;

        /// <summary>
        /// Used for communicating score and other information about levels to the
        /// post level state.
        /// </summary>
        public class ScoreInfo
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="levelName">To track.</param>
            public ScoreInfo(string levelName)
            {
                this.Name = levelName;
                this.Grade = Grade.NotPlayed;
                this.Soldiers = 0;
                this.Unlocked = false;
            }

            /// <summary>
            /// Tells whether or not this level is unlocked.
            /// </summary>
            public bool Unlocked { get; set; }

            /// <summary>
            /// The grade that the user received for the level.
            /// </summary>
            public Grade Grade { get; set; }

            /// <summary>
            /// The name of the level.
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// The amount of soldiers saved on the level.
            /// </summary>
            public int Soldiers { get; set; }
        }
    }
}
