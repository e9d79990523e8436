/*
 * Abstract base for cameras: subclasses supply the view matrix, and Sensitivity (1 by default) is
 * a multiplier that subclasses such as FirstPersonCamera apply to movement and turning.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Solroto
{
    public abstract class Camera
    {
        public abstract Matrix ViewMatrix { get; }

        public float Sensitivity
        {
            get { return sensitivity_; }
            set { sensitivity_ = value; }
        }

        protected float sensitivity_ = 1.0f;
    }
}
