/*
 * Runs the victory sequence after a level is won. The constructor takes over the finished
 * simulation's objects and strips or detonates the interactive ones. Except on three listed
 * levels, it launches four bombers and schedules timed events: at 2 seconds nuke_level flattens
 * the level, at 2.3 seconds (only when no Boss was present) the player and surviving soldiers
 * start walking right, and at 4 seconds the bombers are cleared. If soldiers remain, a ScoreTally
 * is pushed two seconds later and its choice either records the grade and moves on or replays this
 * level; with none left, GameOver is pushed. Either way FadingOut ends with Update launching a
 * level.
 */
using System;
using System.Collections.Generic;
using TheGame;
using Solroto;
using Solroto.Base;
using Solroto.Gamestates;
using Solroto.Gameplay;
using Solroto.Graphics;
using Microsoft.Xna.Framework;

namespace Solroto.Gameplay
{
    /// <summary>
    /// The game state for a level in which the player has won: bombers sweep the level
    /// and the player's score is tallied.
    /// </summary>
    public class LevelEnd : BaseActionState
    {
        #region Constants

        /// <summary>
        /// BomberAttacking covers the bomber run and the score tally; FadingOut darkens the screen
        /// until Update launches the next or the same level.
        /// </summary>
        private enum State { BomberAttacking, FadingOut }
        private const int NUM_BOMBERS = 4;
        private const float BOMBER_SPEED = 100.0f;
        /// <summary>
        /// Start positions for the bombers, one per index below NUM_BOMBERS. start_bomber shifts
        /// only X by the camera's X, so all four begin 140 to 290 units left of the camera,
        /// staggered in height.
        /// </summary>
        private static readonly Vector3[] bomber_starts;

        #endregion

        #region Fields

        /// <summary>
        /// Holds the player and the soldiers that walk right once start_running sets running; dead
        /// soldiers are pruned from it as they die.
        /// </summary>
        private List<Actor> runList;
        private Gamestates.Grade grade;
        private Gamestates.ScoreTally tally;
        private State state;
        private List<Bomber> bombers;
        /// <summary>
        /// Reused on every update by bombers_attacking to collect dead soldiers, so they are
        /// removed after the indexed loop instead of during it.
        /// </summary>
        private List<Soldier> removeList = new List<Soldier>(NUM_BOMBERS);
        /// <summary>
        /// Set only by retry; makes the end of the fade reload the current level instead of the
        /// next one.
        /// </summary>
        private bool reset;
        private string bomberModel;
        private float bomberScale;
        /// <summary>
        /// The soldier count passed in. It picks the bomber model and costs 11 grade points per
        /// soldier.
        /// </summary>
        private int soldiersToKill;
        private bool running;

        #endregion

        #region Constructor

        static LevelEnd()
        {
            bomber_starts = new Vector3[NUM_BOMBERS];
            bomber_starts[0] = new Vector3(-140.0f, 75.0f, 10.0f);
            bomber_starts[1] = new Vector3(-240.0f, 69.0f, 10.0f);
            bomber_starts[2] = new Vector3(-190.0f, 50.0f, 10.0f);
            bomber_starts[3] = new Vector3(-290.0f, 40.0f, 10.0f);
        }

        /// <summary>
        /// Constructs a new LevelEnd game state.
        /// </summary>
        /// <param name="from">The state of the gameplay screen at the time of victory.</param>
        /// <param name="soldiersToKill">The number of soldiers the player has lost.</param>
        public LevelEnd(Simulation from, int soldiersToKill)
        {
            // Stays true until nuke_level clears it, two seconds into the bomber run.
            Bomber.DropBombs = true;

            // Starts fully lit; the FadingOut branch of Update counts this value down to zero.
            this.fadePercent = 1;
            Gamestates.Global.Player.StopYourGodamnAuxilaryMesh();
            Gamestates.Global.Player.Velocity = Vector3.Zero;
            Gamestates.Global.Player.ChangeAnimation("idle");
            this.runList = new List<Actor>();
            this.runList.Add(Gamestates.Global.Player);
            this.soldiersToKill = soldiersToKill;
            Gamestates.Global.SoldersToKill = soldiersToKill;
            List<ProjectileBase> projectiles = new List<ProjectileBase>();

            // Records whether any Boss was present. If one was, start_running is never scheduled
            // and the player stays idle.
            bool boss = false;
            // Disable all interactivity
            foreach (IGameObject obj in from.Objects)
            {
                if (obj is Soldier)
                {
                    runList.Add(obj as Soldier);
                }
                else if (obj is Node)
                {
                    // Nodes are torn down and removed from physics, and the continue keeps them
                    // out of QuickInsert.
                    Node node = obj as Node;
                    node.Adios();
                    from.PhysicsManager.RemoveObject(obj);
                    continue;
                }
                else if (obj is ProjectileBase)
                {
                    // store their references so they can be detonated after the loop
                    projectiles.Add(obj as ProjectileBase);
                }
                else if (obj is Decoy)
                {
                    Decoy decoy = obj as Decoy;
                    decoy.Adios();
                }
                else if (!boss && obj is Boss)
                {
                    boss = true;
                }

                // Every other object is inserted into this state, including decoys after Adios;
                // decoy bombs are left out.
                if (!(obj is DecoyBomb))
                {
                    QuickInsert(obj);
                }
            }

            // Projectiles are gathered during the walk and detonated only after it ends, so no
            // detonation runs while from.Objects is being enumerated.
            foreach (ProjectileBase projectile in projectiles)
            {
                projectile.Detonate();
            }

            // Special case for these levels: no bombers and no score tally
            if (Gamestates.Global.CurrentScene.Filename == "LEVEL04c.level" ||
                Gamestates.Global.CurrentScene.Filename == "LEVEL08c.level" ||
                Gamestates.Global.CurrentScene.Filename == "LEVEL12c.level")
            {
                // On these levels the grade is stored as NotPlayed and soldier counts are carried
                // forward. The next level is also unlocked, unless NextLevel is "NULL".
                ScoreManager.ScoreInfo scoreInfo = Game1.ScoreManager.GetScoreInfo(Gamestates.Global.CurrentScene.Filename);
                scoreInfo.Grade = Gamestates.Grade.NotPlayed;
                Game1.PropagateSoldierCount(Gamestates.Global.CurrentScene, Gamestates.Global.SoldierCount);
                if (Gamestates.Global.CurrentScene.NextLevel != "NULL")
                {
                    ScoreManager.ScoreInfo nextInfo = Game1.ScoreManager.GetScoreInfo(Gamestates.Global.CurrentScene.NextLevel);
                    nextInfo.Unlocked = true;
                }

                // Going straight to FadingOut skips the bombers, events and tally. bombers stays
                // null here, which is safe for Draw because Draw only reads bombers in
                // BomberAttacking.
                state = State.FadingOut;
                return;
            }

            state = State.BomberAttacking;

            // Only this path assigns PhysicsManager. The simulation's physics is reused and
            // unfrozen so the actors keep moving while Update steps it.
            this.PhysicsManager = from.PhysicsManager;
            this.PhysicsManager.Freeze = false;
            Gamestates.Global.ReallyUpdateTimer = true;
            // A run that lost no soldiers gets the plane model; otherwise the ufo model is used,
            // at four times the scale.
            if (soldiersToKill == 0)
            {
                bomberModel = "plane";
                bomberScale = 0.00025f;
            }
            else
            {
                bomberModel = "ufo_01";
                bomberScale = 0.001f;
            }

            bombers = new List<Bomber>(NUM_BOMBERS);
            // Drop the hammer (bombers)
            for (int i = 0; i < NUM_BOMBERS; i++)
            {
                this.start_bomber(i, bomberModel);
            }

            BaseGame.SoundManager.PlaySoundOnce("planes");

            // Timeline from now: nuke at 2.0 s, running at 2.3 s and bombers cleared at 4.0 s.
            this.EventManager.ScheduleEvent(bomber_attack_finished, 4.0f);
            this.EventManager.ScheduleEvent(nuke_level, 2.0f);
            if (!boss)
                this.EventManager.ScheduleEvent(start_running, 2.3f);
        }

        /// <summary>
        /// Removes level switches, rocks and structures, each with a size-10 explosion at its
        /// position. Every other damageable actor gathered takes 1000 InstantDeath damage. Bomb
        /// drops are then switched off.
        /// </summary>
        private void nuke_level()
        {
            IList<Actor> actors = GatherObjects<Actor>();

            foreach (Actor actor in actors)
            {
                if (actor is LevelSwitch || actor is Rock || actor is Structure)
                {
                    QuickRemove(actor);
                    EffectsManager.Explosion(actor.Position, 10);
                }
                else if (actor is IDamageable)
                {
                    (actor as IDamageable).Damage(1000, DamageType.InstantDeath);
                }
            }

            Bomber.DropBombs = false;
        }

        /// <summary>
        /// Places bomber index at its start entry shifted by the camera's X, moving along +X at
        /// BOMBER_SPEED. Example: with the camera at X=500, bomber 0 starts at X=360.
        /// </summary>
        private void start_bomber(int index, string model)
        {
            FirstPersonCamera camera = Gamestates.Global.Camera;
            Vector3 start = bomber_starts[index];
            start.X += camera.Position.X;
            Bomber bomber = new Bomber(model, this);
            bomber.Position = start;
            bomber.Velocity = new Vector3(BOMBER_SPEED, 0, 0);
            bomber.Scale = bomberScale;
            bombers.Add(bomber);
        }

        /// <summary>
        /// Turns the player and each living soldier to yaw PiOver2 with the walk animation. Dead
        /// soldiers are gathered first and removed after the loop, because runList cannot change
        /// while foreach enumerates it.
        /// </summary>
        private void start_running()
        {
            List<Actor> toRemove = new List<Actor>();
            foreach (Actor actor in runList)
            {
                if (actor is Soldier)
                {
                    Soldier sol = actor as Soldier;

                    if (sol.State != SoldierState.Dead)
                    {
                        actor.ChangeAnimation("walk");
                        actor.Yaw = MathHelper.PiOver2;
                    }
                    else
                    {
                        toRemove.Add(sol);
                    }
                }
                else
                {
                    actor.ChangeAnimation("walk");
                    actor.Yaw = MathHelper.PiOver2;
                }
            }

            foreach (Actor actor in toRemove)
            {
                runList.Remove(actor);
            }

            // From here on, bombers_attacking moves every actor in runList on each update.
            running = true;
        }

        /// <summary>
        /// Computes the player's grade from the par time and the number of soldiers lost.
        /// </summary>
        /// <returns>The grade earned on this level.</returns>
        private Gamestates.Grade compute_grade()
        {
            // quick calcs
            int points = 100;

            // You didn't make the par time, no bonus.
            if (Gamestates.Global.TimeLeft <
                TimeSpan.FromSeconds(Gamestates.Global.CurrentScene.ParTime))
                points -= 11;

            // You lost soldiers
            points -= 11 * soldiersToKill;
            // Compute Grade
            Gamestates.Grade grade;
            // Examples: par met with no losses keeps 100, an A; par met with one loss gives 89, a
            // B; par missed with two losses gives 100 - 11 - 22 = 67, a D.
            if (points >= 90)
                grade = Gamestates.Grade.A;
            else if (points >= 80)
                grade = Gamestates.Grade.B;
            else if (points >= 70)
                grade = Gamestates.Grade.C;
            else if (points >= 60)
                grade = Gamestates.Grade.D;
            else
                grade = Gamestates.Grade.F;

            return grade;
        }

        #endregion

        #region Update & Draw

        /// <summary>
        /// Updates physics and the bombers, and launches the next level once faded out.
        /// </summary>
        /// <param name="gameTime">Engine's GameTime.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Guarded because only the bomber path of the constructor assigns PhysicsManager.
            if (this.PhysicsManager != null)
            {
                this.PhysicsManager.Update(gameTime);
            }

            switch (state)
            {
                case State.FadingOut:
                    // Starting from 1 and dropping 0.015 per update, the fade reaches zero after
                    // about 67 updates.
                    fadePercent -= 0.015f;
                    if (fadePercent <= 0)
                    {
                        // we're done.
                        if (reset)
                        {
                            // When retry set reset, the same level reloads with a fade; otherwise
                            // the scene's own next level and transition are used.
                            Gamestates.Global.LaunchLevel(Gamestates.Global.CurrentScene.Filename, Level.TransitionType.Fade);
                        }
                        else
                        {
                            Gamestates.Global.LaunchLevel(Gamestates.Global.CurrentScene.NextLevel, Gamestates.Global.CurrentScene.Transition);
                        }
                    }
                    break;
                case State.BomberAttacking:
                    bombers_attacking(gameTime);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Draws this state to the screen.
        /// </summary>
        /// <param name="gameTime">Engine's GameTime.</param>
        public override void Draw(GameTime gameTime)
        {
            // begin_fade and finish_fade bracket all of this state's drawing while it fades.
            if (state == State.FadingOut)
            {
                // fade to black
                this.begin_fade();
            }

            base.Draw(gameTime);

            if (state == State.BomberAttacking)
            {
                // Bombers are drawn only during the attack. bomber_attack_finished empties the
                // list, so after that this loop draws nothing.
                for (int i = 0; i < bombers.Count; i++)
                {
                    bombers[i].Draw(gameTime);
                }

                this.DrawSprites();
            }

            this.EffectsManager.Draw(gameTime, BaseGame.GraphicsManager.SpriteBatch);
            this.SpritePlayer.Draw(this.SpriteManager);
            this.DrawSprites();

            if (state == State.FadingOut)
            { // if state != BomberAttack then we're fading, cleanup
                this.finish_fade();
            }
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Chosen from the tally. The next FadingOut pass reloads the current level.
        /// </summary>
        private void retry()
        {
            state = State.FadingOut;
            reset = true;
        }

        /// <summary>
        /// Saves the computed grade, unlocks the next level unless it is "NULL", and carries the
        /// soldier count forward. It then fades out for a Fade transition, or launches the next
        /// level at once for any other transition.
        /// </summary>
        private void accept()
        {

            ScoreManager.ScoreInfo scoreInfo = Game1.ScoreManager.GetScoreInfo(Gamestates.Global.CurrentScene.Filename);
            scoreInfo.Grade = grade;

            if (Gamestates.Global.CurrentScene.NextLevel != "NULL")
            {
                ScoreManager.ScoreInfo nextInfo = Game1.ScoreManager.GetScoreInfo(Gamestates.Global.CurrentScene.NextLevel);
                nextInfo.Unlocked = true;
            }

            Game1.PropagateSoldierCount(Gamestates.Global.CurrentScene, Gamestates.Global.SoldierCount);

            if (Gamestates.Global.CurrentScene.Transition == Level.TransitionType.Fade)
            {
                state = State.FadingOut;
            }
            else
            {
                Gamestates.Global.LaunchLevel(Gamestates.Global.CurrentScene.NextLevel, Gamestates.Global.CurrentScene.Transition);
            }
        }

        public override string ToString()
        {
            return "LevelEnd";
        }

        /// <summary>
        /// Computes the grade, pushes a ScoreTally over this state and checks its choice 0.1
        /// seconds later.
        /// </summary>
        private void start_tally()
        {
            GC.Collect();
            grade = compute_grade();

            tally = new ScoreTally(grade, ScoreTally.SuppressFlags.None);
            tally.Initialize();
            BaseGame.GameStateManager.Push(tally);
            this.EventManager.ScheduleEvent(check_result, 0.1f);
        }

        /// <summary>
        /// Reads the tally's choice once: Accept and Retry act, and any other value leaves the
        /// state as it is.
        /// </summary>
        private void check_result()
        {
            if (tally.Choice == ScoreTally.UserChoice.Accept)
            {
                accept();
            }
            else if (tally.Choice == ScoreTally.UserChoice.Retry)
            {
                retry();
            }
        }

        /// <summary>
        /// Cancels the events tied to each bomber and empties the list. With soldiers left, the
        /// tally follows 2 seconds later; otherwise GameOver is pushed.
        /// </summary>
        private void bomber_attack_finished()
        {
            for (int i = 0; i < bombers.Count; i++)
            {
                EventManager.CancelAllEvents(bombers[i]);
            }
            bombers.Clear();

            if (Gamestates.Global.SoldierCount > 0)
            {
                this.EventManager.ScheduleEvent(start_tally, 2.0f);
            }
            else
            {
                BaseGame.PushState<GameOver>();
            }
        }

        /// <summary>
        /// While running, each runList actor moves 1 unit along +X per update. At 60 updates a
        /// second, that is 60 units each second.
        /// </summary>
        private void bombers_attacking(GameTime gameTime)
        {
            if (removeList.Count > 0)
            {
                removeList.Clear();
            }

            if (running)
            {
                for (int i = 0; i < runList.Count; i++)
                {
                    if (runList[i] is Soldier)
                    {
                        Soldier sol = runList[i] as Soldier;

                        if (sol.State == SoldierState.Dead)
                        {
                            removeList.Add(sol);
                        }
                    }

                    runList[i].Position += 1.0f * Vector3.Right;
                }

                for (int i = 0; i < removeList.Count; i++)
                {
                    runList.Remove(removeList[i]);
                }

                // Once no soldiers remain, the player leaves runList and stops moving, and
                // stop_player switches it to idle half a second later.
                if (Gamestates.Global.SoldierCount == 0)
                {
                    runList.Remove(Gamestates.Global.Player);
                    this.running = false;
                    this.EventManager.ScheduleEvent(stop_player, 0.5f);
                }
            }

            for (int i = 0; i < bombers.Count; i++)
            {
                bombers[i].Update(gameTime);
            }
        }

        private void stop_player()
        {
            Gamestates.Global.Player.ChangeAnimation("idle");
        }
        #endregion
    }
}
