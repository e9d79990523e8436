using System;
using System.Collections.Generic;

using System.Linq;

using Microsoft.Xna.Framework;

namespace Solroto
{
    //
    // Class to control the playback of an animation.
    //
    public class AnimationPlayer
    {
        /// <summary>
        /// Both blend times are 0.15 s.
        /// </summary>
        public const float QuickBlendTime = 0.15f;
        public const float NormalBlendTime = 0.15f;

        //
        // Enumeration describing the animation playback mode.
        //
        public enum PlaybackMode
        {
            Loop,                   // animation playback loops to the start each time it reaches the end
            PlayOnceAndFreeze,      // animation playback stops at the final frame

            // when this mode is used, the animation player switches
            // back to the last animation after the play
            PlayOnceAndResume,      // animation playback stops at the final frame and then, uses a short blend to switch back to previous animation
        }

        public enum AnimState
        {
            Normal,
            Blending,
            Stopped,
        }

        private AnimationClip currentClipValue;
        private TimeSpan currentTimeValue;
        private int currentKeyframe;

        PlaybackMode mode;
        AnimationClip lastClip;

        Matrix[] boneTransforms;
        Matrix[] worldTransforms;
        Matrix[] skinTransforms;

        AnimState state;

        AnimationClip blendClip;
        TimeSpan currentBlendTime;
        TimeSpan maxBlendTime;
        int currentBlendKeyframe;
        Matrix[] blendBoneTransforms;
        
        //
        // Constructs a new animation player.
        //
        public AnimationPlayer(SkinningData skinningData)
        {
            skinningDataValue = skinningData;

            boneTransforms = new Matrix[skinningData.BindPose.Count];
            worldTransforms = new Matrix[skinningData.BindPose.Count];
            skinTransforms = new Matrix[skinningData.BindPose.Count];

            blendBoneTransforms = new Matrix[skinningData.BindPose.Count];
        }

        //
        // Starts decoding the specified animation clip.
        //
        public void StartClip(AnimationClip clip, bool blend, float blendTime, PlaybackMode mode)
        {
            // Restarting the running clip is a no-op, even when another mode is asked for.
            if (clip == currentClipValue)
            {
                return;
            }

            // if we are about to blend into an animation we are already blending too, we can 
            // simply ignore this blend
            // Note: scenarios like "blend towards A, B, A", cannot be detected by this method
            //
            if (blend && blendClip == clip)
            {
                return;
            }

            this.mode = mode;
            // The clip to resume is captured before the blend variables change; during a blend the
            // pending target counts as the previous clip.
            if (mode == PlaybackMode.PlayOnceAndResume)
            {
                if (state == AnimState.Blending)
                {
                    lastClip = blendClip;
                }
                else
                {
                    lastClip = currentClipValue;
                }
            }

            if (blend)
            {
                maxBlendTime = TimeSpan.FromSeconds(blendTime);

                // setup blending variables
                blendClip = clip;
                state = AnimState.Blending;
                currentBlendKeyframe = 0;
                currentBlendTime = TimeSpan.Zero;
                // The target pose starts from the bind pose until the new clip's keyframes fill it
                // in.
                skinningDataValue.BindPose.CopyTo(blendBoneTransforms, 0);
            }
            else
            {
                state = AnimState.Normal;
                currentClipValue = clip;
                currentTimeValue = TimeSpan.Zero;
                currentKeyframe = 0;
                skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            }
        }

        public AnimState State
        {
            get
            {
                return state;
            }
        }

        //
        // Advances the current animation position.
        //
        public void Update(TimeSpan time, bool relativeToCurrentTime,
            Matrix rootTransform)
        {
            // A player whose model had no clip to start has nothing to advance.
            if (state != AnimState.Stopped && currentClipValue != null)
            {
                UpdateBoneTransforms(time, relativeToCurrentTime);

                if (state == AnimState.Blending)
                {
                    UpdateBlending(time);
                }

                UpdateWorldTransforms(rootTransform);
                UpdateSkinTransforms();

                // mode management
                // switch back to the last animation when the current one is close to ending
                // 
                if (mode == PlaybackMode.PlayOnceAndResume)
                {
                    // A blend back to lastClip starts once no more than maxBlendTime remains;
                    // StartClip's guards stop it from restarting every frame.
                    TimeSpan remainingTime = currentClipValue.Duration - currentTimeValue;
                    
                    // start the blend when only a little time is remaining - however early enough so that we
                    // can carry it out properly (hence maxBlendTime)
                    
                    if (remainingTime <= maxBlendTime)
                    {
                        // the only thing really important here is the loop mode and that the blending gets activated...
                        StartClip(lastClip, true, NormalBlendTime, PlaybackMode.Loop);
                    }
                }
            }
        }

        private void UpdateBlending(TimeSpan time)
        {
            // When the blend finishes, the target clip takes over at the time it had reached, so
            // its playback carries on without a jump.
            if (currentBlendTime + time >= maxBlendTime)
            {
                // finish the blend
                currentKeyframe = currentBlendKeyframe;
                currentClipValue = blendClip;
                currentTimeValue = currentBlendTime;

                state = AnimState.Normal;
                blendClip = null;
                blendBoneTransforms.CopyTo(boneTransforms, 0);
            }
            else
            {
                currentBlendTime += time;

                //
                // Read keyframe matrices from the new clip that we are transitioning to. Speed things
                // up to take less time when we are transitioning between animations.  Since the
                // last pose of the original clip is the same as the first pose of the new clip, we
                // keep the animation seamless.  There is also the issue of two animations affecting
                // the same bone at the same time, e.g. we don't want to eval A, B, A because this
                // confuses the algorithm a bit
                //
                IList<Keyframe> keyframes = blendClip.Keyframes;
                while (currentBlendKeyframe < keyframes.Count)
                {
                    Keyframe keyframe = keyframes[currentBlendKeyframe];

                    // Stop when we've read up to the current time position.
                    if (keyframe.Time > currentBlendTime)
                        break;

                    // Use this keyframe.
                    blendBoneTransforms[keyframe.Bone] = keyframe.Transform;

                    currentBlendKeyframe++;
                }

                // blend nicely
                float blendFactor = (float)currentBlendTime.TotalMilliseconds / (float)maxBlendTime.TotalMilliseconds;
                for (int i = 0 ; i < boneTransforms.Length ; i++)
                {                    
                    Matrix.Lerp(ref boneTransforms[i], ref blendBoneTransforms[i], blendFactor, out boneTransforms[i]);                    
                }
            }
        }

        //
        // Helper used by the Update method to refresh the BoneTransforms data.
        //
        public void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            if (relativeToCurrentTime)
            {
                // Freeze mode stops at the end and does not update the bones for that frame; other
                // modes, and the old clip while a freeze clip blends in, wrap the time with
                // repeated subtraction, which would never end for a zero-length clip.
                time += currentTimeValue;

                // If we reached the end, loop back to the start.
                if (mode == PlaybackMode.PlayOnceAndFreeze && state != AnimState.Blending)
                {
                    if (time >= currentClipValue.Duration)
                    {
                        state = AnimState.Stopped;
                        return;
                    }
                }
                else
                {
                    while (time >= currentClipValue.Duration)
                        time -= currentClipValue.Duration;
                }
            }

            // Keyframes are read forward only, so going back in time restarts from the bind pose
            // and keyframe zero.
            if (time < currentTimeValue)
            {
                currentKeyframe = 0;
                skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            }

            currentTimeValue = time;

            //
            // Read keyframe matrices.
            //
            IList<Keyframe> keyframes = currentClipValue.Keyframes;
            while (currentKeyframe < keyframes.Count)
            {
                Keyframe keyframe = keyframes[currentKeyframe];

                // Stop when we've read up to the current time position.
                if (keyframe.Time > currentTimeValue)
                    break;

                // Use this keyframe.
                boneTransforms[keyframe.Bone] = keyframe.Transform;

                currentKeyframe++;
            }
        }

        //
        // Helper used by the Update method to refresh the WorldTransforms data.
        //
        public void UpdateWorldTransforms(Matrix rootTransform)
        {
            // Root bone.
            worldTransforms[0] = boneTransforms[0] * rootTransform;

            // Child bones.
            for (int bone = 1; bone < worldTransforms.Length; bone++)
            {
                int parentBone = skinningDataValue.SkeletonHierarchy[bone];

                worldTransforms[bone] = boneTransforms[bone] * worldTransforms[parentBone];
            }
        }

        //
        // Helper used by the Update method to refresh the SkinTransforms data.
        //
        public void UpdateSkinTransforms()
        {
            for (int bone = 0; bone < skinTransforms.Length; bone++)
            {
                skinTransforms[bone] = skinningDataValue.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        //
        // Gets the current bone transform matrices, relative to their parent bones.
        //
        public Matrix[] GetBoneTransforms()
        {
            return boneTransforms;
        }

        //
        // Gets the current bone transform matrices, in absolute format.
        //
        public Matrix[] WorldTransforms
        {
            get { return worldTransforms; }
        }

        //
        // Gets the current bone transform matrices,
        // relative to the skinning bind pose.
        //
        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }

        //
        // Gets the clip currently being decoded.
        //
        public AnimationClip CurrentClip
        {
            get { return currentClipValue; }
        }
        //
        // Gets the current play position.
        //
        public TimeSpan CurrentTime
        {
            get { return currentTimeValue; }
        }

        public SkinningData skinningDataValue;
    }
}
