/*
 * The base enemy, run by a simple state machine each frame before the character update. Dead waits
 * for the death animation to stop and then blinks out. Seeking takes one step toward SeekPoint and
 * drops back to Idle, so seeking must be requested again each frame to keep going. Damage lowers
 * life only for crushing, explosive or instant-death hits. The first time life falls to zero or
 * below, it plays the death animation and removes the enemy from collision.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Solroto.Physics;
using Microsoft.Xna.Framework.Audio;

namespace Solroto.Gameplay
{
	public class Enemy : Character, IDamageable
	{
		public enum EnemyState
		{
			Patrolling,
			Idle,
			Dead,
			Seeking,
		};

		protected EnemyState state;
		protected Vector3 seekPoint;
		int life;

		public DamageType ImmuneTo { get; set; }

		/// <summary>
		/// Constructs an Enemy.
		/// </summary>
		public Enemy(string modelName, GameState gameState) :
			base(modelName, gameState)
		{
			mass = 3;
			radiusScale = .85f;
			friction = 0f;
			// New enemies start with 50 life.
			life = 50;

			seekPoint = Vector3.Zero;
			state = EnemyState.Idle;
			ImmuneTo = DamageType.Nothing;
		}

		/// <summary>
		/// Copies life, state, friction, mass and immunity. seekPoint stays at its default zero
		/// vector.
		/// </summary>
		protected Enemy(Enemy thing)
			: base(thing)
		{
			life = thing.life;
			state = thing.state;
			friction = thing.friction;
			mass = thing.mass;
			ImmuneTo = thing.ImmuneTo;
		}

		public override object Clone()
		{
			return new Enemy(this);
		}
		/// <summary>
		/// Performs logic for enemy each frame.
		/// </summary>
		public override void Update(GameTime gameTime)
		{

			// Idle and Patrolling perform no movement here; only base.Update runs for them.
			switch (state)
			{
				case EnemyState.Dead:
					Dead();
					break;
				case EnemyState.Patrolling:
					Patrol();
					break;
				case EnemyState.Seeking:
					Seek();
					break;
			}
			base.Update(gameTime);
		}

		/// <summary>
		/// Draws the enemy
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			model.SetCurrentTechnique("DefaultTechnique");

			base.Draw(gameTime);
		}

        public override void DrawEffects()
        {
        }

		void DrawFromEffect(Model model)
		{
			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (ModelMeshPart mmp in mesh.MeshParts)
				{
					BaseGame.GraphicsManager.Device.Vertices[0].SetSource(mesh.VertexBuffer,
						mmp.StreamOffset, mmp.VertexStride);

					BaseGame.GraphicsManager.Device.Indices = mesh.IndexBuffer;

					BaseGame.GraphicsManager.Device.DrawIndexedPrimitives(
						PrimitiveType.TriangleList,
						mmp.BaseVertex, 0, mmp.NumVertices,
						mmp.StartIndex, mmp.PrimitiveCount);
				}
			}
		}

		public virtual void Damage(int amount, DamageType type)
		{
			// Only one damage type can be immune. The default, Nothing, blocks nothing unless a
			// caller passes that type.
			if (type == ImmuneTo)
				return;

			// Other damage types leave life unchanged, but the death check below still runs.
			if (type == DamageType.Crushing || type == DamageType.Explosive || type == DamageType.InstantDeath)
				life -= amount;

			// Checking the state stops the death animation and collision removal from repeating on
			// later hits.
			if (life <= 0 && state != EnemyState.Dead)
			{
				state = EnemyState.Dead;
				PlayAnimationOnce("death", false);
				gameState.RemoveCollidable(this);
			}
		}

		#region Properties
		public EnemyState AIState
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		public override string ToString()
		{
			return "Enemy";
		}

		public int Life
		{
			get
			{
				return life;
			}
			set
			{
				life = value;
			}
		}

		#endregion

		void Dead()
		{
			// The enemy blinks out only after the death animation started in Damage has stopped.
			if (animationPlayer.State == AnimationPlayer.AnimState.Stopped)
				BlinkOut();
		}

		void Seek()
		{
			BoundingSphere bs = BoundingSphere;
			float compensation = 0;


			// There is a dead zone one bounding radius wide on each side. With radius 2 and x =
			// 10, a seek point beyond 12 walks right, one below 8 walks left, and anything between
			// stops.
			if (seekPoint.X > position.X + (bs.Radius + compensation))
			{
				Yaw = MathHelper.PiOver2;
				Walk(15);
			}
			else if (seekPoint.X < position.X - (bs.Radius + compensation))
			{
				Yaw = -MathHelper.PiOver2;
				Walk(15);
			}
			else
			{
				ChangeAnimation("idle");
				velocity.X = 0;
			}

			// The step is one-shot, so the next Update does nothing unless AIState is set to
			// Seeking again.
			state = EnemyState.Idle;
		}

		void Patrol()
		{
		}

		public Vector3 SeekPoint
		{
			get { return seekPoint; }
			set { seekPoint = value; }
		}

	}

}
