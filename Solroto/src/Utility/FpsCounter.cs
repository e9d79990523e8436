/*
 * A game component that measures frames per second over batches of 12 drawn frames, adding up the
 * real elapsed time on each Draw. Fps holds the latest batch result, and is 0 before the first
 * batch completes.
 */
using System;
using Microsoft.Xna.Framework;

namespace Solroto.Utility
{
    
    public class FpsCounter : DrawableGameComponent
    {
        TimeSpan elapsedTime;
        int elapsedFrames;
        float fps;

        public FpsCounter(Game game) : base(game)
        {
            
        }
        
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            elapsedTime += gameTime.ElapsedRealTime;
            elapsedFrames++;
            if (elapsedFrames == 12)
            {
                // Example: 12 frames over 0.2 seconds gives 60.
                fps = elapsedFrames / (float)elapsedTime.TotalSeconds;
                elapsedFrames = 0;
                elapsedTime = TimeSpan.Zero;
            }
        }

        public float Fps
        {
            get { return fps; }
        }
    }
}
