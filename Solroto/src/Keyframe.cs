using System;
using Microsoft.Xna.Framework;

namespace Solroto
{
    /// <summary>
    /// The transform of one bone at one point in time of an AnimationClip.
    /// </summary>
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; private set; }

        public TimeSpan Time { get; private set; }

        public Matrix Transform { get; private set; }
    }
}
