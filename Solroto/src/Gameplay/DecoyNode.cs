using System;
using Microsoft.Xna.Framework;

namespace Solroto.Gameplay
{
	/// <summary>
	/// Pickup that throws a decoy bomb along an arc at the editable angle; where it lands a Decoy
	/// draws the enemies to it.
	/// </summary>
	public class DecoyNode : Node, IRotateable
	{
		private float angle;
		private float magnitude = 70;

		public DecoyNode(string modelName, GameState gameState)
			: base(modelName, gameState, NodeType.Decoy, "cannonbotBOMB")
		{
		}

		public override void CollideWithPlayer(Player player)
		{
			DecoyBomb bomb = new DecoyBomb("decoyA", gameState);
			bomb.Velocity = magnitude * new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0);
			bomb.Position = this.position;
			gameState.QuickInsert(bomb);
			player.PlayAnimationOnce("shoot", true);
			gameState.QuickRemove(this);
		}

		public override void DoTransparent(GameTime gameTime)
		{
			if (gameState is Nodification)
				Solroto.Gamestates.Global.DrawArrowArc(gameState as Physics.IPhysicsManager, position, angle, magnitude, Physics.PhysicsConstants.Gravity, 6);
		}

		public float Angle
		{
			get { return angle; }
			set { angle = value; }
		}
	}
}
