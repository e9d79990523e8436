using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Solroto.Graphics;

namespace Solroto.Gameplay
{
	/// <summary>
	/// A sheet of water from the ground up to worldHeight across the level; every IHeight that is
	/// an IFloater below the surface is lifted to sit on it.
	/// </summary>
	public class Water : IDrawable, IUpdateable, IGameObject
	{
		const float HALF_WIDTH = 200f;
		const int COLUMNS = 32;
		const float WAVE_HEIGHT = 0.5f;

		public float worldHeight;
		GameState gameState;
		readonly float alpha;
		ShaderEffect effect;
		VertexPositionColor[] verts;
		VertexDeclaration vertexDecl;

		public Water(float worldHeight, GameState gameState)
			: this(worldHeight, gameState, 0.7f)
		{
		}

		public Water(float worldHeight, GameState gameState, float alpha)
		{
			this.worldHeight = worldHeight;
			this.gameState = gameState;
			this.alpha = alpha;
			effect = BaseGame.AssetManager.GetShader("Water");
			// A triangle strip: a bottom and a top vertex for each column edge.
			verts = new VertexPositionColor[2 * (COLUMNS + 1)];
			vertexDecl = new VertexDeclaration(BaseGame.GraphicsManager.Device, VertexPositionColor.VertexElements);
			update_geometry(0);
		}

		/// <summary>
		/// Moves the top edge into waves that travel with time.
		/// </summary>
		public void update_geometry(float seconds)
		{
			Color color = new Color(new Vector4(0.2f, 0.4f, 1.0f, alpha));
			for (int i = 0; i <= COLUMNS; i++)
			{
				float x = -HALF_WIDTH + i * (2 * HALF_WIDTH / COLUMNS);
				float wave = WAVE_HEIGHT * (float)Math.Sin(x * 0.1f + seconds * 2.0f);
				verts[2 * i] = new VertexPositionColor(new Vector3(x, 0, 0), color);
				verts[2 * i + 1] = new VertexPositionColor(new Vector3(x, worldHeight + wave, 0), color);
			}
		}

		public void Update(GameTime gameTime)
		{
			update_geometry((float)gameTime.TotalGameTime.TotalSeconds);
			IList<IFloater> floaters = gameState.GatherObjects<IFloater>();
			for (int i = 0; i < floaters.Count; i++)
			{
				IHeight thing = floaters[i] as IHeight;
				if (thing != null && thing.Height < worldHeight)
					thing.Height = worldHeight;
			}
		}

		public void Draw(GameTime gameTime)
		{
		}

		public void DrawTransparent(GameTime gameTime)
		{
			effect.Effect.Parameters["Alpha"].SetValue(alpha);
			effect.Effect.Begin();
			effect.Effect.CurrentTechnique.Passes[0].Begin();
			BaseGame.GraphicsManager.Device.VertexDeclaration = vertexDecl;
			BaseGame.GraphicsManager.Device.DrawUserPrimitives<VertexPositionColor>(
				PrimitiveType.TriangleStrip, verts, 0, verts.Length - 2);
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
			get { return "Water"; }
			set { }
		}
	}
}
