using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Solroto.Graphics;

namespace Solroto
{
    /// <summary>
    /// Reads a sprite sheet: its texture, then a count of frames and each frame's x, y, width and
    /// height.
    /// </summary>
    public class SpriteFrameDataReader : ContentTypeReader<SpriteFrameData>
    {
        protected override SpriteFrameData Read(ContentReader input, SpriteFrameData existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            List<SpriteFrameData.Frame> frames = new List<SpriteFrameData.Frame>();
            for (int count = input.ReadInt32(); count > 0; count--)
                frames.Add(new SpriteFrameData.Frame(new Rectangle(input.ReadInt32(), input.ReadInt32(),
                    input.ReadInt32(), input.ReadInt32())));
            return new SpriteFrameData(texture, frames);
        }
    }

    /// <summary>
    /// Reads a model's Tag: its skinning data (null for a static model), then the bounding box's
    /// corners.
    /// </summary>
    public class ExtraDataReader : ContentTypeReader<ExtraData>
    {
        protected override ExtraData Read(ContentReader input, ExtraData existingInstance)
        {
            ExtraData data = new ExtraData();
            data.skinningData = input.ReadObject<SkinningData>();
            data.boundingBox = new BoundingBox(input.ReadVector3(), input.ReadVector3());
            return data;
        }
    }

    /// <summary>
    /// Reads the clips, the bind pose, the inverse bind pose, the parent of each bone and the bone
    /// names, each list after its count.
    /// </summary>
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            for (int count = input.ReadInt32(); count > 0; count--)
            {
                AnimationClip clip = input.ReadObject<AnimationClip>();
                clips.Add(clip.Name, clip);
            }
            List<Matrix> bindPose = new List<Matrix>();
            for (int count = input.ReadInt32(); count > 0; count--)
                bindPose.Add(input.ReadMatrix());
            List<Matrix> inverseBindPose = new List<Matrix>();
            for (int count = input.ReadInt32(); count > 0; count--)
                inverseBindPose.Add(input.ReadMatrix());
            List<int> hierarchy = new List<int>();
            for (int count = input.ReadInt32(); count > 0; count--)
                hierarchy.Add(input.ReadInt32());
            Dictionary<string, int> boneMap = new Dictionary<string, int>();
            for (int count = input.ReadInt32(); count > 0; count--)
                boneMap.Add(input.ReadString(), boneMap.Count);
            return new SkinningData(clips, bindPose, inverseBindPose, hierarchy, boneMap);
        }
    }

    /// <summary>
    /// Reads a clip's name, its length in seconds, then a count of keyframes and each keyframe.
    /// </summary>
    public class AnimationClipReader : ContentTypeReader<AnimationClip>
    {
        protected override AnimationClip Read(ContentReader input, AnimationClip existingInstance)
        {
            string name = input.ReadString();
            TimeSpan duration = TimeSpan.FromSeconds(input.ReadSingle());
            List<Keyframe> keyframes = new List<Keyframe>();
            for (int count = input.ReadInt32(); count > 0; count--)
                keyframes.Add(input.ReadObject<Keyframe>());
            return new AnimationClip(duration, keyframes, name);
        }
    }

    /// <summary>
    /// Reads a keyframe's bone, its time in seconds and its transform.
    /// </summary>
    public class KeyframeReader : ContentTypeReader<Keyframe>
    {
        protected override Keyframe Read(ContentReader input, Keyframe existingInstance)
        {
            return new Keyframe(input.ReadInt32(), TimeSpan.FromSeconds(input.ReadSingle()), input.ReadMatrix());
        }
    }
}
