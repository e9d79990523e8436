using System;
using System.IO;
using System.Reflection;
using Solroto.Gamestates;

namespace TheGame.Tests
{
    /// <summary>
    /// Runs the real Game1 with a pad script on standard input, as a player or a pipe would, and
    /// returns what it printed. Saves go to a fresh storage folder for each run.
    /// </summary>
    public static class GameRun
    {
        /// <summary>
        /// Boots to the title screen: Start is held from after the storage selector until the
        /// loader, which takes more than a second, has surely finished.
        /// </summary>
        public const string ToTitle = "30\nStart*210\n30\n";

        public static string Storage { get; private set; }

        /// <summary>The save file's path in the storage folder of the last run.</summary>
        public static string SaveFile
        {
            get { return Path.Combine(Storage, "XnaStorage", "CannonBotGo", "cannonbot_saves.data"); }
        }

        /// <summary>A fresh storage folder holding a save of all 48 levels, each given (unlocked, soldiers).</summary>
        public static void Save(Func<string, Tuple<bool, int>> level)
        {
            NewStorage();
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
            StringWriter xml = new StringWriter();
            xml.Write("<Scores>");
            for (int n = 1; n <= 12; n++)
                foreach (char letter in "abcd")
                {
                    string name = string.Format("LEVEL{0:00}{1}.level", n, letter);
                    Tuple<bool, int> info = level(name);
                    xml.Write("<Level Unlocked=\"{0}\" Name=\"{1}\" Score=\"NotPlayed\" Soldiers=\"{2}\" />", info.Item1, name, info.Item2);
                }
            xml.Write("</Scores>");
            File.WriteAllText(SaveFile, xml.ToString());
        }

        public static void NewStorage()
        {
            Storage = Path.Combine(Path.GetTempPath(), "thegame-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Storage);
        }

        public static string Play(string script, bool freshStorage = true)
        {
            if (freshStorage || Storage == null)
                NewStorage();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(script));
                Console.SetOut(output);
                // A new process would start on the stage select's first page.
                typeof(StageSelect).GetField("currentPage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                Game1.Quit = false;
                using (Game1 game = new Game1())
                    game.Run();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }
    }
}
