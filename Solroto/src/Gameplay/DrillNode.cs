/*
 * Pickup that turns the player into a driller for a fixed time. When it collides with a player, it
 * attaches the player, sets Drill, plays a sound and schedules Adios after MAX_TIME. It then
 * removes itself from drawing and collision and switches the player to the walk animation. While
 * attached, OnPlayerUpdate clears horizontal velocity and calls Walk(30) on each update.
 */
using Microsoft.Xna.Framework;

using Solroto.Utility;

using Solroto.Physics;
using Solroto.Gamestates;

using Solroto.Base;

namespace Solroto.Gameplay
{
    // the drill node - lets the player drill for a limited time
    //
    public class DrillNode : Node
    {
        /// <summary>
        /// Delay handed to the event manager before Adios ends the drill.
        /// </summary>
        const float MAX_TIME = 8.0f;

        public DrillNode(string modelName, GameState gameState)
            : base(modelName, gameState, NodeType.Drill, "cannonbotDRILL")
        {
        }

        Player player;

        public override void Adios()
        {
            // The check leaves the player alone if another node has taken control before the
            // scheduled event fires.
            if (player != null && player.ControllingNode == this)
            {
                player.Drill = false;
                player.ControllingNode = null;
            }
        }

        public override void Detach(Player player)
        {
            base.Detach(player);
        }

        public override void OnPlayerUpdate(Player player)
        {
            //
            // Cancel velocity
            //
            Vector3 velocity = player.Velocity;

            // Only the X component is cleared; vertical velocity, and so falling, is kept.
            velocity.X = 0;

            player.Velocity = velocity;

            //
            // Movement
            //
            player.Walk(30);
        }

        public override void CollideWithPlayer(Player player)
        {
            this.Attach(player);

            this.player = player;
            player.Drill = true;

            // play a sound
            //
            BaseGame.SoundManager.PlaySoundOnce("drill");

            // add an event to turn it off
            Global.EventManager.ScheduleEvent(Adios, MAX_TIME);            

            // Leaving the draw and collision lists means it cannot be touched again, while the
            // scheduled Adios still holds a reference to it.
            this.gameState.RemoveDrawable(this);
            this.gameState.RemoveCollidable(this);

            // start up the drill animation
            player.ChangeAnimation("walk");
        }
    }
}
