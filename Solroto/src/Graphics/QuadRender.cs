/*
 * Draws a single quad as two indexed triangles from a reusable four-vertex array. Each Draw call
 * rewrites the corner positions, while the texture coordinates stay fixed. The parameterless
 * overload spans (-1, -1) to (1, 1).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
	public class QuadRender : IDisposable
	{
		VertexDeclaration vertexDecl;
		VertexPositionTexture[] verts;
		short[] ib;
		GraphicsDevice device;

		~QuadRender()
		{
			Dispose();
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Only the vertex declaration holds a device resource to release.
			vertexDecl.Dispose();
		}

		#endregion

		public QuadRender(GraphicsDevice device)
		{
			this.device = device;

			vertexDecl = new VertexDeclaration(device, VertexPositionTexture.VertexElements);

			verts = new VertexPositionTexture[4];
			verts[0] = new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(1, 1));
			verts[1] = new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(0, 1));
			verts[2] = new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(0, 0));
			verts[3] = new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(1, 0));

			// The two triangles 0-1-2 and 2-3-0 share the diagonal from vertex 0 to vertex 2.
			ib = new short[6] { 0, 1, 2, 2, 3, 0 };
		}

		public void Draw()
		{
			Draw(-Vector2.One, Vector2.One);
		}

		public void Draw(Vector2 v1, Vector2 v2)
		{
			device.VertexDeclaration = vertexDecl;

			// With the default corners, vertex 0 is at (1, -1) with UV (1, 1) and vertex 2 is at
			// (-1, 1) with UV (0, 0), so texture v grows as y decreases.
			verts[0].Position.X = v2.X;
			verts[0].Position.Y = v1.Y;

			verts[1].Position.X = v1.X;
			verts[1].Position.Y = v1.Y;

			verts[2].Position.X = v1.X;
			verts[2].Position.Y = v2.Y;

			verts[3].Position.X = v2.X;
			verts[3].Position.Y = v2.Y;

			device.DrawUserIndexedPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList,
				verts, 0, 4, ib, 0, 2);
		}
	}
}
