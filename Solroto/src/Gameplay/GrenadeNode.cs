/*
 * A node that fires a sticky bomb from its position at speed 70 in the direction of Angle when the
 * player touches it. The player then plays a shoot animation and the node is removed. In the
 * Nodification state it draws the predicted arc under gravity instead.
 */
using System;
using Microsoft.Xna.Framework;

namespace Solroto.Gameplay
{
	public class GrenadeNode : Node, IRotateable
	{
		private float angle;
		private float magnitude = 70;

		public GrenadeNode(string modelName, GameState gameState)
			: base(modelName, gameState, NodeType.Grenade, "cannonbotBOMB")
		{
		}

		public override void CollideWithPlayer(Player player)
		{
			StickyBomb sb = new StickyBomb("grenadeA", gameState);

			float x = (float)Math.Cos(angle);
			float y = (float)Math.Sin(angle);

			// For example, an angle of π/4 gives (0.707, 0.707), which becomes a velocity of about
			// (49.5, 49.5, 0).
			Vector3 direction = new Vector3(x, y, 0);

			sb.Velocity = magnitude * direction;
			sb.Position = this.position;

			gameState.QuickInsert(sb);

			player.PlayAnimationOnce("shoot", true);
			gameState.QuickRemove(this);
		}

		public override void DoTransparent(GameTime gameTime)
		{
			if (gameState is Nodification)
				Solroto.Gamestates.Global.DrawArrowArc(gameState as Physics.IPhysicsManager, position, angle, magnitude, Physics.PhysicsConstants.Gravity, 6);
		}

		#region IRotatable Members

		public float Angle
		{
			get
			{
				return angle;
			}
			set
			{
				angle = value;
			}
		}

		#endregion
	}
}
