/*
 * Stores an animation's duration, keyframes and name, all set once by the constructor and then
 * only readable. The keyframe list is held by reference, so later changes the caller makes to that
 * list show up through Keyframes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solroto
{
    public class AnimationClip
    {
        TimeSpan durationValue;
        IList<Keyframe> keyframesValue;
        string name;

        public AnimationClip(TimeSpan duration,
            IList<Keyframe> keyframes, string name)
        {
            this.durationValue = duration;
            this.keyframesValue = keyframes;
            this.name = name;
        }

        public TimeSpan Duration
        {
            get { return durationValue; }
        }

        public IList<Keyframe> Keyframes
        {
            get { return keyframesValue; }
        }

        public String Name
        {
            get { return name; }
        }
    }
}
