using System;
using System.IO;
using Solroto.Gamestates;

namespace TheGame.Tests
{
    /// <summary>
    /// Runs the real Game1 with a pad script on standard input, as a player or a pipe would, and
    /// returns what it printed. Saves go to a fresh storage folder for each run.
    /// </summary>
    public static class GameRun
    {
        /// <summary>Boots to the title screen: the loader takes a second, then Start.</summary>
        public const string ToTitle = "120\nStart\n60\n";

        public static string Storage { get; private set; }

        public static string Play(string script, bool freshStorage = true)
        {
            if (freshStorage || Storage == null)
            {
                Storage = Path.Combine(Path.GetTempPath(), "thegame-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Storage);
            }
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(script));
                Console.SetOut(output);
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
