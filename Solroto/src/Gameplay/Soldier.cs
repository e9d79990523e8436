/*
 * Enemy soldier actor that idles, fires timed bursts, and dies through a death animation before
 * blinking out. In a Simulation state, Update schedules shoot once the idle wait runs out. During
 * a burst, Update spawns a muzzle flash at the weapon bone every FIRE_RATE, then returns to idle
 * with a new random wait. Damage checks the game state and the Global soldier counters to decide
 * whether die runs. die updates those counters, leaves the collidable set and starts the death
 * animation, and Update blinks the soldier out once it stops.
 */
using System;
using Microsoft.Xna.Framework;
using Solroto.Physics;
using Solroto.Gamestates;
using Solroto.Base;

namespace Solroto.Gameplay
{
    public class Soldier : Actor, IDamageable, ICollidable
    {
        /// <summary>
        /// The same box is returned by every CollisionShape read and refreshed from BoundingBox
        /// each time, so callers share one instance.
        /// </summary>
        private Aabb cachedBox = new Aabb();

        private int left_wrist;

        private const string SOLDIER_BONE = "SoldierRig_Weapon_MuzzleFlash";
        private const string VIOLET_BONE = "VioletRig_Weapon_MuzzleFlash";

        private static readonly TimeSpan FIRE_RATE = TimeSpan.FromSeconds(0.1f);

        public Vector3 BulletStart { get; set; }
        public Vector3 BulletEnd { get; set; }

        TimeSpan elapsed = TimeSpan.Zero;
        TimeSpan lastshot = TimeSpan.Zero;
        /// <summary>
        /// Burst length set by shoot: 1 s for the violet model, 1.2 s otherwise.
        /// </summary>
        TimeSpan shoot_time;
        TimeSpan IDLE_TIME = TimeSpan.FromSeconds(Helper.RandomBetween(0.5f, 3));

        public SoldierState State { get; private set; }

        public Soldier(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            EnableCollision = true;
            State = SoldierState.Idle;

            // Bone index of the soldier rig's muzzle-flash bone, falling back to the violet rig's
            // bone.
            left_wrist = skinningData.BoneMap.ContainsKey(SOLDIER_BONE) ?
                skinningData.BoneMap[SOLDIER_BONE] : skinningData.BoneMap[VIOLET_BONE];
        }

        protected Soldier(Soldier thing)
            : base(thing)
        {
            EnableCollision = thing.EnableCollision;
            State = thing.State;

            left_wrist = skinningData.BoneMap.ContainsKey(SOLDIER_BONE) ?
                skinningData.BoneMap[SOLDIER_BONE] : skinningData.BoneMap[VIOLET_BONE];
        }

        public override object Clone()
        {
            return new Soldier(this);
        }

        public override string ToString()
        {
            return "Soldier";
        }

        private void shoot()
        {
            State = SoldierState.Shooting;
            ChangeAnimation("shoot");
            elapsed = TimeSpan.Zero;

            if (model.Name == "violet")
            {
                BaseGame.SoundManager.PlaySoundOnce("hand_gun");
                shoot_time = TimeSpan.FromSeconds(1);
            }
            else
            {
                BaseGame.SoundManager.PlaySoundOnce("mp5");
                shoot_time = TimeSpan.FromSeconds(1.2);
            }
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            elapsed += gameTime.ElapsedGameTime;

            base.Update(gameTime);

            if(State == SoldierState.Dead && 
                animationPlayer.State == AnimationPlayer.AnimState.Stopped)
            {
                BlinkOut();
                return;
            }

            // the soldier will 'randomly' start to shoot,
            // i.e. on a timer that will expire periodically
            if (State == SoldierState.Idle &&
                gameState is Simulation &&
                elapsed >= IDLE_TIME)
            {
                // Held back until shoot restarts it, so the idle timer does not fire again while
                // the shot is still pending.
                elapsed = TimeSpan.MinValue;
                
                // The shot begins 1 to 2 seconds later. Outside a Simulation state, nothing in
                // this class moves a soldier out of Idle.
                gameState.EventManager.ScheduleEvent(
                    new TimerCallback(shoot), 
                    TimeSpan.FromSeconds(Helper.RandomBetween(1, 2)));
            }
            else if (State == SoldierState.Shooting)
            {
                lastshot += gameTime.ElapsedGameTime;

                // With FIRE_RATE at 0.1 s, a 1.2 s burst yields about twelve flashes.
                if (lastshot >= FIRE_RATE)
                {
                    // draw the muzzle flash
                    Matrix wrist = animationPlayer.WorldTransforms[left_wrist] * this.WorldMatrix;

                    Vector3 pos = wrist.Translation;

                    Vector3 muzzle = new Vector3(pos.X, pos.Y, pos.Z);

                    gameState.EffectsManager.MuzzleFlash(muzzle, 4);

                    lastshot = TimeSpan.Zero;
                }

                // go back to idle once the shooting time is over
                if (elapsed >= shoot_time)
                {
                    State = SoldierState.Idle;
                    elapsed = TimeSpan.Zero;
                    // Later idle waits range from 0.5 to 2 s, while the first wait, set at field
                    // initialisation, ranges up to 3 s.
                    IDLE_TIME = TimeSpan.FromSeconds(Helper.RandomBetween(0.5f, 2));
                    ChangeAnimation("idle");
                }
            }
        }

        private void die()
        {
            // Both counters fall together, so a kill leaves their difference unchanged.
            Global.SoldierCount--;
            Global.SoldersToKill--;

            gameState.RemoveCollidable(this);
            PlayAnimationOnce("death", false);

            if(model.Name == "violet")
                BaseGame.SoundManager.PlaySoundOnce("female_scream");
            else
                BaseGame.SoundManager.PlaySoundOnce("male_scream");
            
            State = SoldierState.Dead;
        }

        #region IDamageable

        public void Damage(int amount, DamageType type)
        {
            // Amount and type are not consulted. A boss fight kills on any hit, a simulation
            // ignores hits, and otherwise a kill needs SoldersToKill above zero.
            if (gameState is BossFight)
            {
                die();
                return;
            }
            
            if (gameState is Simulation) return;

            if (Global.SoldersToKill > 0)
            {
                if (model.Name == "violet")
                {
                    // A violet soldier dies only once SoldierCount is at most SoldersToKill. For
                    // example, with 4 soldiers and 3 to kill the hit is ignored; with 3 and 3 she
                    // dies.
                    if (Global.SoldierCount <= Global.SoldersToKill)
                    {
                        die();
                    }
                }
                else
                {
                    die();
                }
            }
        }

        public int Life // always dies
        {
            get { return 0; }
            set {}
        }

        #endregion

        #region ICollidable

        public Shape CollisionShape
        {
            get
            {
                cachedBox.xnaBoundingBox = BoundingBox;
                return cachedBox;
            }
        }
        public bool EnableCollision { get; set; }

        public CollidableType CollidableType()
        {
            return Solroto.Physics.CollidableType.None;
        }

        public void OnCollision(ICollidable thing)
        {
        }
        #endregion
    }
}
