/*
 * Wraps a model that has no skinning. The constructor computes the absolute bone transforms once
 * and gathers the bounds. Render sets the shared World parameter, then draws every mesh only when
 * the transformed bounding sphere meets the view frustum; otherwise it adds the meshes to the
 * culled count, which the game resets each frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics {
    /// <summary>
    /// A model with no skinning, drawn with its own bone transforms.
    /// </summary>
    public class StaticModel : BaseModel {
        public StaticModel(Model xnaModel, String name)
            : base(xnaModel, name) {
            boneTransforms = new Matrix[xnaModel.Bones.Count];
            xnaModel.CopyAbsoluteBoneTransformsTo(boneTransforms);
            // The sphere merges the meshes' spheres; the box comes from the Tag's extra data.
            boundingSphere = xnaModel.Meshes[0].BoundingSphere;
            for (int i = 1; i < xnaModel.Meshes.Count; i++)
                boundingSphere = BoundingSphere.CreateMerged(boundingSphere, xnaModel.Meshes[i].BoundingSphere);
            // The Tag must be ExtraData, as ExtraDataReader builds it. With any other Tag, or
            // none, the cast gives null and reading boundingBox throws.
            boundingBox = (xnaModel.Tag as ExtraData).boundingBox;
        }

        protected StaticModel(StaticModel thing)
            : base(thing) {
        }

        public override object Clone() {
            return new StaticModel(this);
        }

        public override void Render(Matrix? worldTransform) {
            Matrix modelTransform = worldTransform ?? Matrix.Identity;
            BaseGame.GraphicsManager.SharedEffectParameters["World"].SetValue(modelTransform);
            if (BaseGame.GraphicsManager.Frustum.Intersects(boundingSphere.Transform(modelTransform))) {
                for (int mm = 0; mm < xnaModel.Meshes.Count; mm++)
                    xnaModel.Meshes[mm].Draw();
            } else {
                BaseGame.Stats.CulledMeshes += xnaModel.Meshes.Count;
            }
        }
    }
}
