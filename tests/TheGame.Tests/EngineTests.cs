using System;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Solroto;
using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Gamestates;
using Xunit;

namespace TheGame.Tests
{
    /// <summary>
    /// The engine pieces the jobs rest on: sprites that end or loop, rockets, and the save file.
    /// </summary>
    public class EngineTests
    {
        private static readonly GameTime Step = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        [Fact]
        public void OneShotSpritesFreeTheirSlotsButLoopingOnesKeepThem()
        {
            GameRun.Play("");
            AnimatedSpritePlayer player = new AnimatedSpritePlayer();
            for (int i = 0; i < 16; i++)
                player.PlaySprite("GoPrompt_256x256", Point.Zero, false);
            for (int i = 0; i < 60; i++)
                player.Update(Step);
            for (int i = 0; i < 16; i++)
                player.PlaySprite("GoPrompt_256x256", Point.Zero, true);
            for (int i = 0; i < 60; i++)
                player.Update(Step);
            Assert.Throws<InvalidOperationException>(() => player.PlaySprite("GoPrompt_256x256", Point.Zero, false));
        }

        [Fact]
        public void ARocketExplodesOnTheEnemyItHits()
        {
            GameRun.Play(GameRun.ToTitle + "A\n60\nA\n60\nDPadDown\n5\nA\n260\n");
            Simulation level = (Simulation)Global.Player.GameState;
            Enemy enemy = level.GatherObjects<Enemy>().Single();
            Rocket rocket = Global.ShootRocket(50, Vector3.UnitX, level);
            rocket.Position = enemy.Position - new Vector3(20, 0, 0);
            level.PhysicsManager.Freeze = false;
            for (int i = 0; i < 60; i++)
                level.PhysicsManager.Update(Step);
            Assert.Equal(Enemy.EnemyState.Dead, enemy.AIState);
            Assert.Empty(level.GatherObjects<Rocket>());
        }

        [Fact]
        public void ScoresRoundTripAndABadSaveFileIsRefused()
        {
            GameRun.Play("");
            GameRun.NewStorage();
            ScoreManager.StorageDevice = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
            ScoreManager scores = new ScoreManager();
            Assert.False(scores.LoadScores());

            scores.ResetScores();
            scores.GetScoreInfo("LEVEL01a.level").Grade = Grade.C;
            scores.SaveScores();
            LevelTests.SavedScores("LEVEL01a.level");
            ScoreManager loaded = new ScoreManager();
            Assert.True(loaded.LoadScores());
            Assert.Equal(Grade.C, loaded.GetScoreInfo("LEVEL01a.level").Grade);
            Assert.Equal(4, loaded.GetScoreInfo("LEVEL02a.level").Soldiers);
            Assert.False(loaded.GetScoreInfo("LEVEL02b.level").Unlocked);

            File.WriteAllText(GameRun.SaveFile, File.ReadAllText(GameRun.SaveFile).Replace("Score=\"C\"", "Score=\"Z\""));
            Assert.Throws<ArgumentException>(() => new ScoreManager().LoadScores());
            File.WriteAllText(GameRun.SaveFile, "<Scores><Level");
            Assert.Throws<XmlException>(() => new ScoreManager().LoadScores());
        }
    }
}
