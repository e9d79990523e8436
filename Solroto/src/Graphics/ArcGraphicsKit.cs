/*
 * Keeps what is needed to draw coloured lines or triangles with the "ArcEffect" shader: a vertex
 * declaration, CPU-side arrays of coloured vertices and 16-bit indices sized at construction, and
 * the device. Callers fill Verts and Indices, call Begin with a technique name, issue their draw
 * calls, then call End. Begin selects the technique, starts the effect and its first pass, and
 * sets the vertex declaration on the device. End closes that same pass and the effect. Dispose
 * releases only the vertex declaration.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    // sort of like the vertex buffer concept in OpenGL - this class stores the 
    // data and has some rendering conveniences.
    //
    public class ArcGraphicsKit : IDisposable
    {
        VertexDeclaration vertexDecl;
        VertexPositionColor[] verts;
        short[] indices;

        ShaderEffect effect;
        GraphicsDevice device;

        ~ArcGraphicsKit()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Nulling the field after disposal makes a second call, from the finalizer after an
            // explicit Dispose, do nothing.
            if (vertexDecl != null)
            {
                vertexDecl.Dispose();
                vertexDecl = null;
            }
        }

        public void Begin(string technique)
        {
            // The technique is looked up by name, so the name must exist in the ArcEffect shader.
            effect.Effect.CurrentTechnique = effect.Effect.Techniques[technique];
            effect.Effect.Begin();

            device.VertexDeclaration = vertexDecl;

            // Only pass 0 is begun, and End closes that same pass, so each Begin must be paired
            // with one End.
            EffectPass pass = effect.Effect.CurrentTechnique.Passes[0];
            pass.Begin();                              
        }

        public void End()
        {
            EffectPass pass = effect.Effect.CurrentTechnique.Passes[0];

            pass.End();
            effect.Effect.End();
        }

        public ArcGraphicsKit(GraphicsDevice device, int numVerts, int numIndices)
        {
            this.device = device;

            effect = BaseGame.AssetManager.GetShader("ArcEffect");

            // Built once per kit for the position-and-colour layout that the vertex array uses.
            vertexDecl = new VertexDeclaration(device, VertexPositionColor.VertexElements);

            verts = new VertexPositionColor[numVerts];
            // The indices are signed 16-bit values, so they can address vertices 0 to 32767.
            indices = new short[numIndices];
        }

        public VertexDeclaration VertexDecl
        {
            get
            {
                return vertexDecl;
            }
        }

        public VertexPositionColor[] Verts
        {
            get
            {
                return verts;
            }
        }

        public short[] Indices
        {
            get
            {
                return indices;
            }
        }

        public Effect Effect
        {
            get
            {
                return effect.Effect;
            }
        }
    }
}
