/*
 * A structure that damage can destroy: it starts with 30 life and loses life only to explosive,
 * crushing or drill damage. Once life reaches zero or below, it spawns a 16-particle explosion at
 * its position, plays an explosion sound and removes itself from the game state.
 */
using Solroto.Base;
using Solroto.Physics;
using Microsoft.Xna.Framework;

namespace Solroto.Gameplay
{
    public class DeStructure : Structure, IDamageable
    {
        int life = 30;
        public DeStructure(string modelName, GameState gameState) : base (modelName, gameState)
        {

        }
        /// <summary>
        /// The field initializer also runs here, so a clone starts at 30 life whatever the source's
        /// current life is.
        /// </summary>
        protected DeStructure(DeStructure thing)
            : base(thing)
        {

        }
        public override object Clone()
        {
            return new DeStructure(this);
        }
        public override string ToString()
        {
            return "DeStructure";
        }
        public void Damage(int amount, DamageType type)
        {
            // Already destroyed: a second hit, such as another explosion in the same frame, does
            // nothing.
            if (life <= 0)
                return;
            if (type == DamageType.Explosive || type == DamageType.Crushing || type == DamageType.Drill)
                life -= amount;
            // Starting at 30, 30 explosive damage removes it.
            if (life <= 0)
            {
                gameState.EffectsManager.Explosion(position, 16);
                BaseGame.SoundManager.PlaySoundOnce("explosion1");
                gameState.QuickRemove(this);
            }
        }
        public int Life
        {
            get { return life; }
            set { life = value; }
        }
    }
}
