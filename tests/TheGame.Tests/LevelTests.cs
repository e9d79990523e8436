/*
 * Plays levels through GameRun.Play with pad scripts, then checks three things: the draw lists the
 * game prints for each "screen" line, the static game state that stays behind once Run returns
 * (Global, BaseGame.GameStateManager, Game1.ScoreManager), and the save file written in the
 * background. Some tests play only up to node placement and then call Global, the player and the
 * nodes directly. Those calls rely on the level objects that are still loaded when the script
 * ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Solroto;
using Solroto.Gameplay;
using Solroto.Gamestates;
using Xunit;

namespace TheGame.Tests
{
    /// <summary>
    /// Playing levels through Game1: launch, node placement, the run, the level end and its scores.
    /// </summary>
    public class LevelTests
    {
        /// <summary>New game, then LEVEL02a (no intro), waiting until node placement takes input.</summary>
        private const string ToPlacement = GameRun.ToTitle + "A\n60\nA\n60\nDPadDown\n5\nA\n260\n";

        /// <summary>X runs the level: the player walks to the switch, the bombers pass, the tally shows.</summary>
        private const string RunToTally = "X\n960\n";

        /// <summary>A level's line of the save file, once the background save has written it.</summary>
        public static string SavedScores(string level)
        {
            // Waits up to 50 × 100 ms, five seconds, for the save to appear. If it never does,
            // ReadAllLines throws FileNotFoundException and the test fails there.
            for (int tries = 0; tries < 50 && !File.Exists(GameRun.SaveFile); tries++)
                Thread.Sleep(100);
            // A file that already exists may still be mid-write, so a short extra wait comes
            // before it is read.
            Thread.Sleep(200);
            // The quotes limit the match to the Name value. Single throws when no line or more
            // than one line holds it. If the file is still the single-line document from
            // GameRun.Save, that whole line comes back and Contains checks still work on it.
            return File.ReadAllLines(GameRun.SaveFile).Single(line => line.Contains("\"" + level + "\""));
        }

        [Fact]
        public void TheFirstLevelPlaysTheIntroFirst()
        {
            // New game, confirm, then A on the first level. The first dump comes while the intro
            // plays and the second comes 300 later, at node placement.
            string output = GameRun.Play(GameRun.ToTitle + "A\n60\nA\n60\nA\n150\nscreen\n300\nscreen\n");
            // Index 0 is everything printed before the first dump, so screens[n] is the n-th
            // "screen" line of the script.
            string[] screens = output.Split("screen:");
            Assert.Contains("video:introCutScene", screens[1]);
            Assert.Contains("actionModeHelper", screens[2]);
            Assert.Equal("LEVEL01a.level", Global.CurrentScene.Filename);
        }

        [Fact]
        public void TheSwitchEndsTheLevelRetryRepeatsItAndContinueSavesGradeUnlockAndSoldiers()
        {
            // First tally, then B retries the level, then a second run to the tally, and finally X
            // continues to the next level.
            string output = GameRun.Play(ToPlacement + RunToTally + "screen\nB\n300\nscreen\n" + RunToTally + "X\n200\n");
            string[] screens = output.Split("screen:");
            Assert.Contains("levelGrade_256x256 658,230", screens[1]);
            Assert.Contains("GoPrompt_256x256 892,230", screens[1]);
            // Text is printed quoted with its newline escaped, which is why the expected string
            // holds a backslash and an n.
            Assert.Contains("\"BEST TIME:\\n20:00\"", screens[1]);
            // Retry: the same level, back at node placement.
            Assert.Contains("actionModeHelper", screens[2]);
            // The enemy was left alive: one soldier lost, B; the next level opened with three.
            Assert.Equal("LEVEL02b.level", Global.CurrentScene.Filename);
            Assert.Contains("Name=\"LEVEL02a.level\" Score=\"B\" Soldiers=\"4\"", SavedScores("LEVEL02a.level"));
            Assert.Contains("Unlocked=\"True\" Name=\"LEVEL02b.level\" Score=\"NotPlayed\" Soldiers=\"3\"", SavedScores("LEVEL02b.level"));
        }

        [Fact]
        public void ARocketNodeInThePathClearsTheEnemyForAnA()
        {
            // RightShoulder moves to the next node type in hand. The stick steps the cursor 12
            // places down onto the path, and A places the node there.
            GameRun.Play(ToPlacement + "RightShoulder\n5\nLeftThumbstickDown*12\n5\nA\n5\n" + RunToTally + "X\n200\n");
            Assert.Contains("Name=\"LEVEL02a.level\" Score=\"A\" Soldiers=\"4\"", SavedScores("LEVEL02a.level"));
            // No soldier was lost, so the next level keeps all four.
            Assert.Contains("Soldiers=\"4\"", SavedScores("LEVEL02b.level"));
        }

        [Fact]
        public void ABoostNodeInThePathShowsItsOwnActionSprite()
        {
            // The default node type is placed with no RightShoulder. Twelve dumps, 10 apart, are
            // taken after X, and the check runs on the whole output so that any one of them can
            // show the sprite.
            string output = GameRun.Play(ToPlacement + "LeftThumbstickDown*12\n5\nA\n5\nX\n" + string.Concat(Enumerable.Repeat("10\nscreen\n", 12)));
            Assert.Contains("boost_256x256", output);
        }

        [Fact]
        public void PlacementHoldsTheNodeLimitRefusesOverlapsAndTakesBack()
        {
            // Moves the cursor 12 steps right before A, so each use places a node on a new cell.
            string place = "LeftThumbstickRight*12\n5\nA\n5\n";
            // A places a node and a second A on the same cell is refused (screen 1). B takes it
            // back and the grid still shows (screen 2). RightTrigger hides the grid (screen 3). Y
            // opens help (screen 4) and RightShoulder changes it (screen 5). After B, three
            // placements reach the limit (screen 6). Then a fourth placement, X to run, B to reset
            // (screen 7).
            string output = GameRun.Play(ToPlacement + "A\n5\nA\n5\nscreen\nB\n5\nscreen\nRightTrigger\n5\nscreen\nY\n30\nscreen\nRightShoulder\n30\nscreen\nB\n30\n"
                + "A\n5\n" + place + place + "screen\n" + place + "X\n60\nB\n200\nscreen\n");
            string[] screens = output.Split("screen:");
            // The second node on top of the first is refused.
            Assert.Contains("\"2\" 1174,64", screens[1]);
            // The counter at 1174,64 shows nodes left, so taking back the one node brings it back
            // to 3.
            Assert.Contains("\"3\" 1174,64", screens[2]);
            Assert.Contains("GridOverlay", screens[2]);
            Assert.DoesNotContain("GridOverlay", screens[3]);
            // Help for the node type in hand, then the next type's.
            Assert.Contains("helpPopUp_02", screens[4]);
            Assert.Contains("helpPopUp_03", screens[5]);
            // Three nodes placed leave none.
            Assert.Contains("\"0\" 1174,64", screens[6]);
            // B while running resets the level to placement with no nodes.
            Assert.Contains("\"3\" 1174,64", screens[7]);
            Assert.IsType<Nodification>(BaseGame.GameStateManager.Peek());
        }

        [Fact]
        public void NoSoldiersLeftEndsInGameOverThenTheTitle()
        {
            // Every level unlocked, with LEVEL01b holding a single soldier.
            GameRun.Save(name => Tuple.Create(true, name == "LEVEL01b.level" ? 1 : 4));
            // False keeps the storage folder that Save just filled, because a fresh one would have
            // no save. Continue, DPadRight to LEVEL01b, launch, run and lose the one soldier, then
            // A on game over.
            string output = GameRun.Play(GameRun.ToTitle + "DPadDown\n5\nA\n60\nDPadRight\n5\nA\n260\n" + RunToTally + "screen\nA\n200\nscreen\n", false);
            string[] screens = output.Split("screen:");
            Assert.Contains("GameOver 0,0 1280x720", screens[1]);
            Assert.Contains("titleScreenA_1", screens[2]);
            Assert.IsType<TitleScreen>(BaseGame.GameStateManager.Peek());
        }

        [Fact]
        public void EachEndKindReachesItsCase()
        {
            // Stops at node placement of LEVEL02a. The game's statics still hold that level for
            // the direct calls below.
            GameRun.Play(ToPlacement);
            Player player = Global.Player;
            // A Boost and a Gravity node still placed are put away with the rest.
            player.GameState.QuickInsert(new BoostNode("boostup", player.GameState));
            player.GameState.QuickInsert(new GravityNode("fire", player.GameState));
            // Time running out leaves the enemy alive and the bot short of the switch, so two are
            // counted.
            Global.EndLevel(Global.EndType.TimeUp);
            Assert.IsType<LevelEnd>(BaseGame.GameStateManager.Peek());
            // The enemy left alive and the missing bot.
            Assert.Equal(2, Global.SoldersToKill);

            // No transition, so the level is in place before EndLevel runs.
            Global.LaunchLevel("LEVEL02a.level", Level.TransitionType.None);
            Global.EndLevel(Global.EndType.HitSwitch);
            Assert.IsType<LevelEnd>(BaseGame.GameStateManager.Peek());
            // Reaching the switch leaves only the live enemy to count.
            Assert.Equal(1, Global.SoldersToKill);

            // Even with Fade, BossFight is on top as soon as the launch returns.
            Global.LaunchLevel("LEVEL04d.level", Level.TransitionType.Fade);
            Assert.IsType<BossFight>(BaseGame.GameStateManager.Peek());
            // A rocket hit during the charge costs ten power, not all above 100.
            Player ace = Global.Player;
            ace.EnableEcs();
            ace.Charge(500);
            ace.OnCollision(new Rocket("rocketA", ace.GameState));
            ace.Charge(510);
            Assert.Equal(Boss.BossAIState.Dead, ace.GameState.GatherObjects<Boss>().Single().BossState);
            // Beating the boss grades it, unlocks the next mission's first level and moves the
            // scene there.
            Global.EndLevel(Global.EndType.KilledBoss);
            Assert.Equal(Grade.BossDefeated, Game1.ScoreManager.GetScoreInfo("LEVEL04d.level").Grade);
            Assert.True(Game1.ScoreManager.GetScoreInfo("LEVEL05a.level").Unlocked);
            Assert.Equal("LEVEL05a.level", Global.CurrentScene.Filename);

            // Losing to the boss goes to game over rather than the tally.
            Global.LaunchLevel("LEVEL04d.level", Level.TransitionType.None);
            Global.EndLevel(Global.EndType.LostToBoss);
            Assert.IsType<GameOver>(BaseGame.GameStateManager.Peek());
        }

        [Fact]
        public void SoldiersCarryDownTheChainOnlyWhenFewer()
        {
            // Reaches the stage select after a new game, so the score manager holds fresh scores.
            GameRun.Play(GameRun.ToTitle + "A\n60\nA\n60\n");
            // A level loaded on its own is only used as the start of the chain.
            Level first = new Level();
            first.LoadFromAssets("LEVEL01a.level");
            // Two soldiers reach every later level, down to the last one, LEVEL12d.
            Game1.PropagateSoldierCount(first, 2);
            Assert.Equal(2, Game1.ScoreManager.GetScoreInfo("LEVEL01b.level").Soldiers);
            Assert.Equal(2, Game1.ScoreManager.GetScoreInfo("LEVEL12d.level").Soldiers);
            // The direct next level takes 3 although it held 2. The chain then stops at LEVEL01c,
            // whose 2 is already fewer than 3.
            Game1.PropagateSoldierCount(first, 3);
            Assert.Equal(3, Game1.ScoreManager.GetScoreInfo("LEVEL01b.level").Soldiers);
            Assert.Equal(2, Game1.ScoreManager.GetScoreInfo("LEVEL01c.level").Soldiers);
        }

        [Fact]
        public void EachNodeActsOnThePlayerOrTheScene()
        {
            GameRun.Play(ToPlacement);
            Player player = Global.Player;
            GameState level = player.GameState;
            // Returns the node so the water node can be moved after its touch.
            Func<Node, Node> touch = node => { level.QuickInsert(node); node.CollideWithPlayer(player); return node; };

            touch(new BoostNode("boostup", level));
            Assert.Equal(100f, player.Velocity.Y);
            touch(new RocketNode("rocketNodeA", level));
            Assert.Equal(new Vector3(50, 0, 0), level.GatherObjects<Rocket>().Single().Velocity);
            touch(new DecoyNode("decoy", level));
            Assert.Single(level.GatherObjects<DecoyBomb>());
            touch(new DashNode("dash", level));
            // Dash replaces the whole velocity, including the boost's upward 100.
            Assert.Equal(new Vector3(200, 0, 0), player.Velocity);
            Assert.True(player.EnableGhost);
            // A copy of the player draws its ghost and charge bar too.
            Player copy = (Player)player.Clone();
            level.QuickInsert(copy);
            copy.EnableGhost = true;
            copy.Draw(new GameTime());
            copy.draw_charge_bar(level.SpriteManager);
            // Removed so it is not counted by later GatherObjects calls.
            level.QuickRemove(copy);
            touch(new DrillNode("drill", level));
            Assert.True(player.Drill);
            touch(new WindNode("wind", level));
            Assert.Single(level.GatherObjects<Wind>());
            float gravity = player.Gravity;
            touch(new GravityNode("fire", level));
            // The gravity node only flips the sign.
            Assert.Equal(-gravity, player.Gravity);
            touch(new GrenadeNode("grenade", level));
            Assert.Single(level.GatherObjects<StickyBomb>());

            Node water = touch(new WaterNode("water", level));
            water.Position = new Vector3(0, 20, 0);
            Water sheet = level.GatherObjects<Water>().Single();
            WaterWing floater = new WaterWing("crate", level);
            level.QuickInsert(floater);
            sheet.worldHeight = 20;
            sheet.Update(new GameTime());
            // One Update of the sheet brings the floater to the water height, to three decimal
            // places.
            Assert.Equal(20f, floater.Height, 3);
        }
    }
}
