/*
 * A collectible rocket pickup with an aim angle. While the game state is the Nodification state,
 * it previews the flight path as a dotted line of alternating rocket and arrow models. When the
 * player touches it, it fires a real rocket along that angle from its own position and removes
 * itself. The preview steps outward from the node in fixed increments and stops at the first step
 * that the shared rocket collision check reports as blocked, so the line ends at the first
 * obstacle.
 */
using System;
using Solroto.Graphics;
using Solroto.Gamestates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Solroto.Physics;
using Math = System.Math;

namespace Solroto.Gameplay
{
    public class RocketNode : Node, IRotateable
    {
        /// <summary>
        /// Maximum number of markers in the preview; with DELTA at 10 the line reaches at most 250
        /// units from the node.
        /// </summary>
        private const int NUM_POINTS = 25;

        private const float ROCKET_SPEED = 50.0f;
        private const float DELTA = 10f;

        private BaseModel arrow;
        private BaseModel rocket;

        private Matrix arrowScale = Matrix.CreateScale(.0005f);
        private Matrix rocketScale = Matrix.CreateScale(.001f);

        private float multiply;
        private float angle;

        public RocketNode(string modelName, GameState gameState)
            : base(modelName, gameState, NodeType.Rocket, "cannonbotROCKET")
        {
            rocket = BaseGame.AssetManager.GetModel("rocketA");
            arrow = BaseGame.AssetManager.GetModel("arrow");
        }

        
        public override void DoTransparent(GameTime gameTime)
        {
            if (gameState is Nodification)
            {
                // Rocket and arrow models alternate along the flight path
                Matrix modelM = Matrix.Identity;
                // Only the translation row of this matrix is used, as a moving point; the first
                // marker is placed one step out, at position plus (dx, dy).
                Matrix arrowPos = Matrix.CreateTranslation(position); // where the start of the line is
                
                float x = (float)Math.Cos(angle);
                float y = (float)Math.Sin(angle);

                // Step vector along the aim angle: for angle 0 it is (10, 0), and for PiOver2
                // about (0, 10).
                float dx = DELTA * x;
                float dy = DELTA * y;

                float currentX = arrowPos.M41;
                float currentY = arrowPos.M42;

                arrowPos.M41 += dx;
                arrowPos.M42 += dy;

                for (int i = 0; i < NUM_POINTS; i++)
                {
                    // Tests the segment from the previous point to the next marker, so nothing
                    // past the first blocked segment is drawn.
                    if (Global.CheckCollisions_Rocket(currentX, currentY, arrowPos.M41, arrowPos.M42, gameState as IPhysicsManager))
                        return;

                    if (i % 2 == 0)
                    {
                        // Even steps draw the rocket model rotated by the aim angle minus a
                        // quarter turn; the two multiplies apply scale, then rotation, then
                        // translation.
                        Matrix arrowRotation = Matrix.CreateRotationZ(angle - MathHelper.PiOver2);

                        Matrix.Multiply(ref arrowRotation, ref arrowPos, out modelM);
                        Matrix.Multiply(ref rocketScale, ref modelM, out modelM);
                        

                        rocket.Render(modelM);
                    }
                    else
                    {
                        Matrix arrowRotation = Matrix.CreateRotationZ(angle);

                        Matrix.Multiply(ref arrowRotation, ref arrowPos, out modelM);
                        Matrix.Multiply(ref arrowScale, ref modelM, out modelM);

                        arrow.Render(modelM);
                    }

                    currentX = arrowPos.M41;
                    currentY = arrowPos.M42;

                    arrowPos.M41 += dx;
                    arrowPos.M42 += dy;
                }
            }
        }

        public override void CollideWithPlayer(Player player)
        {
            // The new rocket starts at this node's position, and then the node removes itself from
            // the game state.
            Rocket rocket = Global.ShootRocket(ROCKET_SPEED, angle, gameState);
            rocket.Position = position;
            gameState.QuickRemove(this);
        }

        #region Properties
        
        protected override Vector3 AuxRotation
        {
            get
            {
                // Adds multiply quarter turns to the aim angle around Z; with multiply 1 and angle
                // 0 the model turns by PiOver2.
                return new Vector3(
                    0,
                    0,
                    angle + multiply * MathHelper.PiOver2);
            }
        }

        public float Angle
        {
            get { return angle; }
            set { angle = value; }
        }
        #endregion
    }
}
