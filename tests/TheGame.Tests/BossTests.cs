/*
 * Plays scripted input from the title into a mission's boss level and checks each kind of ending.
 * Each test first writes a save through GameRun.Save, whose function maps a level file name to a
 * flag and a soldier count. It then runs a script of button names and numbers through
 * GameRun.Play; each "screen" entry in the script puts a "screen:" dump in the output, and the
 * tests split on that. Results come from those dumps and from the static Game1, Global and
 * BaseGame state the run leaves behind.
 */
using System;
using System.Linq;
using Solroto;
using Solroto.Gameplay;
using Solroto.Gamestates;
using Xunit;

namespace TheGame.Tests
{
    /// <summary>
    /// The boss fights at the end of each mission, through Game1 and BossFight.
    /// </summary>
    public class BossTests
    {
        /// <summary>From the title, Continue, then a boss level of the first page by its row.</summary>
        private static string ToBoss(string rowMoves)
        {
            return GameRun.ToTitle + "DPadDown\n5\nA\n60\n" + rowMoves + "DPadLeft\n5\nA\n400\n";
        }

        /// <summary>X charges the attack; it drains between presses, so it takes many.</summary>
        private static readonly string Charge = string.Concat(Enumerable.Repeat("X\n1\n", 30));

        [Fact]
        public void ChargingToFullBeatsTheBossAndContinueSavesAndUnlocks()
        {
            // Names starting with LEVEL0 get true, and every level gets 3 soldiers; that 3
            // reappears in the saved Soldiers attribute checked at the end.
            GameRun.Save(name => Tuple.Create(name.StartsWith("LEVEL0"), 3));
            string output = GameRun.Play(ToBoss("DPadUp\n5\n") + "screen\n" + Charge + "420\nscreen\nX\n200\n", false);
            // screens[0] is what comes before the first dump, so screens[1] is the screen before
            // charging and screens[2] the one after.
            string[] screens = output.Split("screen:");
            Assert.Contains("BossPrompt_256x256", screens[1]);
            Assert.Contains("chargeBar 580,100 512x32", screens[2]);
            Assert.Contains("scoreCheckMark_256x256 658,230", screens[2]);
            Assert.Equal(4, MenuTests.Count(screens[2], "levelStar_64x64"));
            Assert.Equal("LEVEL05a.level", Global.CurrentScene.Filename);
            Assert.Contains("Name=\"LEVEL04d.level\" Score=\"BossDefeated\" Soldiers=\"3\"", LevelTests.SavedScores("LEVEL04d.level"));
        }

        [Fact]
        public void BeatingTheLastBossShowsTheCreditsThenTheTitle()
        {
            GameRun.Save(name => Tuple.Create(true, 4));
            // The two RightShoulder presses come before the row move, and the level reached is
            // LEVEL12d, whose NextLevel is "NULL", so beating it leads to the credits.
            string script = ToBoss("RightShoulder\n2\nRightShoulder\n2\nDPadUp\n5\n") + Charge + "420\nX\n200\nscreen\nA\n200\nscreen\n";
            string[] screens = GameRun.Play(script, false).Split("screen:");
            Assert.Contains("creditScreen 0,0 1280x720", screens[1]);
            Assert.Contains("titleScreenA_1", screens[2]);
            Assert.Equal(Grade.BossDefeated, Game1.ScoreManager.GetScoreInfo("LEVEL12d.level").Grade);
        }

        [Fact]
        public void FacingTheBossWithNoSoldiersLeftIsGameOver()
        {
            // Only the boss level gets 0 soldiers; every other level keeps 4, so the game over
            // comes from that boss level alone.
            GameRun.Save(name => Tuple.Create(true, name == "LEVEL04d.level" ? 0 : 4));
            // No charging: the script only waits 100 and then dumps the screen.
            string output = GameRun.Play(ToBoss("DPadUp\n5\n") + "100\nscreen\n", false);
            Assert.Contains("GameOver 0,0 1280x720", MenuTests.LastScreen(output));
            Assert.IsType<GameOver>(BaseGame.GameStateManager.Peek());
        }
    }
}
