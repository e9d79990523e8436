using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    /// <summary>
    /// A sprite sheet: its texture and the rectangle of each frame, in playing order.
    /// </summary>
    public class SpriteFrameData
    {
        public class Frame
        {
            public Frame(Rectangle rectangle)
            {
                Rectangle = rectangle;
            }

            public Rectangle Rectangle { get; private set; }
        }

        public SpriteFrameData(Texture2D texture, IList<Frame> frames)
        {
            Texture = texture;
            Frames = frames;
        }

        public Texture2D Texture { get; private set; }

        public IList<Frame> Frames { get; private set; }
    }
}
