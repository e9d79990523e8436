/*
 * A skinned model. The constructor takes the skinning data and bounding box from the XNA model's
 * ExtraData tag, starts the bones at the bind pose and builds the bounding volumes. Render uploads
 * the world matrix and bone palette to the shared effect parameters. It draws the meshes only if
 * the transformed bounding sphere intersects the view frustum.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics {
    public class SkinnedModel :BaseModel {
        protected SkinningData skinningData;

        public SkinnedModel(Model xnaModel, String name)
            : base(xnaModel, name) {
            ExtraData data = XnaModel.Tag as ExtraData;
            skinningData = data != null ? data.skinningData : null;
            if (skinningData == null)
                throw new ContentLoadException("There's no skinning data in this model, bro");
            // ToArray makes a fresh array, so posing this instance doesn't change the bind pose.
            boneTransforms = skinningData.BindPose.ToArray();
            this.ComputeBoundingVolumes();
        }

        protected SkinnedModel(SkinnedModel thing)
            : base(thing) {
            // The skinning data is shared with the source; only the bones are copied, by the base
            // constructor.
            skinningData = thing.skinningData;
        }

        public SkinningData SkinningData {
            get { return skinningData; }
            set { skinningData = value; }
        }

        public override object Clone() {
            return new SkinnedModel(this);
        }

        public override void Render(Matrix? worldTransform) {
            BoundingSphere bSphere=boundingSphere;
            Matrix modelTransform = Matrix.Identity;
            // A null world means identity and leaves the sphere untransformed.
            if (worldTransform != null)
                modelTransform = worldTransform.Value;
            if (worldTransform != null)
                bSphere = bSphere.Transform(modelTransform);
            // The parameters are set before the culling test, so they change even when nothing is
            // drawn.
            BaseGame.GraphicsManager.SharedEffectParameters["World"].SetValue(modelTransform);
            BaseGame.GraphicsManager.SharedEffectParameters["Bones"].SetValue(boneTransforms);
            // using frustum culling...
            if (BaseGame.GraphicsManager.Frustum.Intersects(bSphere)) {
                for (int mm = 0; mm < xnaModel.Meshes.Count; mm++)
                    xnaModel.Meshes[mm].Draw();
            } else {
                // Culled meshes are counted one by one for the stats.
                BaseGame.Stats.CulledMeshes += xnaModel.Meshes.Count;
            }
        }

        private void ComputeBoundingVolumes() {
            // Needs at least one mesh; each further mesh's sphere is merged in.
            BoundingSphere sphere = XnaModel.Meshes[0].BoundingSphere;

            for (int i = 1; i < XnaModel.Meshes.Count; i++) {
                sphere = BoundingSphere.CreateMerged(sphere, XnaModel.Meshes[i].BoundingSphere);
            }
            BoundingBox box = (XnaModel.Tag as ExtraData).boundingBox;
            // Swaps an inverted Z range so that Min.Z ≤ Max.Z.
            if (box.Max.Z < box.Min.Z) {
                float temp = box.Max.Z;
                box.Max.Z = box.Min.Z;
                box.Min.Z = temp;
            }
            boundingBox = box;
            boundingSphere = sphere;
        }
    }

}
