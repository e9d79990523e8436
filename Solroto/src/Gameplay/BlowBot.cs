/*
 * An enemy that floats with zero gravity and has more friction than a base Enemy. Once damage
 * brings its life to zero or below, normal gravity is switched on and it falls.
 */
using Microsoft.Xna.Framework;
using Solroto.Physics;

namespace Solroto.Gameplay
{
	public class BlowBot : Enemy, IBlowable
	{
		public BlowBot(string modelName, GameState gameState) :
			base(modelName, gameState)
		{
			mass = 3;
			radiusScale = .85f;
			friction = 0.25f;
			this.gravity = 0;
		}

		protected BlowBot(BlowBot thing)
			: base(thing)
		{
		}

		public override void Damage(int amount, DamageType type)
		{
			base.Damage(amount, type);
			// This check runs after base.Damage, so a hit that kills switches gravity on in the
			// same call.
			if (Life <= 0)
				gravity = PhysicsConstants.Gravity;
		}

		public override object Clone()
		{
			return new BlowBot(this);
		}

		public override string ToString()
		{
			return "BlowBot";
		}
	}
}
