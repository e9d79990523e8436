/*
 * A rock that deals crushing damage to damageable things it hits, scaled by relative speed and its
 * own mass. After enough collisions with characters, it explodes and removes itself.
 */
using System;
using Microsoft.Xna.Framework;

using Solroto.Physics;
using Math = System.Math;

namespace Solroto.Gameplay
{
	public class Rock : Lump
	{
		private int _collisionCounter;

		public Rock(string modelName, GameState gameState) :
			base(modelName, gameState)
		{
		}

		protected Rock(Rock thing)
			: base(thing)
		{
		}

		public override object Clone()
		{
			return new Rock(this);
		}

		public override string ToString()
		{
			return "Rock";
		}

		public override void OnCollision(ICollidable anything)
		{
			if (anything is Character)
			{
				// Every collision call with a character counts. The 51st triggers the explosion,
				// and the damage code below still runs on that same call.
				if (++_collisionCounter > 50)
				{
					gameState.EffectsManager.Explosion(position, 16);
					BaseGame.SoundManager.PlaySoundOnce("explosion1");
					gameState.QuickRemove(this);
				}
			}
			IPhysical thatPhys = anything as IPhysical;
			Vector3 thatLatestVelocity = (thatPhys != null) ? thatPhys.Velocity : Vector3.Zero;
			Vector3 relativeVelocity = thatLatestVelocity - this.velocity;
			float speedSq = relativeVelocity.LengthSquared();

			// A squared speed of 100 means a relative speed of 10. Anything slower does no damage.
			if (speedSq < 100)
				return;

			// Damage calculations
			IDamageable part = anything as IDamageable;
			if (part == null)
				return;

			float speed = (float)Math.Sqrt(speedSq);
			// For example, a relative speed of 12 with a mass of 3 deals 10 × 12 × 3 = 360
			// crushing damage.
			float damage = 10 * speed * mass;
			part.Damage((int)damage, DamageType.Crushing);
		}
	}
}
