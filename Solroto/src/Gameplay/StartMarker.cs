/*
 * Marks where and how the player enters a level. StartPlayer builds a Player with the given model
 * at the marker's position. Depending on StartType, the player stands idle or walks left or right
 * at WALK_SPEED. The copy constructor carries the start type over when cloning.
 */
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Graphics;

namespace Solroto.Gameplay
{
    public class StartMarker : Actor
    {
        public enum StartTypes
        {
            DoNothing,
            WalkLeft,
            WalkRight
        }
        public const float WALK_SPEED = 25.0f;

        private StartTypes startType;

        public StartMarker(string modelName, GameState gameState)
            :base(modelName, gameState)
        { }

        protected StartMarker(StartMarker thing) : base(thing)
        {
            startType = thing.startType;
        }

        public override object Clone()
        {
            return new StartMarker(this);
        }

        public Player StartPlayer(GameState gameState, string model)
        {
            // An enum value outside the three cases leaves player null, and null is returned.
            Player player = null;
            switch (startType)
            {
                case StartTypes.DoNothing:
                    player = new Player(model, gameState);
                    player.Position = position;
                    player.Velocity = Vector3.Zero;
                    player.ChangeAnimation("idle");
                    break;
                case StartTypes.WalkLeft:
                    player = new Player(model, gameState);
                    player.Position = position;
                    // Yaw must be set before Walk, because Walk builds the velocity from the
                    // facing; this order decides the walking direction.
                    player.Yaw = MathHelper.ToRadians(-90);
                    player.Walk(WALK_SPEED);
                    break;
                case StartTypes.WalkRight:
                    player = new Player(model, gameState);
                    player.Position = position;
                    player.LastPosition = position;
                    // WalkRight uses 90 degrees, the opposite yaw to WalkLeft's -90.
                    player.Yaw = MathHelper.ToRadians(90);
                    player.Walk(WALK_SPEED);
                    break;
            }
            return player;
        }

        public override string ToString()
        {
            return "Player Start";
        }

        public StartTypes StartType
        {
            set { startType = value; }
            get { return startType; }
        }
    }
}
