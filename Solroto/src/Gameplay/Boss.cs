/*
 * A boss actor whose three-state AI flag is driven from outside by the boss fight. It dies only
 * from an EcsBeam hit while Active. Damage then switches it to Dead, plays its death animation and
 * schedules an explosion through the game state's event manager, which in turn schedules BlinkOut
 * one second later. It offers its bounding box as a collision shape but reports collidable type
 * None and ignores collisions.
 */
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Graphics;
using Solroto.Physics;

namespace Solroto.Gameplay
{
    public class Boss : Actor, ICollidable, IDamageable
    {
        public enum BossAIState
        {
            Inert,
            Active,
            Dead
        }

        /// <summary>
        /// Starts Inert. BossFight sets it Active when the intro video ends and reads Dead to
        /// detect victory.
        /// </summary>
        private BossAIState bossState;
        private int life = 1000;
        private const float BOSSA_ROCKET_DELAY = 0.25f;
        private const float BOSSB_ROCKET_DELAY = 0.30f;
        private const float BOSSC_ROCKET_DELAY = 0.425f;
        private const int BOSSA_NUM_ROCKETS = 1;
        private const int BOSSB_NUM_ROCKETS = 2;
        private const int BOSSC_NUM_ROCKETS = 3;
        private const float BOSSA_ROCKET_BASE_SPEED = 25.0f;
        private const float BOSSB_ROCKET_BASE_SPEED = 30.0f;
        private const float BOSSC_ROCKET_BASE_SPEED = 80.0f;

        public Boss(string modelName, GameState gameState)
            : base(modelName, gameState)
        {
            bossState = BossAIState.Inert;
        }

        /// <summary>
        /// Copy constructor behind Clone; it carries over the AI state and life so a clone matches
        /// its source.
        /// </summary>
        protected Boss(Boss thing) : base(thing)
        {
            this.bossState = thing.bossState;
            this.life = thing.life;
        }

        public override object Clone()
        {
            return new Boss(this);
        }

        public override string ToString()
        {
            return "Boss";
        }

        public int Life
        {
            get { return life; }
            set { life = value; }
        }

        public BossAIState BossState
        {
            get
            {
                return bossState;
            }
            set
            {
                this.bossState = value;
            }
        }

        private void explosion()
        {
            // The position is read when the explosion event fires, one update after death, not
            // when the damage landed.
            Vector3 pos = position;
            BaseGame.SoundManager.PlaySoundOnce("explosion");
            gameState.EffectsManager.BigExplosion(pos, 55.0f);
            gameState.EventManager.ScheduleEvent(BlinkOut, 1.0f);
        }

        public void Damage(int amount, DamageType type)
        {
            // The amount is ignored and Life is not touched: one EcsBeam hit while Active is
            // lethal, and other types or states do nothing. Moving to Dead at once stops a second
            // hit from replaying the death.
            if (bossState == BossAIState.Active && type == DamageType.EcsBeam)
            {
                this.bossState = BossAIState.Dead;
                PlayAnimationOnce("death", false);
                // A zero delay defers the explosion to the next EventManager.Update instead of
                // running it inside this damage call.
                gameState.EventManager.ScheduleEvent(explosion, 0f);
            }
        }

        private Aabb cachedBox = new Aabb();

        public virtual Shape CollisionShape
        {
            get
            {
                // The same Aabb instance is refreshed and returned on every access, so a caller
                // that keeps it sees it follow the boss.
                cachedBox.xnaBoundingBox = this.BoundingBox;
                return cachedBox;
            }
        }

        public bool EnableCollision
        {
            get
            {
                return true;
            }
            set { }
        }

        public CollidableType CollidableType()
        {
            return Solroto.Physics.CollidableType.None;
        }

        public void OnCollision(ICollidable thing)
        {
        }

        private bool first = true;

        private bool can_fire_rocket()
        {
            bool ok = bossState == BossAIState.Active &&
                CurrentAnimation() != "shoot";
            return ok;
        }

        private void dead_update()
        {
            
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            switch (bossState)
            {
                case BossAIState.Inert:
                    break;

                case BossAIState.Active:
                    break;

                case BossAIState.Dead:
                    dead_update();
                    break;
            }
        }
    }
}
