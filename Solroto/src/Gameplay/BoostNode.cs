using Microsoft.Xna.Framework;
using Solroto.Base;

namespace Solroto.Gameplay
{
	/// <summary>
	/// Pickup that boosts the player upwards for half a second, thrusters on.
	/// </summary>
	public class BoostNode : Node
	{
		const float MAX_TIME = 0.5f;
		const float SPEED = 100.0f;

		Player player;
		string saved;

		public BoostNode(string modelName, GameState gameState)
			: base(modelName, gameState, NodeType.Boost, null)
		{
		}

		public override void CollideWithPlayer(Player player)
		{
			this.player = player;
			Vector3 velocity = player.Velocity;
			velocity.Y = SPEED;
			player.Velocity = velocity;
			// The player emits thruster smoke while this clip plays.
			saved = player.CurrentAnimation();
			player.ChangeAnimation("boostup");
			gameState.EventManager.ScheduleEvent(new TimerCallback(Adios), MAX_TIME);
			gameState.RemoveDrawable(this);
			gameState.RemoveCollidable(this);
		}

		public override void Adios()
		{
			base.Adios();
			if (player != null)
			{
				player.ChangeAnimation(saved);
				player = null;
			}
		}
	}
}
