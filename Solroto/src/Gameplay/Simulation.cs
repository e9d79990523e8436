/*
 * Runs one playable level as a small state machine. Reset rebuilds the scene from a Level: it
 * clears all lists and managers, inserts the level's objects, trims soldiers, swaps the start
 * marker for a player and picks the opening state from the transition. Update then steps through
 * fading in or panning the camera, then a half-second freeze that pushes a Nodification state and
 * schedules the unfreeze. Normal play follows, where the timer and physics run and B restarts the
 * level. Draw wraps the normal drawing in the base fade whenever a fade state is active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Solroto.Gamestates;
using Solroto.Physics;

namespace Solroto.Gameplay {
    public class Simulation:BaseActionState {
        /// <summary>
        /// Nada is the idle state entered after a fade-out launches the next level, so that launch
        /// happens only once.
        /// </summary>
        public enum State { Nada, Freezing, UnFreezing, Normal, Panning, FadingIn, FadingOut };
        private delegate void fade_complete_delegate();
        private const int CAMERA_STEPS=100;
        private const float cameraDelta=0.01f;
        private const float FREEZE_TIME = 0.5f;
        private fade_complete_delegate fade_complete_callback;
        private Player robot;
        private State state;
        private Vector3 cameraStartPos, cameraFinalPos;
        private float scrollPercent;
        private float freezePercent;
        private Video video;
        private Level.TransitionType tt;
        private Level level;
        private TimeSpan time;
        
        public Simulation( Level level,Level.TransitionType transition) {
            // A private clone is kept so that each restart can rebuild from a fresh copy,
            // unaffected by changes made during play.
            this.level = (Level)level.Clone();
            tt = transition;
            // The remaining time on entry, restored on each restart.
            time = Global.TimeLeft;
            PhysicsManager = new PhysicsManager();
            Reset(transition,level,time);
        }

        private void Reset(Level.TransitionType transition,Level level,TimeSpan time) {
            // remove everything first
            drawableList.Clear();
            updateableList.Clear();
            things.Clear();
            PhysicsManager.Flush();
            this.Freeze = false;
            this.PhysicsManager.Freeze = false;
            Global.ReallyUpdateTimer = true;

            // Both the global and this state's sprite players and event managers are reset, so
            // cues from a previous run don't fire into this one.
            Global.SpritePlayer.Reset();
            Global.EventManager.CancelAllEvents();

            // This will reset particles and any effects that haven't fully played.
            BaseGame.EffectsManager.Reset();

            this.EventManager.CancelAllEvents();
            this.SpritePlayer.Reset();

            Global.TimeLeft = time;
            fadePercent = 0.0f;
            fade_complete_callback = null;
            IList<IGameObject> objects = level.Objects;
            this.InsertRange(objects);
            // Counts from 1, so at most SoldierCount - 1 non-violet soldiers stay: with
            // SoldierCount 3, the first two are kept and the rest are removed. Soldiers with the
            // violet model are always kept and are not counted.
            int soldiers = 1;
            foreach (Actor thing in objects) {
                if (thing is Soldier) {
                    if (thing.Model.Name != "violet") {
                        if (soldiers >= Global.SoldierCount)
                            QuickRemove(thing);
                        else
                            soldiers++;
                    }
                } else if (thing is Player) {
                    // Players stored in the level are discarded; the one in play comes from the
                    // start marker.
                    QuickRemove(thing);
                } else if (thing is StartMarker) {
                    StartMarker marker = thing as StartMarker;
                    String robot = "cannonbot";
                    this.robot = marker.StartPlayer(this,robot);
                    Global.Player=this.robot;
                    // The player is inserted so it updates and joins physics, then dropped from
                    // the drawables because normal_draw draws it separately.
                    QuickInsert(this.robot);
                    RemoveDrawable(this.robot);
                    QuickRemove(marker);
                }
            }
            switch (transition) {
                case Level.TransitionType.Fade:
                    state = State.FadingIn;
                    Global.Camera.Position = Global.CurrentScene.Camera;
                    // When the fade-in completes, the freeze starts through the event manager.
                    fade_complete_callback = delegate { 
                        EventManager.ScheduleEvent(start_freeze, 0.0f); };
                    break;
                case Level.TransitionType.Scroll:
                    state = State.Panning;
                    cameraStartPos = Global.Camera.Position;
                    cameraFinalPos = Global.CurrentScene.Camera;
                    // If the positions are equal, the pan is skipped: with scrollPercent at 1, it
                    // ends on the next update.
                    if (cameraStartPos == cameraFinalPos)
                        scrollPercent = 1.0f;
                    else
                        scrollPercent = 0.0f;
                    break;
                case Level.TransitionType.None:
                    Global.Camera.Position = Global.CurrentScene.Camera;
                    // No warpin sound plays here, unlike the other two paths into Freezing.
                    state = State.Freezing;
                    break;
            }
            // Each cue fires Time seconds after the reset, on the global event manager.
            foreach (ScriptedSprite s in Global.CurrentScene.Sprites)
                Global.EventManager.ScheduleEvent(s.Play, s.Time);
        }

        public override void Dispose() {
            base.Dispose();
        }

        public override void Initialize() {
            base.Initialize();
        }

        private void normal_draw(GameTime gameTime) {
            GraphicsDevice device = BaseGame.GraphicsManager.Device;
            // Turn on alphablending. Things in this state are always
            // opaque.
            // But the sprites will need them transparent.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaTestEnable = true;
            base.Draw(gameTime);
            // The player is hidden while a Nodification state is on top of the state stack, and so
            // is the HUD below.
            if (!(BaseGame.GameStateManager.Peek() is Nodification))
            Global.Player.Draw(gameTime);
            DrawTransparent(gameTime);
            SpritePlayer.Draw(SpriteManager);
            Global.SpritePlayer.Draw(SpriteManager);
            EffectsManager.Draw(gameTime, BaseGame.GraphicsManager.SpriteBatch);
            // The HUD and timer are also hidden during the camera pan.
            if (state != State.Panning&&!(BaseGame.GameStateManager.Peek() is Nodification)) {
                SpriteManager.EnqueueSprite(Global.HudTexture);
                SpriteManager.EnqueueText(Global.TimerFont, "TIME " + Global.BuildTimerString(Global.TimeLeft),
                    Global.TIMER_POS);
            }
            DrawSprites();
        }

        public override void Draw(GameTime gameTime) {
            // During a fade, the whole frame goes into the fade target first and is then drawn
            // with alpha fadePercent.
            bool fading = state == State.FadingIn || state == State.FadingOut;
            if (fading)
                begin_fade();
            normal_draw(gameTime);         
            if (fading)
                finish_fade();
        }

        private void start_nodification() {
            Nodification nodification = new Nodification();
            nodification.Initialize();
            BaseGame.GameStateManager.Push(nodification);
        }

        private void start_freeze() {
            state = State.Freezing;
            BaseGame.SoundManager.PlaySoundOnce("warpin");
        }

        private void unfreeze() {
            state = State.UnFreezing;
            BaseGame.SoundManager.PlaySoundOnce("warpout");
        }

        public override void Update(GameTime gameTime) {
            TimeSpan adjTimer = gameTime.ElapsedGameTime;
            Global.SpritePlayer.Update(gameTime);
            base.Update(gameTime);
            switch (state) {
                case State.FadingIn:
                    // At 0.015 per update, fadePercent goes past 1.0 on the 67th update from 0; it
                    // is then clamped and the callback runs.
                    fadePercent += DEFAULT_FADE_RATE;
                    if (fadePercent > 1.0f) {
                        fadePercent = 1.0f;
                        fade_complete_callback();
                    }
                    break;
                case State.FadingOut:
                    fadePercent -= DEFAULT_FADE_RATE;
                    // Once the screen is fully dark, the next level launches with a fade, and the
                    // idle state keeps this from running again.
                    if (fadePercent <= 0.0f) {
                        fadePercent = 0.0f;
                        Global.LaunchLevel(Global.CurrentScene.NextLevel, Level.TransitionType.Fade);
                        state = State.Nada;
                    }
                    break;
                case State.Normal:
                    // B restarts from a fresh clone with the time saved at construction; the break
                    // skips this frame's timer and physics step.
                    if (BaseGame.InputManager.DidButtonGoDown(Buttons.B)) {
                        BaseGame.SoundManager.PlaySoundOnce("Pong");
                        Reset(tt,(Level)this.level.Clone(),time);
                        break;
                    }
                    // The timer runs only in Normal and UnFreezing.
                    Global.UpdateTimer(adjTimer);
                    PhysicsManager.Update(gameTime);
                    break;
                case State.Freezing:
                    float adjDeltaF = (float)adjTimer.TotalSeconds;
                    // Dividing by FREEZE_TIME makes the ramp take half a second of game time at
                    // any frame rate: at 1/60 s a frame it adds about 0.033 and reaches 1 after 30
                    // frames.
                    freezePercent += adjDeltaF / FREEZE_TIME;
                    if (freezePercent >= 1.0f) {
                        freezePercent = 1.0f;

                        start_nodification();
                        EventManager.ScheduleEvent(unfreeze, 0.0f);
                    }
                    break;
                case State.UnFreezing:
                    Global.UpdateTimer(adjTimer);
                    float adjDeltaUF = (float)adjTimer.TotalSeconds;
                    // Ramps back down over the same half second while the timer already runs;
                    // reaching 0 enters Normal play.
                    freezePercent -= adjDeltaUF / FREEZE_TIME;
                    if (freezePercent <= 0.0f) {
                        state = State.Normal;
                        freezePercent = 0.0f;
                    }
                    break;
                case State.Panning:
                    // The step per update is fixed, so a pan lasts 100 updates whatever the
                    // distance.
                    scrollPercent += cameraDelta;
                    if (scrollPercent >= 1.0f) {
                        scrollPercent = 1.0f;
                        state = State.Freezing;
                        BaseGame.SoundManager.PlaySoundOnce("warpin");
                    }
                    // Lerping after the clamp makes the last frame land exactly on the scene
                    // camera.
                    Global.Camera.Position = Vector3.Lerp(cameraStartPos, cameraFinalPos, scrollPercent);
                    break;
            }
        }

        public override void Shutdown() {
            Dispose();
            base.Shutdown();
        }
    }
}
