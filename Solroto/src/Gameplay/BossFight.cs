/*
 * Runs the boss encounter as a game state. The constructor rebuilds the object set from a level
 * with a fresh physics manager, trims the soldiers and replaces the start marker with a new
 * player. Initialize clears events and schedules the intro video half a second later. Update then
 * advances a state machine: Nada waits for the video to stop, Normal handles charging and checks
 * for loss or a dead boss, and Victory shows a score tally while detonating rockets. FadingOut
 * lowers fadePercent until it restarts or ends the level. Draw shows black, the video frame or the
 * full scene, wrapped in a fade while fading out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Solroto.Base;
using Solroto.Gamestates;
using Solroto.Graphics;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public class BossFight : BaseActionState
    {
        private VideoPlayer videoPlayer;
        private Video introVideo;

        public enum State
        {
            Nada,
            Normal,
            FadingOut,
            Failure,
            Victory,
            ForGodSakesDoNothing
        }

        /// <summary>
        /// Drives both Update and Draw; Nada covers the time before and during the intro video.
        /// </summary>
        private State state;
        private Boss boss;
        private AnimatedSprite bossPrompt;
        private ScoreTally tally;
        /// <summary>
        /// Set by retry so that the end of the fade relaunches this level instead of ending it.
        /// </summary>
        private bool reset = false;

        public BossFight(Level level)
        {
            // Get rid of the previous instance of physics manager.
            PhysicsManager = new PhysicsManager();

            // Bring everything in the level into the game state.
            List<IGameObject> load = level.Objects;
            InsertRange(load);

            int allowedSoldiers = 1;          // We need at least 1 soldier around.
            fadePercent = 1.0f;

            // Every level object is cast to Actor here, so a non-Actor object throws
            // InvalidCastException.
            foreach (Actor actor in load) {
                if (actor is Soldier) {

                    // Get rid of save user specific soldier.
                    if (! (actor.Model.Name == "violet")) {
                        // Soldiers whose model is not "violet" are kept until the counter reaches
                        // Global.SoldierCount, so SoldierCount minus one of them survive. Example:
                        // with SoldierCount 3, the first two are kept (counter 1 to 2, then 2 to
                        // 3) and the rest are removed. "violet" soldiers are always kept.
                        if (allowedSoldiers >= Global.SoldierCount) {
                            QuickRemove(actor);
                        } else {
                            allowedSoldiers++;
                        }
                    }

                } else if (actor is Player) {

                    // Get rid of the previous player character.
                    QuickRemove(actor);

                } else if (actor is StartMarker) {

                    // Get rid of the start marker and create the player according to specifications.
                    StartMarker marker = (StartMarker)actor;
                    const string model = "cannonbotACE";
                    // The player is rebuilt from the marker with a fixed model, then shrunk,
                    // lowered 5 units and turned to the marker's rotation.
                    Global.Player = marker.StartPlayer(this, model);
                    Global.Player.Scale = 0.0015f;
                    Vector3 pos = Global.Player.Position - 5.0f * Vector3.Up;
                    Global.Player.Position = pos;
                    Global.Player.Rotation = marker.Rotation;
                    QuickInsert(Global.Player);
                    // The player is inserted but taken out of the drawables and of physics. Draw
                    // therefore renders it explicitly, and the physics update never moves it.
                    RemoveDrawable(Global.Player);
                    PhysicsManager.RemoveObject(Global.Player);

                    QuickRemove(marker);
                }
            }

            // Counteract the change in camera position by the start marker

            Global.Camera.Position = level.Camera;
        }

        public override void Draw(GameTime gameTime)
        {
            // The fade wrapper applies only in FadingOut, around whichever of the three drawing
            // paths runs.
            bool fade = state == State.FadingOut;

            if (fade)
            {
                begin_fade();
            }

            // Before start_video fires, 0.5 s after Initialize, there is no video player yet and
            // the screen is cleared to black.
            if (videoPlayer == null && state == State.Nada)
            {
                BaseGame.GraphicsManager.Device.Clear(Color.Black);
            }
            else if (state == State.Nada && videoPlayer != null)
            {
                Texture2D texture = videoPlayer.GetTexture();
                SpriteManager.EnqueueSprite(texture);
                SpriteManager.DrawSprites();
            }
            else
            {
                base.Draw(gameTime);
                DrawTransparent(gameTime);
                // The player and the sprite overlays are drawn after the scene and the transparent
                // pass so they appear on top. The player must be drawn here because it was removed
                // from the drawables.
                Global.Player.draw_charge_bar(SpriteManager);
                SpritePlayer.Draw(SpriteManager);
                Global.SpritePlayer.Draw(SpriteManager);
                Global.Player.Draw(gameTime);
                EffectsManager.Draw(gameTime, BaseGame.GraphicsManager.SpriteBatch);
                SpriteManager.DrawSprites();
            }

            if (fade)
            {
                finish_fade();
            }
        }

        private void start_video()
        {
            introVideo = BaseGame.AssetManager.GetVideo("bossFight");
            videoPlayer = new VideoPlayer();
            // The video's volume follows the sound-effect volume, read once when playback starts.
            videoPlayer.Volume = BaseGame.SoundManager.SfxVolume;
            videoPlayer.Play(introVideo);
        }

        public override void Initialize()
        {
            base.Initialize();

            Global.SpritePlayer.Reset();
            // Pending events on the global manager are dropped, while the video is scheduled on
            // this state's own EventManager.
            Global.EventManager.CancelAllEvents();
            EventManager.ScheduleEvent(start_video, 0.5f);
            state = State.Nada;

            // Takes the first Boss found, so the level must contain at least one.
            boss = GatherObjects<Boss>()[0];
            boss.BossState = Boss.BossAIState.Inert;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            PhysicsManager.Update(gameTime);

            switch (state)
            {
                case State.Nada:
                    // The video is in the Stopped state once it has played through; only then does
                    // the fight start and the state become Normal.
                    if (videoPlayer != null && videoPlayer.State == MediaState.Stopped)
                    {
                        videoPlayer.Dispose();
                        videoPlayer = null;
                        init_boss_fight();
                        state = State.Normal;
                    }
                    break;

                case State.Victory:
                    IList<Rocket> rockets = GatherObjects<Rocket>();
                    // Runs on every update while in Victory. Each rocket's damage is zeroed before
                    // it detonates, so leftover rockets cannot hurt anything after the boss falls.
                    foreach (Rocket rocket in rockets)
                    {
                        rocket.Damage = 0;
                        rocket.Detonate();
                    }
                    break;

                case State.FadingOut:
                    // fadePercent starts at 1 from the constructor and drops by DEFAULT_FADE_RATE
                    // per update. It is clamped at 0 once it gets there.
                    fadePercent = fadePercent - DEFAULT_FADE_RATE;
                    if (fadePercent <= 0.0f)
                    {
                        fadePercent = 0.0f;
                        if (reset)
                        {
                            Global.LaunchLevel(Global.CurrentScene.Filename,Level.TransitionType.Fade);
                        }
                        else
                        {
                            Global.EndLevel(Global.EndType.KilledBoss);
                        }
                    }
                    break;

                case State.Normal:

                    // Charge drains by 4 on every update and each X press adds 55, so keeping it
                    // up takes repeated presses.
                    Global.Player.Charge(-4);
                    // Losing all soldiers is checked before the boss's death, so if both happen on
                    // the same update the fight is lost. Leaving Normal keeps either event from
                    // being scheduled twice.
                    if (Global.SoldierCount == 0)
                    {
                        EventManager.ScheduleEvent(failure, 2);
                        state = State.Failure;
                        boss.BossState = Boss.BossAIState.Inert;
                    }
                    else if (boss.BossState == Boss.BossAIState.Dead)
                    {
                        EventManager.ScheduleEvent(victory, 5);
                        state = State.Victory;
                    }
                    else
                    {
                        if (BaseGame.InputManager.DidButtonGoDown(Buttons.X))
                        {
                            Global.Player.Charge(55);
                            // Animations restart only when not already shooting, so repeated
                            // presses do not cut a shoot animation short.
                            if (Global.Player.CurrentAnimation() != "shoot")
                            {
                                Global.Player.PlayAnimationOnce("shoot",true);
                                BaseGame.SoundManager.PlaySoundOnce("cannonbotAceAttack");
                            }
                            if (boss.CurrentAnimation() != "shoot")
                            {
                                boss.PlayAnimationOnce("shoot", true);
                            }
                        }
                        else
                        {
                            BaseGame.InputManager.DidButtonGoDown(Buttons.A);
                        }
                    }

                    break;
            }
        }

        public override void Shutdown()
        {
            base.Shutdown();
            if (videoPlayer != null)
            {
                videoPlayer.Stop();
                videoPlayer.Dispose();
                videoPlayer = null;
            }
        }

        private void victory()
        {
            // The tally is pushed on top of this state, and check_result reads the player's choice
            // from it 0.1 s later.
            tally = new ScoreTally(Grade.BossDefeated, ScoreTally.SuppressFlags.DrawTime);
            tally.Initialize();
            BaseGame.GameStateManager.Push(tally);
            EventManager.ScheduleEvent(check_result, 0.1f);
        }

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

        private void accept()
        {
            state = State.FadingOut;
        }

        private void retry()
        {
            reset = true;
            state = State.FadingOut;
        }

        private void failure()
        {
            Global.EndLevel(Global.EndType.LostToBoss);
        }

        private void init_boss_fight()
        {
            // Zeroing velocity and removing the player from physics again keeps it fixed in place
            // for the fight.
            Global.Player.EnableEcs();
            Global.Player.Velocity = Vector3.Zero;
            PhysicsManager.RemoveObject(Global.Player);
            boss.BossState = Boss.BossAIState.Active;

            bossPrompt = new AnimatedSprite("BossPrompt_256x256");
            Point location = new Point(508, -59);
            SpritePlayer.PlaySprite("BossPrompt_256x256", location, true);
        }
    }
}
