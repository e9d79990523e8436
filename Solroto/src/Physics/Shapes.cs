/*
 * Shape types that the physics manager tests against. Each type wraps a public mutable value: an
 * XNA BoundingSphere, BoundingBox or Plane, or two segment endpoints. Each reports its kind
 * through Type, so callers can switch on it and cast. Because the fields are public, callers such
 * as Lump and Global keep one instance and overwrite its contents instead of allocating one per
 * query.
 */
using Microsoft.Xna.Framework;

namespace Solroto.Physics
{
    // base class for all the shapes the physics manager can test against
    //
    public abstract class Shape
    {
        public abstract ShapeType Type
        {
            get;
        }

        protected Shape()
        {
        }
    }

    public class Sphere : Shape
    {
        public BoundingSphere xnaSphere;

        public Sphere()
        {
            // A default sphere has a zero centre and zero radius until the field is set.
            xnaSphere = new BoundingSphere();
        }

        public Sphere(BoundingSphere sphere)
        {
            xnaSphere = sphere;
        }

        public override ShapeType Type
        {
            get
            {
                return ShapeType.Sphere;
            }
        }
    }

    public class Segment : Shape
    {
        public Vector3 start;
        public Vector3 end;

        /// <summary>
        /// Both endpoints start at the zero vector; Global fills in X and Y before each query.
        /// </summary>
        public Segment()
        {
        }

        public Segment(Vector3 start, Vector3 end)
        {
            this.start = start;
            this.end = end;
        }

        public override ShapeType Type
        {
            get
            {
                return ShapeType.Segment;
            }
        }
    }

    public class Aabb : Shape
    {
        public BoundingBox xnaBoundingBox;

        public Aabb()
        {
            // A default box has both corners at the origin until xnaBoundingBox is assigned.
            xnaBoundingBox = new BoundingBox();
        }

        public Aabb(BoundingBox box)
        {
            xnaBoundingBox = box;
        }

        public override ShapeType Type
        {
            get
            {
                return ShapeType.AABB;
            }
        }
    }

    public class Plane : Shape
    {
        /// <summary>
        /// Fully qualified because this class shares the name Plane with the XNA type.
        /// </summary>
        public Microsoft.Xna.Framework.Plane xnaPlane;

        public Plane()
        {
            xnaPlane = new Microsoft.Xna.Framework.Plane();
        }

        public Plane(Microsoft.Xna.Framework.Plane p)
        {
            xnaPlane = p;
        }

        public override ShapeType Type
        {
            get
            {
                return ShapeType.Plane;
            }
        }
    }
}
