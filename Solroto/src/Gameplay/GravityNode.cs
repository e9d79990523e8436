/*
 * On contact it inverts the sign of the player's gravity and hides itself from drawing and
 * collision; Adios, scheduled half a second later, puts the saved gravity back.
 */
using Solroto.Base;

namespace Solroto.Gameplay
{
	/// <summary>
	/// Pickup that turns the player's gravity upside down for half a second.
	/// </summary>
	public class GravityNode : Node
	{
		const float MAX_TIME = 0.5f;

		Player player;
		float saved;

		public GravityNode(string modelName, GameState gameState)
			: base(modelName, gameState, NodeType.Gravity, null)
		{
		}

		public override void CollideWithPlayer(Player player)
		{
			this.player = player;
			saved = player.Gravity;
			player.Gravity = -saved;
			gameState.EventManager.ScheduleEvent(new TimerCallback(Adios), MAX_TIME);
			gameState.RemoveDrawable(this);
			gameState.RemoveCollidable(this);
		}

		public override void Adios()
		{
			base.Adios();
			// Clearing player means a second Adios leaves gravity alone.
			if (player != null)
			{
				player.Gravity = saved;
				player = null;
			}
		}
	}
}
