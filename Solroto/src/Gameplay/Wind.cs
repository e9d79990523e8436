/*
 * Makes a short-lived wind gust that scrolls a repeating texture across a fixed screen-space quad
 * and pushes every Enemy and Rock sideways. The constructor loads the texture and shader and
 * builds the quad. It also schedules adios so that the gust removes itself from its GameState
 * after a delay of 2. Each Update slides the texture coordinates and then calls blast, which
 * re-gathers its targets from the game state every time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Solroto.Gamestates;
using Solroto.Graphics;
using Solroto.Base;
using Solroto.Physics;
namespace Solroto.Gameplay
{
	public class Wind : IDrawable, IUpdateable, IGameObject
	{
		const float width = 1f;
		const float height = 1f;

		GameState gameState;
		IList<Enemy> enemies;
		IList<Rock> rocks;

		/// <summary>
		/// Only the cosine of the constructor's angle is kept, so it ranges from -1 to 1 and sets
		/// both scroll and push direction: angle 0 gives 1, angle π gives -1, and π/2 gives about
		/// 0, so there is almost no effect.
		/// </summary>
		readonly float dir;
		Texture2D wind;
		ShaderEffect effect;

		/// <summary>
		/// Six vertices form two triangles covering -1 to 1 in X and Y; positions are set once,
		/// texture coordinates on every Update.
		/// </summary>
		VertexPositionTexture[] verts;

		VertexDeclaration vertexDecl;
		~Wind()
		{
			vertexDecl.Dispose();
		}

		Vector2 origin = new Vector2(-4f , -4f);

		public Wind( GameState gameState , float angle )
		{
			this.gameState = gameState;
			dir = (float) System.Math.Cos(angle);
			wind = BaseGame.AssetManager.GetTexture("wind_repeat_X");
			effect = BaseGame.AssetManager.GetShader("Wind");
			effect.Effect.Parameters["Texture"].SetValue(wind);

			Global.EventManager.ScheduleEvent( adios, 2f );

			verts = new VertexPositionTexture[6];
			verts[0].Position = new Vector3(width, height, 0);
			verts[1].Position = new Vector3(-width, height, 0);
			verts[2].Position = new Vector3(-width, -height, 0);
			verts[3].Position = new Vector3(width, height, 0);
			verts[4].Position = new Vector3(-width, -height, 0);
			verts[5].Position = new Vector3(width, -height, 0);

			vertexDecl = new VertexDeclaration( BaseGame.GraphicsManager.Device , VertexPositionTexture.VertexElements );
		}

		public void Update( GameTime gameTime )
		{
			// With dir 1, twenty updates move origin.X from -4 to -5, one full texture width,
			// because each quad spans width 1 in texture space.
			origin.X -= .05f * dir;

			verts[0].TextureCoordinate = new Vector2(origin.X + width, origin.Y);
			verts[1].TextureCoordinate = new Vector2(origin.X, origin.Y);
			verts[2].TextureCoordinate = new Vector2(origin.X, origin.Y + height);
			verts[3].TextureCoordinate = new Vector2(origin.X + width, origin.Y);
			verts[4].TextureCoordinate = new Vector2(origin.X, origin.Y + height);
			verts[5].TextureCoordinate = new Vector2(origin.X + width, origin.Y + height);		

			blast();
		}

		void adios()
		{
			gameState.QuickRemove( this );
		}

		public void Draw( GameTime gameTime )
		{
			//it's not a solid; it's a 2d image in 3d space.
		}

		public void DrawTransparent( GameTime gameTime )
		{
			effect.Effect.Begin();

			// draw the effect
			effect.Effect.CurrentTechnique.Passes[0].Begin();

			BaseGame.GraphicsManager.Device.VertexDeclaration = vertexDecl;

			// verts.Length / 3 gives 2 triangles from the six vertices.
			BaseGame.GraphicsManager.Device.DrawUserPrimitives<VertexPositionTexture>(
				PrimitiveType.TriangleList,
				verts,
				0,
				verts.Length / 3
			);

			effect.Effect.CurrentTechnique.Passes[0].End();

			effect.Effect.End();
		}

		public void DrawEffects()
		{

		}

		public GameState GameState
		{
			get { return gameState; }
			set { gameState = value; }
		}

		public string ObjectID
		{
			get { return "Wind"; }
			set { }
		}

		/// <summary>
		/// Runs on every Update, so 10 * dir is added to X velocity each frame the gust lives, not
		/// once.
		/// </summary>
		void blast()
		{
			enemies = gameState.GatherObjects<Enemy>();
			for ( int i = 0; i < enemies.Count; i++ )
			{
				IVelocity thing = enemies[i];
				if ( thing != null )
				{
					Vector3 velocity = thing.Velocity;
					velocity.X += 10.0f * dir;
					thing.Velocity = velocity;
				}
			}
			rocks = gameState.GatherObjects<Rock>();
			for ( int i = 0; i < rocks.Count; i++ )
			{
				IVelocity thing = rocks[i];
				if ( thing != null )
				{
					Vector3 velocity = thing.Velocity;
					velocity.X += 10.0f * dir;
					thing.Velocity = velocity;
				}
			}
		}
	}
}
