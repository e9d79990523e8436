/*
 * An immutable set of references handed in through the constructor and returned unchanged by the
 * getters; no checks or copies are made.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Solroto
{
    /// <summary>
    /// Animation clips, bind pose and bone layout of a skinned model.
    /// </summary>
    public class SkinningData
    {
        /// <summary>
        /// The fields are readonly references, but whoever holds the collections they point to can
        /// still change them, including callers of the getters.
        /// </summary>
        private readonly IDictionary<string, AnimationClip> animationClipsValue;
        private readonly IList<Matrix> bindPoseValue;
        private readonly IList<Matrix> inverseBindPoseValue;
        private readonly IList<int> skeletonHierarchyValue;
        private readonly IDictionary<string, int> boneMap;

        /// <summary>
        /// Arguments are stored as given, so null arguments are accepted and only show up when a
        /// caller uses the property.
        /// </summary>
        public SkinningData(IDictionary<string, AnimationClip> animationClips, IList<Matrix> bindPose,
            IList<Matrix> inverseBindPose, IList<int> skeletonHierarchy, IDictionary<string, int> boneMap)
        {
            animationClipsValue = animationClips;
            bindPoseValue = bindPose;
            inverseBindPoseValue = inverseBindPose;
            skeletonHierarchyValue = skeletonHierarchy;
            this.boneMap = boneMap;
        }

        public IDictionary<string, AnimationClip> AnimationClips
        {
            get { return animationClipsValue; }
        }

        /// <summary>
        /// Returned without copying, so adding entries changes what every holder sees.
        /// </summary>
        public IDictionary<string, int> BoneMap
        {
            get { return boneMap; }
        }

        public IList<Matrix> BindPose
        {
            get { return bindPoseValue; }
        }

        public IList<Matrix> InverseBindPose
        {
            get { return inverseBindPoseValue; }
        }

        public IList<int> SkeletonHierarchy
        {
            get { return skeletonHierarchyValue; }
        }
    }
}
