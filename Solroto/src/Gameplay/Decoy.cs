/*
 * A thrown lure that lands and then, for a limited time, draws nearby enemies toward itself. The
 * constructor schedules Adios after LIFE_TIME through the event manager. When the decoy hits a
 * Structure or Ground, it stops, removes itself from the game state's collidables and gathers the
 * enemies within 200 units. From then on each Update runs call(), which sends each gathered enemy
 * that is not dead, has a small height gap and has no Structure between it and the decoy to seek
 * the decoy's position. Adios ends the lure and returns seeking enemies to idle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Solroto.Physics;
using Math = System.Math;
using Solroto.Base;

namespace Solroto.Gameplay
{
    public class Decoy : Actor, ITransient, IPhysical
    {
        const float LIFE_TIME = 4.0f;
        Vector3 lastPosition;
        Vector3 velocity;
        /// <summary>
        /// One box is reused for every CollisionShape read; the getter refreshes it from the
        /// current BoundingBox, so the shape follows the decoy without allocating.
        /// </summary>
        private Aabb cachedBox = new Aabb();
        IList<Enemy> enemies;
        int flag;
        IPhysicsManager ipm;

        public Decoy(string modelName, GameState gameState) : base(modelName, gameState)
        {
            this.Yaw = MathHelper.ToRadians(90.0f);
            gameState.EventManager.
                ScheduleEvent(new TimerCallback(Adios), LIFE_TIME);
        }

        public bool EnableCollision
        {
            get { return true; }
            set{  }

        }

        public int Flag
        {
            get{return flag; }
            set{flag = value;}
        }

        public float Mass
        {
            get { return 1.0f; }
            set { }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public Vector3 LastPosition
        {
            get { return lastPosition; }
            set { lastPosition = value; }
        }

        public float Friction
        {
            get{return 0.0f;}

            set { }
        }

        public float Elasticity
        {
            get { return .1f; }

            set { }
        }

        public float Gravity
        {
            get { return PhysicsConstants.Gravity; }
            set { }
        }

        public Shape CollisionShape
        {
            get { cachedBox.xnaBoundingBox = BoundingBox; return cachedBox; }
        }

        public CollidableType CollidableType()
        {
            return Physics.CollidableType.None;
        }

        public void OnCollision(ICollidable thing)
        {
            if (thing is Structure || thing is Ground)
            {
                velocity = Vector3.Zero;
                gameState.RemoveCollidable(this);
                first();
            }
        }

        public void Adios()
        {
            BlinkOut();

            if (enemies == null) return;

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].AIState == Enemy.EnemyState.Seeking)
                {
                    enemies[i].AIState = Enemy.EnemyState.Idle;
                    enemies[i].ChangeAnimation("idle");
                    // Only the X component of the enemy's velocity is cleared; Y and Z are kept.
                    Vector3 toss = enemies[i].Velocity;
                    toss.X = 0;
                    enemies[i].Velocity = toss;
                }
            }
            // With the list cleared, later call() passes return at once, so no enemy is lured
            // again.
            this.enemies = null;

        }

        private void first()
        {
            // ipm is set here before enemies, and call() returns while enemies is null, so call()
            // never reads ipm before this runs.
            ipm = gameState as IPhysicsManager;
            BoundingSphere sphereAroundClipper = new BoundingSphere(position, 200.0f);
            enemies = ipm.PhysicsManager.Gather<Enemy>(sphereAroundClipper);
        }

        private void call()
        {
            if (enemies == null) return;

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].AIState != Enemy.EnemyState.Dead  && enemies[i].AIState != Enemy.EnemyState.Dead)
                {
                    // Example: with the decoy at Y 20, an enemy at Y 45 (gap 25) qualifies if no
                    // Structure lies between them, while one at Y 55 (gap 35) does not.
                    if (Math.Abs((enemies[i].Position - position).Y) < 30
                        && ipm.PhysicsManager.AnyWhatBetweenTheseTwoPoints<Structure>(
                        this.Position, enemies[i].Position, null) == null)
                    {
                        enemies[i].SeekPoint = position;
                        enemies[i].AIState = Enemy.EnemyState.Seeking;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            call();
        }
    }
}
