/*
 * Static store for state shared across a level: the player and scene, the countdown, HUD font and
 * texture, the event manager, the sprite player, and callbacks for ending and launching levels.
 * Init must run before UpdateTimer, which relies on EventManager. UpdateTimer always advances
 * scheduled events, and only counts TimeLeft down when ReallyUpdateTimer is set. It also holds
 * helpers that test a 2D segment against the physics manager, draw a projectile preview arc, spawn
 * rockets and format the timer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;


using Solroto.Physics;
using Math = System.Math;

using Solroto.Graphics;
using Solroto.Utility;
using Solroto.Audio;
using Solroto.Base;
using Solroto.Gameplay;

namespace Solroto.Gamestates
{    
    public static class Global
    {
        /// <summary>
        /// Loads the timer font and HUD texture through the asset manager and creates fresh event
        /// and sprite managers; calling it again drops any scheduled events.
        /// </summary>
        public static void Init()
        {
            // SETUP THE FONT

            ReallyUpdateTimer = true;

            TimerFont = BaseGame.AssetManager.GetFont("ActionForce_Large");

            HudTexture = BaseGame.AssetManager.GetTexture("HUD");

            EventManager = new EventManager();

            SpritePlayer = new AnimatedSpritePlayer();
        }

        public enum EndType
        {
            LostToBoss,
            HitSwitch,
            TimeUp,
            InstantDeath,
            KilledBoss,
        }

        public const int MAX_RETRIES = 4;

        public static Level CurrentScene;

        public static TimeSpan TimeLeft;
        /// <summary>
        /// Fixed screen positions for the timer and node-count text.
        /// </summary>
        public static readonly Point TIMER_POS= new Point(1040, 668);
        public static readonly Point NODE_COUNT_POS= new Point(1162, 64);
        public static Player Player;

        // this is only used for the first person camera because it sets 
        // the mouse to middle screen each frame
        //
        public static FirstPersonCamera Camera
        {
            get
            {
                // The as-cast yields null when the active camera is not a FirstPersonCamera.
                return (BaseGame.Camera as FirstPersonCamera);
            }
        }

        // look at the stage name to calculate the current star based on 
        // a convention we follow for naming stages: the letter right before
        // the first '.' gives the star, 'a' being star 1
        //
        public static int CalculateCurrentStar(string level)
        {
            // Example: "stage_c.xml" has its '.' at index 7, so index 6 is 'c' and the star is 3.
            // A name with no '.' gives index -2, and indexing with it throws.
            int index = level.IndexOf('.') - 1;
            char c = level[index];

            return (c - 'a') + 1;
        }

        public static bool ReallyUpdateTimer
        {
            get;
            set;
        }

        public delegate void LevelCallback(EndType endType);

        // this delegate is executed at the end of a level when the star
        // is complete.
        //
        public static LevelCallback LevelEndCallback = null;

        /// <summary>
        /// With no callback assigned, ending a level has no effect.
        /// </summary>
        public static void EndLevel(EndType endType)
        {
            if (LevelEndCallback != null)
            {
                LevelEndCallback(endType);
            }
        }

        /// <summary>
        /// Shared scale matrices for the dots and arrows of the trajectory preview.
        /// </summary>
        static Matrix pointScale = Matrix.CreateScale(0.001f);
        static Matrix arrowScale = Matrix.CreateScale(0.0005f);

        public static Texture2D HudTexture = null;
        public static SpriteFont TimerFont = null;

        public delegate void LaunchLevelDelegate(string level, Level.TransitionType transition);

        public static LaunchLevelDelegate LaunchLevel = null;
        /// <summary>
        /// One Segment is reused and overwritten by every query; only X and Y are set, so both
        /// endpoints keep a Z of zero.
        /// </summary>
        static Segment seg = new Segment();

        static IList<ICollidable> check_collisions_helper(float x0, float y0, float x1, float y1, IPhysicsManager ipm)
        {
            seg.start.X = x0;
            seg.start.Y = y0;
            seg.end.X = x1;
            seg.end.Y = y1;

            // The physics manager is reached through the IPhysicsManager passed in by the caller.
            IList<ICollidable> results = ipm.PhysicsManager.GetCollisions(seg);

            return results;
        }

        // check if this projectile hit a structure
        //
        public static bool CheckCollisions_Trajectory(float x0, float y0, float x1, float y1, IPhysicsManager ipm)
        {
            IList<ICollidable> results = check_collisions_helper(x0, y0, x1, y1, ipm);

            foreach (ICollidable ic in results)
            {
                // This is an exact type match, so subclasses such as WaterWing do not stop a
                // trajectory.
                if (ic.GetType() == typeof(Structure))
                {
                    return true;
                }
            }

            return false;
        }

        // check if this projectile hit a structure
        //
        public static bool CheckCollisions_Rocket(float x0, float y0, float x1, float y1, IPhysicsManager ipm)
        {
            IList<ICollidable> results = check_collisions_helper(x0, y0, x1, y1, ipm);

            foreach (ICollidable ic in results)
            {
                // Enemy is tested with is, so any subclass counts, while Structure and DeStructure
                // must match exactly.
                if (ic is Enemy)
                {
                    return true;
                }

                if (ic.GetType() == typeof(Structure) || ic.GetType() == typeof(DeStructure))
                {
                    return true;
                }
            }

            return false;
        }

        // drawn here, not in the scene
        //
        public static void DrawArrowArc(IPhysicsManager ipm, Vector3 start, 
            float angle, float velocity, float gravity, int numPoints)
        {
            BaseModel arrowModel = BaseGame.AssetManager.GetModel("arrow");
            StaticModel redSphereModel = 
                (StaticModel)BaseGame.AssetManager.GetModel("linePoint");
            
            Matrix transform = Matrix.CreateTranslation(start);
            Matrix world = Matrix.Identity;

            // Samples fall at the middle of each 0.25 s step: t = 0.125, 0.375, 0.625 and so on.
            float dt = 0.25f;
            float currTime = dt / 2.0f;

            float cosAngle = (float)Math.Cos(angle);
            float sinAngle = (float)Math.Sin(angle);

            float currX = transform.M41;
            float currY = transform.M42;

            for (int i = 0; i < numPoints; i++)
            {
                // currX and currY stay at the start point, so each sample is the closed-form
                // position x0 + v·cos·t, y0 + v·sin·t + ½·g·t², using PhysicsConstants.Gravity.
                float nextX = currX + velocity * cosAngle * currTime;
                float nextY = currY + velocity * sinAngle * currTime +
                    0.5f * PhysicsConstants.Gravity * (float)(currTime * currTime);

                // check for a collision on the line segment, abort if found
                //
                if (ipm != null)
                {
                    // transform still holds the previous sample here, so each test covers the
                    // piece from the last point to the new one, starting from the launch point.
                    float x0 = transform.M41;
                    float y0 = transform.M42;
                    float x1 = nextX;
                    float y1 = nextY;

                    // A hit stops the drawing, so the arc ends at the first structure in its path.
                    if (CheckCollisions_Trajectory(x0, y0, x1, y1, ipm)) break;
                }

                // quick and dirty
                transform.M41 = nextX;
                transform.M42 = nextY;

                // Even steps draw a dot and odd steps draw an arrow, so the markers alternate
                // along the arc.
                if ((i % 2) == 0)
                {
                    Matrix.Multiply(ref pointScale, ref transform, out world);
                    redSphereModel.Render(world);
                }
                else
                {
                    
                    float rotX = velocity * cosAngle;
                    // The arrow faces the velocity at time t, whose vertical part is v·sin + g·t.
                    float rotY = velocity * sinAngle + PhysicsConstants.Gravity * (float)(currTime);

                    float rotation = (float)Math.Atan2(rotY, rotX);

                    Matrix rot = Matrix.CreateRotationZ(rotation);

                    Matrix.Multiply(ref rot, ref transform, out world);
                    // With XNA's row-vector order the result is scale × rotation × translation, so
                    // the arrow is shrunk and turned about its own origin before it is moved to
                    // the sample point.
                    Matrix.Multiply(ref arrowScale, ref world, out world);

                    arrowModel.Render(world);
                }

                // quick and dirty
                currTime += dt;
            }
        }

        public static Rocket ShootRocket(float magnitude, Vector3 dir, GameState gameState)
        {
            Rocket rocket = new Rocket("rocketA", gameState);
            // dir is not normalised, so the launch speed is magnitude times the length of dir.
            rocket.Velocity = magnitude * dir;

            Vector3 rot = Vector3.Zero;
            rot.Z = (float)Math.Atan2(dir.Y, dir.X);

            // Subtracting π/2 makes a direction straight up (+Y) give rotation 0 and one along +X
            // give −π/2.
            rot.Z -= 1.57079633f;

            rocket.Rotation = rot;

            gameState.QuickInsert(rocket);

            BaseGame.SoundManager.PlaySoundOnce("firerocket");

            return rocket;
        }

        public static Rocket ShootRocket(float magnitude, float angle, GameState gameState) 
        {
            Rocket rocket = new Rocket("rocketA", gameState);            

            // convert "angle" into a direction vector
            //
            float cosAngle = (float)Math.Cos(angle);
            float sinAngle = (float)Math.Sin(angle);
            // Built from cos and sin, this direction has unit length, so the speed equals
            // magnitude.
            Vector3 dir = new Vector3(cosAngle, sinAngle, 0);

            rocket.Velocity = magnitude * dir;
            rocket.Rotation = new Vector3(0, 0, angle - 1.57079633f);

            gameState.QuickInsert(rocket);

            BaseGame.SoundManager.PlaySoundOnce("firerocket");

            return rocket;
        }

        public static int SoldierCount;
        public static int SoldersToKill;

        public static EventManager EventManager;

        public static void UpdateTimer(TimeSpan elapsed)
        {
            // Scheduled events advance even while ReallyUpdateTimer is false.
            EventManager.Update(elapsed);

            if (ReallyUpdateTimer)
            {
                Global.TimeLeft -= elapsed;

                if (Global.TimeLeft <= TimeSpan.Zero)
                {
                    // TimeLeft is clamped at zero, so while ReallyUpdateTimer stays true every
                    // later update calls EndLevel(TimeUp) again.
                    Global.TimeLeft = TimeSpan.Zero;
                    EndLevel(EndType.TimeUp);
                }
            }
        }

        public static string BuildTimerString(TimeSpan clock)
        {
            string currString = "";

            // Only the seconds component is used, so minutes are dropped: 65.5 s formats as
            // "05:50".
            int seconds = clock.Seconds;
            currString += (seconds / 10).ToString();
            currString += (seconds % 10).ToString() + ":";

            // Milliseconds are cut to hundredths: 12.345 s gives 34, and the full string is
            // "12:34".
            int millisecs = clock.Milliseconds / 10;

            currString += (millisecs / 10).ToString();
            currString += (millisecs % 10).ToString() + "";
            
            return currString;
        }

        public static AnimatedSpritePlayer SpritePlayer;
    }
}
