/*
 * A node that dashes the player sideways. In the Nodification state it draws a dotted guide line
 * along x that ends in an arrow, and it stops drawing early at the first collision. When the
 * player touches it, it launches the player at SPEED with gravity off and ghost on, then removes
 * itself from drawing and collision. It schedules Adios for MAX_TIME later, and Adios, like
 * Detach, puts the player's gravity and state back.
 */
using System;
using Microsoft.Xna.Framework;
using Solroto.Graphics;
using Solroto.Gamestates;
using Solroto.Base;
using Solroto.Physics;
using Math = System.Math;

namespace Solroto.Gameplay
{
	public class DashNode : Node, IRotateable
	{
		const float MAX_TIME = 0.5f;
		const int NUM_POINTS = 8;
		const float DELTA = 12.5f;
		const float SPEED = 200.0f;

		Player player;
		/// <summary>
		/// saved holds the player's gravity from CollideWithPlayer until Adios or Detach restores
		/// it.
		/// </summary>
		float saved, angle;

		public DashNode(string modelName, GameState gameState) :
			base(modelName, gameState, NodeType.Dash, "cannonbotDASH")
		{
		}

		public override void DoTransparent(GameTime gameTime)
		{
			if (gameState is Nodification)
			{
				Matrix world = Matrix.CreateTranslation(position);
				world = Matrix.CreateRotationZ(MathHelper.ToRadians(-90)) * world;
				world = Matrix.CreateScale(scale) * world;

				float x = (float)Math.Cos(angle);
				// Angle is only ever 0 or Pi, so the cosine is ±1 and each step is ±12.5 units.
				float xChange = x * DELTA;

				// draw projection line arrows after the scene
				float oldX = world.Translation.X;
				world.Translation += new Vector3(xChange, 0, 0);

				BaseModel arrow = BaseGame.AssetManager.GetModel("arrow");
				BaseModel point = (StaticModel)BaseGame.AssetManager.GetModel("linePoint");
				
				for (int i = 0; i < NUM_POINTS; ++i)
				{
					// Each segment from the previous x to the current x is tested. On a hit the
					// method returns, so neither the remaining points nor the arrow are drawn.
					if (Global.CheckCollisions_Trajectory(oldX, world.Translation.Y, world.Translation.X, world.Translation.Y, gameState as IPhysicsManager))
						return;
					
					// Steps 0 to 6 draw seven points. Step 7 draws the arrow 8 × 12.5 = 100 units
					// out.
					if (i != NUM_POINTS - 1)
					{
						point.Render(world);

						oldX = world.Translation.X;
						world.Translation += new Vector3(xChange, 0, 0);
					}
					else
					{
						arrow.Render(world);
					}
				}
			}
		}

		#region Node Members

		public override void CollideWithPlayer(Player player)
		{
			Attach(player);

			this.player = player;
			
			float x = (float)Math.Cos(angle);
			Vector3 direction = new Vector3(x, 0, 0);

			if (x >= 0.0f)
				player.Yaw = MathHelper.ToRadians(90);
			else
				player.Yaw = MathHelper.ToRadians(-90);

			player.Velocity = SPEED * direction;

			player.Position = this.position;
			// Gravity is saved before it is zeroed so that Adios or Detach can restore it.
			saved = player.Gravity;
			player.ChangeAnimation("boostup");
			player.Gravity = 0;
			player.EnableGhost = true;
			// At 200 units per second for 0.5 s, the player travels 100 units, which is where the
			// guide arrow is drawn.
			gameState.EventManager.ScheduleEvent(new TimerCallback(Adios), MAX_TIME);
			gameState.RemoveDrawable(this);
			gameState.RemoveCollidable(this);
			BaseGame.SoundManager.PlaySoundOnce("dash");
		}

		public override void Adios()
		{
			base.Adios();
			
			// Detach may have cleared player already, and then nothing is restored twice.
			if (player != null)
			{
				player.EnableGhost = false;
				player.Velocity = Vector3.Zero;
				player.Gravity = saved;
				player.ChangeAnimation("idle");
				player = null;
			}
		}

		public override void Detach(Player player)
		{
			player.EnableGhost = false;
			player.Gravity = saved;
			this.player = null;
			
			base.Detach(player);
		}
		#endregion

		#region IRotatable Members

		public float Angle
		{
			get
			{
				return angle;
			}
			set
			{
				// The new value only gives a direction compared with the current one. Any decrease
				// sets Pi (dash left) and anything else sets 0 (dash right). For example, setting
				// 0.1 while the angle is Pi still gives Pi.
				if (value - angle < 0)
					angle = MathHelper.Pi;
				else
					angle = 0;
			}
		}

		#endregion
	}
}
