/*
 * Exercises engine parts directly rather than through menus: the sprite player's slots, rocket
 * hits under physics, score saving and loading, a graphics manager's finalizer, event slots and
 * animation blending. Most tests start with GameRun.Play so the static managers exist, then build
 * or fetch the part and step it by hand. The score test also takes a storage device from the Guide
 * stub, so ScoreManager reads and writes GameRun.SaveFile.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// One frame at 60 per second; only ElapsedGameTime is set, the total times stay zero.
        /// </summary>
        private static readonly GameTime Step = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        [Fact]
        public void OneShotSpritesFreeTheirSlotsButLoopingOnesKeepThem()
        {
            GameRun.Play("");
            AnimatedSpritePlayer player = new AnimatedSpritePlayer();
            for (int i = 0; i < 16; i++)
                player.PlaySprite("GoPrompt_256x256", Point.Zero, false);
            // 60 steps is one second; the one-shot prompts must have ended and given back their
            // slots by then.
            for (int i = 0; i < 60; i++)
                player.Update(Step);
            for (int i = 0; i < 16; i++)
                player.PlaySprite("GoPrompt_256x256", Point.Zero, true);
            // Looping sprites don't end, so all 16 still hold their slots after this second.
            for (int i = 0; i < 60; i++)
                player.Update(Step);
            // A 33rd play throws, so the 16 looping sprites fill the player. Had the one-shot
            // sprites kept their slots, the looping ones would not have fit.
            Assert.Throws<InvalidOperationException>(() => player.PlaySprite("GoPrompt_256x256", Point.Zero, false));
        }

        [Fact]
        public void ARocketExplodesOnTheEnemyItHits()
        {
            GameRun.Play(GameRun.ToTitle + "A\n60\nA\n60\nDPadDown\n5\nA\n260\n");
            Simulation level = (Simulation)Global.Player.GameState;
            Enemy enemy = level.GatherObjects<Enemy>().Single();
            // Unfrozen so the manual PhysicsManager.Update calls below move the rockets.
            level.PhysicsManager.Freeze = false;
            // A weaker blast takes only its own damage from the enemy's 50 life.
            foreach (int damage in new[] { 40, 100 })
            {
                Rocket rocket = Global.ShootRocket(50, Vector3.UnitX, level);
                rocket.Damage = damage;
                // Each rocket starts 20 units short of the enemy on the x axis and is shot along
                // +x, so it reaches the enemy within the 60 steps.
                rocket.Position = enemy.Position - new Vector3(20, 0, 0);
                for (int i = 0; i < 60; i++)
                    level.PhysicsManager.Update(Step);
                // 40 is less than the enemy's 50 life, so it survives the first rocket; the 100
                // rocket kills it.
                Assert.Equal(damage == 100, enemy.AIState == Enemy.EnemyState.Dead);
            }
            // Both rockets are gone after exploding.
            Assert.Empty(level.GatherObjects<Rocket>());
        }

        [Fact]
        public void ScoresRoundTripAndABadSaveFileIsRefused()
        {
            GameRun.Play("");
            GameRun.NewStorage();
            ScoreManager.StorageDevice = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
            ScoreManager scores = new ScoreManager();
            // The fresh storage has no save file yet, so loading reports false.
            Assert.False(scores.LoadScores());

            scores.ResetScores();
            scores.GetScoreInfo("LEVEL01a.level").Grade = Grade.C;
            scores.SaveScores();
            LevelTests.SavedScores("LEVEL01a.level");
            ScoreManager loaded = new ScoreManager();
            Assert.True(loaded.LoadScores());
            Assert.Equal(Grade.C, loaded.GetScoreInfo("LEVEL01a.level").Grade);
            // Values not set before saving come back as the reset defaults: 4 soldiers, and
            // LEVEL02b still locked.
            Assert.Equal(4, loaded.GetScoreInfo("LEVEL02a.level").Soldiers);
            Assert.False(loaded.GetScoreInfo("LEVEL02b.level").Unlocked);

            // An unknown grade name makes loading throw ArgumentException; the truncated XML below
            // throws XmlException instead.
            File.WriteAllText(GameRun.SaveFile, File.ReadAllText(GameRun.SaveFile).Replace("Score=\"C\"", "Score=\"Z\""));
            Assert.Throws<ArgumentException>(() => new ScoreManager().LoadScores());
            File.WriteAllText(GameRun.SaveFile, "<Scores><Level");
            Assert.Throws<XmlException>(() => new ScoreManager().LoadScores());

            // Saves run on the thread pool while the game goes on resetting the scores.
            for (int i = 0; i < 20; i++)
            {
                scores.SaveScores();
                for (int j = 0; j < 100; j++)
                    scores.ResetScores();
            }
            // Waits until the thread pool has no queued work, so every queued save has run. The
            // file left behind must still load.
            while (System.Threading.ThreadPool.PendingWorkItemCount > 0)
                System.Threading.Thread.Sleep(50);
            Assert.True(scores.LoadScores());
        }

        [Fact]
        public void AGraphicsManagerDroppedBeforeItsDeviceIsFinalizedQuietly()
        {
            // Inside a lambda, so nothing on this method's stack still references the manager when
            // GC runs. Collect and WaitForPendingFinalizers then run its finalizer, and an
            // exception thrown there would crash the test process.
            new Action(() => new Solroto.Graphics.GraphicsManager(new Game(), 1280, 720))();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void AnEventThatCancelsItsOwnEventsFreesItsSlotOnce()
        {
            EventManager events = new EventManager();
            int fired = 0;
            TimerCallback cancel = null;
            // cancel.Target is the object holding the lambda's captured locals, so the event
            // cancels the events of its own target while it is firing.
            cancel = () => events.CancelAllEvents(cancel.Target);
            events.ScheduleEvent(cancel, 0.1f);
            events.Update(TimeSpan.FromSeconds(0.2));
            // The fired++ lambdas share that target, but the cancelling event has already run and
            // is not scheduled again.
            for (int i = 0; i < 32; i++)
                events.ScheduleEvent(() => fired++, 0.1f);
            // 32 new events fit and a 33rd throws. The self-cancelling event's slot was given back
            // exactly once, and the throw leaves cancel unscheduled, so all 32 fire below.
            Assert.Throws<InvalidOperationException>(() => events.ScheduleEvent(cancel, 0.1f));
            events.Update(TimeSpan.FromSeconds(0.2));
            Assert.Equal(32, fired);
        }

        [Fact]
        public void AModelWithNoClipStandsStillAndAFreezeClipBlendsInBeforeItHolds()
        {
            Matrix[] pose = { Matrix.Identity };
            // One bone with the identity pose and parent -1, and no clips.
            SkinningData data = new SkinningData(new Dictionary<string, AnimationClip>(), pose, pose, new[] { -1 }, new Dictionary<string, int>());
            AnimationPlayer player = new AnimationPlayer(data);
            // Updating with no clip started must neither throw nor pick a clip.
            player.Update(Step.ElapsedGameTime, true, Matrix.Identity);
            Assert.Null(player.CurrentClip);

            AnimationClip walk = new AnimationClip(TimeSpan.FromSeconds(1), new Keyframe[0], "walk");
            AnimationClip fall = new AnimationClip(TimeSpan.FromSeconds(1), new Keyframe[0], "fall");
            player.StartClip(walk, false, 0, AnimationPlayer.PlaybackMode.Loop);
            // 0.95 s into the 1 s walk, so the walk reaches its end about 0.05 s into the blend.
            player.Update(TimeSpan.FromSeconds(0.95), true, Matrix.Identity);
            // The walk runs out during the blend: the fall still takes over, then holds its end.
            player.StartClip(fall, true, AnimationPlayer.NormalBlendTime, AnimationPlayer.PlaybackMode.PlayOnceAndFreeze);
            // 12 steps is 0.2 s; by then the blend has ended and the fall is the current clip in
            // Normal state.
            for (int i = 0; i < 12; i++)
                player.Update(Step.ElapsedGameTime, true, Matrix.Identity);
            Assert.Same(fall, player.CurrentClip);
            Assert.Equal(AnimationPlayer.AnimState.Normal, player.State);
            // One more second passes the fall's 1 s length, and PlayOnceAndFreeze stops it instead
            // of looping.
            for (int i = 0; i < 60; i++)
                player.Update(Step.ElapsedGameTime, true, Matrix.Identity);
            Assert.Equal(AnimationPlayer.AnimState.Stopped, player.State);
        }
    }
}
