/*
 * Pairwise overlap tests between physics shapes. Each method casts its Shape arguments to the
 * concrete types named in the method and delegates to the XNA bounding volumes they wrap, or to
 * the project's segment-box routine. Arguments must be passed in the order the name gives, and a
 * shape of another type makes the cast throw an InvalidCastException.
 */
using System;
using Microsoft.Xna.Framework;
using Solroto.Physics;

namespace Solroto.Physics
{
    public static class CollisionTests
    {
        // ************ Sphere vs. *************
        public static bool SphereIntersectsSphere(Shape a, Shape b)
        {
            Sphere aS = (Sphere)a;
            Sphere bS = (Sphere)b;

            return aS.xnaSphere.Intersects(bS.xnaSphere);
        }
        
        public static bool SphereIntersectsBox(Shape sphere, Shape box)
        {
            Sphere sphere2 = (Sphere)sphere;
            Aabb box2 = (Aabb)box;

            bool toReturn =  sphere2.xnaSphere.Intersects(box2.xnaBoundingBox);
            
            return toReturn;
        }
        
        public static bool BoxIntersectsBox(Shape a, Shape b)
        {
            Aabb aA = (Aabb)a;
            Aabb bA = (Aabb)b;

            return aA.xnaBoundingBox.Intersects(bA.xnaBoundingBox);
        }

        // ************ Sphere vs. *************
        public static bool SphereIntersectsPlane(Shape sphere, Shape plane)
        {
            Sphere sphere2 = (Sphere)sphere;
            Plane plane2 = (Plane)plane;

            // Only a sphere that straddles the plane counts; one lying wholly in front of or
            // behind the plane returns false.
            return plane2.xnaPlane.Intersects(sphere2.xnaSphere) == PlaneIntersectionType.Intersecting;
        }

        // ************ Plane vs. *************
        public static bool PlaneIntersectsBox(Shape plane, Shape box)
        {
            Plane plane2 = (Plane)plane;
            Aabb box2 = (Aabb)box;

            // As with the sphere, a box wholly on one side of the plane is not a hit.
            return plane2.xnaPlane.Intersects(box2.xnaBoundingBox) == PlaneIntersectionType.Intersecting;
        }

        // ************ Segment vs. *************
        public static bool SegmentIntersectsBox(Shape segment, Shape box)
        {
            Segment segment2 = (Segment)segment;
            Aabb box2 = (Aabb)box;

            // The routine returns an int, and only a result of 1 counts as a hit.
            return Math.TestSegmentAABB(segment2.start, segment2.end, box2.xnaBoundingBox) == 1;
        }
    }
}
