/*
 * Draws a debug axis triad at the world origin: three lines of length 10 along X in red, Y in
 * green and Z in blue, seen through the camera's current view and projection. LoadContent builds
 * the vertex declaration once. Each Draw sets it on the device and renders the lines through the
 * static lineEffect, which must already hold an effect with a worldViewProj parameter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Solroto.Graphics;
namespace Solroto
{
    public class AxisTriad : DrawableGameComponent
    {
        #region Fields
        static ShaderEffect lineEffect;
        VertexDeclaration vertexDeclaration;
        #endregion

        #region Constructor
        public AxisTriad(Game game)
            : base(game)
        {
            // A high draw order makes it draw after components with a lower DrawOrder, so it lands
            // on top of the scene.
            DrawOrder = 9999;
        }
        #endregion

        #region Overrides
        protected override void LoadContent()
        {
            base.LoadContent();
            vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColor.VertexElements);
        }

        public override void Draw(GameTime gameTime)
        {
            float pointerScale = 10;
            VertexPositionColor[] vpcs = new VertexPositionColor[6];

            Matrix world = Matrix.Identity;
            // The identity world matrix keeps the triad at the origin. View and projection are
            // read every frame, so it follows the camera.
            lineEffect.Effect.Parameters["worldViewProj"].SetValue(world * Solroto.BaseGame.GraphicsManager.View * Solroto.BaseGame.GraphicsManager.Projection);

            vpcs[0].Position = new Vector3(0f, 0f, 0f);
            vpcs[0].Color = Color.Red;
            vpcs[1].Position = new Vector3(pointerScale, 0f, 0f);
            vpcs[1].Color = Color.Red;

            vpcs[2].Position = new Vector3(0f, 0f, 0f);
            vpcs[2].Color = Color.Green;
            vpcs[3].Position = new Vector3(0f, pointerScale, 0f);
            vpcs[3].Color = Color.Green;

            vpcs[4].Position = new Vector3(0f, 0f, 0f);
            vpcs[4].Color = Color.Blue;
            vpcs[5].Position = new Vector3(0f, 0f, pointerScale);
            vpcs[5].Color = Color.Blue;

            lineEffect.Effect.Begin(SaveStateMode.SaveState);
            // The vertex declaration made once in LoadContent is handed to the device before
            // drawing.
            GraphicsDevice.VertexDeclaration = vertexDeclaration;
            // Depth testing is off so the axes show through geometry. It is switched back on
            // afterwards, whatever its earlier value was.
            GraphicsDevice.RenderState.DepthBufferEnable = false;
            foreach (EffectPass p in lineEffect.Effect.CurrentTechnique.Passes)
            {
                p.Begin();
                // LineList with a count of 3 draws vertex pairs 0-1, 2-3 and 4-5 as one line each.
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vpcs, 0, 3);
                p.End();
            }
            GraphicsDevice.RenderState.DepthBufferEnable = true;

            lineEffect.Effect.End();
        }
        #endregion
    }
}
