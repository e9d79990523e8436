/*
 * A common base for renderable models. It wraps an XNA Model with its name, bounding volumes and
 * per-instance bone transforms, and leaves rendering and cloning to subclasses. The copy
 * constructor lets a clone share the XNA model while posing its own bones.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics {
    public abstract class BaseModel:ICloneable {
        protected readonly Model xnaModel;

        protected BoundingSphere boundingSphere;

        protected BoundingBox boundingBox;

        protected Matrix[] boneTransforms;

        private String name;

        public abstract object Clone();

        public abstract void Render(Matrix? world);

        public BaseModel(Model xnaModel, String name) {
            this.xnaModel = xnaModel;
            this.name = name;
        }

        /// <summary>
        /// Bones are copied into a new array, so posing a clone leaves the source unchanged; the
        /// source must already have bone transforms, or reading Length throws.
        /// </summary>
        protected BaseModel(BaseModel thing) {
            xnaModel = thing.xnaModel;
            name = thing.Name;
            boneTransforms = new Matrix[thing.boneTransforms.Length];
            thing.boneTransforms.CopyTo(boneTransforms, 0);
            boundingBox = thing.boundingBox;
            boundingSphere = thing.boundingSphere;
        }

        public Model XnaModel {
            get { return xnaModel; }
        }

        /// <summary>
        /// The effects belong to the shared XNA model, so this changes the technique for every
        /// clone built from it.
        /// </summary>
        public void SetCurrentTechnique(String technique) {
            for (int c = 0; c < xnaModel.Meshes.Count; c++) {
                ModelMesh mesh = xnaModel.Meshes[c];
                for (int e = 0; e < mesh.Effects.Count; e++) {
                    Effect eff = mesh.Effects[e];
                    eff.CurrentTechnique = eff.Techniques[technique];
                }
            }
        }

        public BoundingSphere BoundingSphere {
            get { return boundingSphere; }
        }

        public BoundingBox BoundingBox {
            get { return boundingBox; }
        }

        public Matrix[] BoneTransforms {
            // Stores the given array itself, not a copy.
            get { return boneTransforms; }
            set { boneTransforms = value; }
        }

        public String Name {
            get { return name; }
        }
    }
}
