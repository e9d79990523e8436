// Math.cs

using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Xna.Framework;

namespace Solroto.Physics
{
    /// <summary>
    /// Because this class is named Math, every call to the base library version inside it is
    /// written as System.Math.
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// Tolerance used to treat a denominator or direction component as zero, and as padding in
        /// the segment/box axis tests.
        /// </summary>
        private const float EPSILON = 0.0001f;

        /// <summary>
        /// What the intersection tests return: 0 for no contact, 1 for a hit.
        /// </summary>
        public static class IntersectionType
        {
            public const int NONE = 0;
            public const int PLANAR = 1;
        }

        /// <summary>
        /// Lets the slab loops index X, Y and Z as 0, 1 and 2.
        /// </summary>
        private static float[] FloatArrayFromVector3(Vector3 v) {
            float[] result = { v.X, v.Y, v.Z };

            return result;
        }

        /// <summary>
        /// Swaps to floats
        /// </summary>
        /// <param name="a">the first value</param>
        /// <param name="b">the second value</param>
        private static void Swap(ref float a, ref float b) {
            float d = a;
            a = b;
            b = d;
        }

        /// <summary>
        /// Returns one of the corners
        /// </summary>
        /// <param name="b">the box to retrieve the corner from</param>
        /// <param name="n">the index of the corner</param>
        /// <returns>the specified corner</returns>
        static Vector3 Corner(BoundingBox b, int n) {
            // Bit 0 of n picks Max.X, bit 1 Max.Y and bit 2 Max.Z, otherwise Min; for example n =
            // 5 gives (Max.X, Min.Y, Max.Z). Bits above 4 are ignored.
            return new Vector3() {
                X = (n & 1) != 0 ? b.Max.X : b.Min.X,
                Y = (n & 2) != 0 ? b.Max.Y : b.Min.Y,
                Z = (n & 4) != 0 ? b.Max.Z : b.Min.Z
            };
        }

        /// <summary>
        /// Computes a Plane from a point and a normal
        /// </summary>
        /// <param name="point">the origin of the Plane</param>
        /// <param name="normal">the direction of the Plane</param>
        /// <returns></returns>
        public static Microsoft.Xna.Framework.Plane PlaneFromPointNormal(Vector3 point, Vector3 normal) {
            // XNA planes satisfy Dot(N, x) + D = 0, so D = -Dot(point, normal); point (0,5,0) with
            // normal (0,1,0) gives D = -5. The normal is not normalized here.
            Microsoft.Xna.Framework.Plane plane = new Microsoft.Xna.Framework.Plane(normal.X, normal.Y, normal.Z, -Vector3.Dot(point, normal));
            return plane;
        }

        /// <summary>
        /// Tests ifs a Segment intersects a Cylinder
        /// </summary>
        /// <param name="sa">start point of the line segment</param>
        /// <param name="sb">end point of the line segment</param>
        /// <param name="p">start point of the hierarchy of the Cylinder</param>
        /// <param name="q">end point of the hierarchy of the Cylinder</param>
        /// <param name="r">radius of the Cylinder</param>
        /// <param name="t">the time of contact</param>
        /// <returns>0 if no intersection, ; 1 if an intersection exists</returns>
        public static int IntersectSegmentCylinder(Vector3 sa, Vector3 sb, Vector3 p, Vector3 q, float r, out float? t) {
            // t is a fraction of sa→sb, so a hit inside the segment has t in [0,1]. md and nd are
            // positions along the axis scaled by dd, where 0 is the p end and dd is the q end.
            Vector3 d = q - p, m = sa - p, n = sb - sa;
            t = null;
            // Exit if sa is outside the cylinder and sb not pointing towards the cylinder's end point
            float md = Vector3.Dot(m, d);
            float nd = Vector3.Dot(n, d);
            float dd = Vector3.Dot(d, d);

            // Both endpoints lie beyond the plane through p, so the segment cannot reach the
            // cylinder.
            if (md < 0.0f && md + nd < 0.0f)
                return 0;

            // Both endpoints lie beyond the plane through q.
            if (md > dd && md + nd > dd)
                return 0;

            // Compute vector components of n and m perpendicular to the cylinder's axis
            float nn = Vector3.Dot(n, n);
            float mn = Vector3.Dot(m, n);
            // a is dd times the squared part of n perpendicular to the axis; it is near zero when
            // the segment runs parallel to the axis.
            float a = dd*nn - nd*nd;
            float k = Vector3.Dot(m, m) - r*r;
            // c > 0 means sa lies radially outside the infinite cylinder.
            float c = dd*k - md*md;

            if (System.Math.Abs(a) < EPSILON) {
                // If the segment is parallel to the cylinder's axis

                // Segment potentially inside the cylinder
                if (c > 0.0f)
                    return 0;

                // Segment outside the segment
                if (md < 0.0f) {
                    // Intersection when: md + t*nd = 0.0f
                    // Intersect Segment 'sa' with the Plane that contains sa and has 'd' as normal
                    t = -mn/nn;
                } else if (md > dd) {
                    /// Intersection when: md + t*nd = dd
                    // Intersect Segment 'sa' with the Plane that contains 'q' and has 'd' as normal
                    t = (nd - mn)/nn;
                } else {
                    // Segment inside the Cylinder
                    t = 0.0f;
                }
                return 1;
            }

            // The radial distance equals r where a*t² + 2*b*t + c = 0, so the discriminant is b² -
            // a*c.
            float b = dd * mn - nd * md;
            float discr = b*b - a*c;

            // A negative discriminant corresponds to ray missing cylinder
            if (discr < 0.0f)
                return 0;

            /// Value 't' is now the intersection 'time'
            float time = (-b - (float)System.Math.Sqrt(discr))/a;
            t = time;

            // tt is the axial position of the hit; outside [0, dd] the hit lies past an end cap.
            float tt = md + (float)t * nd;

            if (tt < 0.0f) {
                if (nd <= 0.0f)
                    return 0;

                t = -md/nd;
                // xx is |m + t*n|² - r², so xx <= 0 means the crossing of the p end plane lies
                // within the cap disc.
                float xx = k + (float)t * (2 * mn + (float)t * nn);
                return xx <= 0.0f ? 1 : 0;

            } else if(tt > dd) {
                if(nd >= 0.0f)
                    return 0;

                t = (dd - md) / nd;
                // Same disc test for the q end plane, expanded around d.
                float xx = k + dd - 2 * md + (float)t * (2 * (mn - nd) + (float)t * nn);
                return xx <= 0.0f ? 1 : 0;


            }

            // Else tt is in within [0, d], for a valid intersection
            t = time;

            return (t >= 0.0f) && (t <= 1.0f) ? 1 : 0;
        }

        /// <summary>
        /// Test if Ray intersects a Sphere
        /// </summary>
        /// <param name="p">origin of the Ray</param>
        /// <param name="d">direction of the Ray</param>
        /// <param name="s">Sphere to test</param>
        /// <param name="t">intersection time</param>
        /// <param name="q">intersection point</param>
        /// <returns>1 if intersected, otherwise 0</returns>
        public static int IntersectRaySphere(Vector3 p, Vector3 d, BoundingSphere s, out float? t, out Vector3? q) {
            // d must be unit length: the quadratic omits the d·d term, so t is a distance along
            // the ray.
            t = null;
            q = null;

            Vector3 m = p - s.Center;
            float b = Vector3.Dot(m, d);
            float c = Vector3.Dot(m, m) - s.Radius*s.Radius;
            
            // Exit if rays origins is pointing away from the sphere and the ray is not intersecting the sphere's distance
            if (c > 0.0f && b > 0.0f)
                return 0;

            float discr = b*b - c;

            if (discr < 0.0f)
                return 0;

            // Example: p (0,0,-5), d (0,0,1), unit sphere at the origin: b = -5, c = 24, discr =
            // 1, t = 4, q = (0,0,-1).
            t = -b - (float)System.Math.Sqrt(discr);

            // When the origin starts inside the sphere, the hit is reported at the origin itself.
            if (t < 0.0f)
                t = 0.0f;

            q = p + t*d;

            return 1;
        }

        /// <summary>
        /// Tests if two sphere's moving parallel to each other will collide
        /// </summary>
        /// <param name="s0">Sphere 0</param>
        /// <param name="s1">Sphere 1</param>
        /// <param name="v0">The velocity of sphere 0</param>
        /// <param name="v1">The velocity of sphere 1</param>
        /// <param name="t">The time of first contact</param>
        /// <returns>0 == no first contact, ; 1 == first contact</returns>
        public static int TestMovingSphereSphere(BoundingSphere s0, BoundingSphere s1, Vector3 v0, Vector3 v1, out float? t) {

            // This works in the frame of s0, using only the relative velocity. t is in units of
            // that velocity and is not capped at 1.
            Vector3 s = s1.Center - s0.Center;
            Vector3 v = v1 - v0;
            float r = s1.Radius + s0.Radius;
            float c = Vector3.Dot(s, s) - r * r;
            t = null;

            // The spheres intersect initially(already overlap)
            if (c < 0.0f) {
                t = 0.0f;
                return 1;
            }

            // With no relative motion, separated spheres never meet.
            float a = Vector3.Dot(v, v);

            if (a < EPSILON) {
                return 0;
            }

            float b = Vector3.Dot(v, s);

            // b >= 0 means the spheres are not closing on each other.
            if (b >= 0.0f) {
                return 0; 
            }
            float d = b * b - a * c;

            // Conservative test for intersection between spheres
            if (d < 0.0f) {
                return 0;
            }
            
            // Void 't' is now the first time of contact
            t = (float)((-b - (float)System.Math.Sqrt(d)) / a);

            return 1;

        }

        /// <summary>
        /// Intersects a segment against a sphere
        /// </summary>
        /// <param name="sa">Start point of the line segment</param>
        /// <param name="sb">End point of the line segment</param>
        /// <param name="s">The sphere that may be illuminated by the line segment</param>
        ///  <param name="t">The location on the line that was intersected</param>
        ///  <param name="q">The point on the line that was intersected</param>
        /// <returns>0 == there was no intersection; 1 == there was an intersection</returns>
        public static int IntersectSegmentSphere(Vector3 sa, Vector3 sb, BoundingSphere s, out float? t, out Vector3? q) {
            Vector3 d = sb - sa;
            float l = d.Length();
            // After normalizing, t from the ray test is a distance from sa, valid from 0 to l, not
            // a fraction.
            d = d/l;
            int rc = IntersectRaySphere(sa, d, s, out t, out q);

            if (rc == 0 || t > l) {
                t = null;
                q = null;
                return 0;
            }
            
            return 1;
        }

        /// <summary>
        /// Intersects a segment against a capsule
        /// </summary>
        /// <param name="sa">Start point of the line segment</param>
        /// <param name="sb">End point of the line segment</param>
        /// <param name="p">First end point of the capsule's internal line segment representing the center line</param>
        /// <param name="q">Second end point of the capsule's internal line segment representing the center line</param>
        /// <param name="r">the radius of the capsule.</param>
        /// <param name="t">the location of the first point of intersection along the line segment</param>
        /// <returns>0 == there is no intersection; 1 == there is an intersection between the segment and the capsule </returns>
        public static int IntersectSegmentCapsule(Vector3 sa, Vector3 sb, Vector3 p, Vector3 q, float r, out float? t) {
            // Same setup as the cylinder test, but hits past the ends fall through to the
            // hemisphere caps.
            Vector3 d = q - p, m = sa - p, n = sb - sa;
            t = null;
            float md = Vector3.Dot(m, d);
            float nd = Vector3.Dot(n, d);
            float dd = Vector3.Dot(d, d);
            // The rounded caps reach r past each end, which is r*|d| in the units of md.
            float rd = r * (float)System.Math.Sqrt(dd);

            // the segment is pointing away from the capsule
            if (md < -rd && md + nd < -rd)
                return 0;

            // the segment is pointing away from the capsule
            if (md > dd + rd && md + nd > dd + rd)
                return 0;

            float nn = Vector3.Dot(n, n);
            float mn = Vector3.Dot(m, n);
            float mm = Vector3.Dot(m, m);

            float a = dd*nn - nd*nd;
            float k = mm - r*r;
            float c = dd*k - md*md;

            if (System.Math.Abs(a) < EPSILON) {
                // Segment is parallel to the capsule's central line

                if (c > 0.0f)
                    return 0;

                if (md < 0.0f) {
                    t = -mn/nn;
                } else if (md > dd) {
                    t = (nd - mn)/nn;
                } else {
                    t = 0.0f;
                }

                // Segment lies inside the capsule         
                return 1;
            }

            float b = dd * mn - nd * md;
            float discr = b * b - a * c;

            // the segment is missing the capsule
            if (discr < 0.0f)
                return 0;

            float time = (-b - (float)System.Math.Sqrt(discr)) / a;
            t = time;

            if (md + time * nd < 0.0f) {
                // The hit lies beyond the p end, so the rounded cap there is tested as a sphere,
                // which a segment can meet whichever way it runs along the axis.
                BoundingSphere cs = new BoundingSphere(p, r);
                Vector3? poi;
                // The sphere test gives a distance along the segment; t is a fraction of it.
                int hit = IntersectSegmentSphere(sa, sb, cs, out t, out poi);
                t /= n.Length();
                return hit;

            }

            if (md + time * nd > dd) {
                // The hit lies beyond the q end, so the sphere at q is tested.
                BoundingSphere cq = new BoundingSphere(q, r);
                Vector3? poi;
                int hit = IntersectSegmentSphere(sa, sb, cq, out t, out poi);
                t /= n.Length();
                return hit;
            }

            t = time;

            return (t >= 0.0f) && (t <= 1.0f) ? 1 : 0;
        }


        /// <summary>
        /// Intersects a Ray against an AABB
        /// </summary>
        /// <param name="point">The origin of the Ray</param>
        /// <param name="dir">The direction of the Ray</param>
        /// <param name="box">The box to intersect the ray with</param>
        /// <param name="tMin">Contains the 't' value for the point of intersection.</param>
        /// <param name="q">Is set to the point of intersection of the ray against the box</param>
        /// <returns>0 if no intersection; 1 if d intersection</returns>
        ///<remarks>see cpt 5.3.3, 187</remarks>
        public static int IntersectRayAABB(Vector3 point, Vector3 dir, BoundingBox box, out float tMin, out Vector3? q) {

            float[] p = FloatArrayFromVector3(point), d = FloatArrayFromVector3(dir), minb = FloatArrayFromVector3(box.Min),
                maxb = FloatArrayFromVector3(box.Max);
            // tMin starting at 0 drops hits behind the origin. An origin inside the box returns
            // tMin = 0 and q = point.
            tMin = 0.0f;
            // The ray is unbounded, so only the slabs narrow tMax.
            float tMax = float.MaxValue;
            q = null;

            for (int i = 0; i < 3; i++) {
                if (System.Math.Abs(d[i]) < EPSILON) {
                    // Ray is parallel to the slab. No hit if origin not within the slab
                    if (p[i] < minb[i] || p[i] > maxb[i]) {
                        return 0;
                    }
                } else {
                    // Compute the 't' values of the nearest and the furthest planes of intersection
                    float ood = 1.0f/d[i];
                    float t1 = (minb[i] - p[i])*ood;
                    float t2 = (maxb[i] - p[i])*ood;

                    // Order the planes by distance
                    if (t1 > t2) {
                        Swap(ref t1, ref t2);
                    }

                    // Compute the intersection of segment of intersection
                    tMin = System.Math.Max(tMin, t1);
                    tMax = System.Math.Min(tMax, t2);

                    // Exit when segment of intersection is missed
                    if (tMin > tMax) {
                        return 0;
                    }
                }
            }

            q = point + dir * tMin;

            return 1;
        }


        /// <summary>
        /// Gets the normal vector between a plane and a point on another plane
        /// </summary>
        /// <param name="b">boundingbox of the plane</param>
        /// <param name="p">point on another plane</param>
        /// <param name="normal">out parameter to store the normal vector</param>
        public static void GetNormalVector(BoundingBox b, Vector3 p, out Vector3 normal) {
            // Each axis on which p lies outside adds a unit step, so a point outside an edge
            // gives, for example, (1,1,0)/√2. When p is inside or on the box, every component
            // stays zero.
            Vector3 v = Vector3.Zero;

            if (p.Y < b.Min.Y) v -= Vector3.UnitY;
            else if (p.Y > b.Max.Y) v += Vector3.UnitY;

            if (p.X < b.Min.X) v -= Vector3.UnitX;
            else if (p.X > b.Max.X) v += Vector3.UnitX;

            if (p.Z < b.Min.Z) v -= Vector3.UnitZ;
            else if (p.Z > b.Max.Z) v += Vector3.UnitZ;

            if (v != Vector3.Zero)
                v.Normalize();

            normal = v;
        }

        //exircise 5.1.1, pg 140
        /// <summary>
        /// Tests for collisions between a moving sphere and an AABB.
        /// </summary>
        /// <param name="s">The sphere colliding with the box</param>
        /// <param name="d">The direction the vector is moving</param>
        /// <param name="b">The bounding box that the sphere is colliding with</param>
        /// <param name="t">The location on the line where the intersection was found</param>
        /// <param name="poi">The point on the line where the intersection was found</param>
        /// <returns>0 == there was no intersection detected</returns>
        public static int IntersectMovingSphereAABB(BoundingSphere s, Vector3 d, BoundingBox b, out float? t, out Vector3? poi) {

            // The box is grown by the radius, so the sphere's centre can be traced as a ray. d is
            // the full motion, and t in [0,1] is within it.
            BoundingBox e = b;

            e.Min.X -= s.Radius;
            e.Min.Y -= s.Radius;
            e.Min.Z -= s.Radius;
            e.Max.X += s.Radius;
            e.Max.Y += s.Radius;
            e.Max.Z += s.Radius;

            float time;

            int rc = IntersectRayAABB(s.Center, d, e, out time, out poi);
            t = time;

            // A hit past time 1 lies beyond this step's motion.
            if (rc == 0 || time > 1f)
                return 0;

            Vector3 p = poi.Value;
            int u = 0, v = 0;

            // u marks the axes where the hit is below the real box and v the axes where it is
            // above. Together they give the hit's face, edge or corner region.
            if (p.X < b.Min.X) u |= 1;
            if (p.X > b.Max.X) v |= 1;
            if (p.Y < b.Min.Y) u |= 2;
            if (p.Y > b.Max.Y) v |= 2;
            if (p.Z < b.Min.Z) u |= 4;
            if (p.Z > b.Max.Z) v |= 4;

            int m = u + v;
            Vector3 sa = s.Center, sb = s.Center + d;

            // Corner region. Corner(b, v) is the corner nearest the hit, and the three edges
            // meeting there are tested as capsules, keeping the earliest contact.
            if (m == 7) {
                float tmin = float.MaxValue;

                if (1 == IntersectSegmentCapsule(sa, sb, Corner(b, v), Corner(b, v ^ 1), s.Radius, out t))
                    tmin = System.Math.Min(t.Value, tmin);

                if (1 == IntersectSegmentCapsule(sa, sb, Corner(b, v), Corner(b, v ^ 2), s.Radius, out t))
                    tmin = System.Math.Min(t.Value, tmin);

                if (1 == IntersectSegmentCapsule(sa, sb, Corner(b, v), Corner(b, v ^ 4), s.Radius, out t))
                    tmin = System.Math.Min(t.Value, tmin);

                if (tmin == float.MaxValue)
                    return 0;

                t = tmin;

                return 1;
            }

            // Zero or one bit set means a face region, where the grown box hit is the true
            // contact.
            if ((m & (m-1)) == 0)
                return 1;

            // Two bits set means an edge region. Corner(b, u ^ 7) and Corner(b, v) differ only on
            // the free axis, so they span that edge.
            return IntersectSegmentCapsule(sa, sb, Corner(b, u ^ 7), Corner(b, v), s.Radius, out t);
        }

        /// <summary>
        /// Tests if two AABB's collide
        /// </summary>
        /// <param name="a">The first object to test</param>
        /// <param name="b">The second object to test</param>
        /// <returns>0 == no collision detected; 1 == collision detected</returns>
        public static int TestAABBAABB(BoundingBox a, BoundingBox b) {

            return a.Intersects(b) ? 1 : 0;

        }

        /// <summary>
        /// Ray vs. AABB test
        /// </summary>
        /// <param name="p0">The first point on the line</param>
        /// <param name="p1">The second point on the line</param>
        /// <param name="b">The box to test the points against</param>
        /// <returns>1 == collision, 0 == no collision</returns>
        public static int TestSegmentAABB(Vector3 p0, Vector3 p1, BoundingBox b) {

            //Mid point of line, d == segment
            Vector3 e = b.Max - b.Min, d = p0 + p1 - b.Min - b.Max, s = p1 - p0;

            float adx = System.Math.Abs(s.X);

            // The box face axes are separating-axis tests.
            if (System.Math.Abs(d.X) > e.X + adx) return 0;

            float ady = System.Math.Abs(s.Y);

            if (System.Math.Abs(d.Y) > e.Y + ady) return 0;

            float adz = System.Math.Abs(s.Z);

            if (System.Math.Abs(d.Z) > e.Z + adz) return 0;

            // The padding keeps a near-zero cross product from reporting separation when the
            // segment is almost parallel to a box axis.
            adx += EPSILON;
            ady += EPSILON;
            adz += EPSILON;

            // These are the axes formed by the segment crossed with each box axis.
            if (System.Math.Abs(d.Y * s.Z - d.Z * s.Y) > e.Y * adz + e.Z * ady) return 0;

            if (System.Math.Abs(d.Z * s.X - d.X * s.Z) > e.X * adz + e.Z * adx) return 0;

            if (System.Math.Abs(d.X * s.Y - d.Y * s.X) > e.X * ady + e.Y * adx) return 0;

            return 1;
        }

        /// <summary>
        /// Tests for collisions between two moving boxes
        /// </summary>
        /// <param name="a">The first box</param>
        /// <param name="b">The second box</param>
        /// <param name="va">The velocity of the first box</param>
        /// <param name="vb">The velocity of the second box</param>
        /// <returns></returns>
        public static int IntersectMovingAABBAABB(BoundingBox a, BoundingBox b, Vector3 va, Vector3 vb, out float tfirst, out float tlast) {

            if (TestAABBAABB(a, b) != 0) {
                tfirst = tlast = 0.0f;

                return 1;
            }

            // a is held still and b moves by v over the interval t in [0,1].
            Vector3 v = vb - va;
            float[] d = FloatArrayFromVector3(v);

            tfirst = 0.0f;
            tlast = 1.0f;

            //A box
            float[] aMin = FloatArrayFromVector3(a.Min), aMax = FloatArrayFromVector3(a.Max);

            //B box
            float[] bMin = FloatArrayFromVector3(b.Min), bMax = FloatArrayFromVector3(b.Max);

            for (int i = 0; i < 3; i++) {
                // Apart on an axis with no relative motion, they never meet.
                if (d[i] == 0 && (bMax[i] < aMin[i] || bMin[i] > aMax[i]))
                    return 0;

                if (d[i] < 0) { // box is moving to the left

                    // b is wholly below a and moving further down, so they never overlap on this
                    // axis.
                    if (bMax[i] < aMin[i])  // if there is no overlap on the axis and its moving
                        return 0;           // away we are done

                    // There is colliision. Compute the first and last times when box boxes overlap
                    if (aMax[i] < bMin[i])                                          //if the overlap will occur
                        tfirst = System.Math.Max((aMax[i] - bMin[i]) / d[i], tfirst);      //mark it in tfirst

                    if (bMax[i] > aMin[i])                                          //if the overlap will cease on this axis
                        tlast = System.Math.Min((aMin[i] - bMax[i]) / d[i], tlast);        //mark it in tlast
                }

                if (d[i] > 0) { // box is moving to the right

                    if (bMin[i] > aMax[i])  // if there is no overlap on the axis and its moving
                        return 0;           // away we are done

                    // There is colliision. Compute the first and last times when box boxes overlap
                    if (bMax[i] < aMin[i])                                          //if the overlap will occur
                        tfirst = System.Math.Max((aMin[i] - bMax[i]) / d[i], tfirst);      //mark it in tfirst

                    if (aMax[i] > bMin[i])                                          //if the overlap will cease on this axis
                        tlast = System.Math.Min((aMax[i] - bMin[i]) / d[i], tlast);        //mark it in tlast
                }

                // The overlap windows of the axes do not intersect within [0,1].
                if (tfirst > tlast)
                    return 0;
            }


            return 1;
        }

        public static int IntersectMovingAABBPlane(BoundingBox box, Vector3 v, Microsoft.Xna.Framework.Plane p, out float? t) {
            t = null;
            return 0;
        }

        /// <summary>
        /// Tests collision between a moving sphere and a plane
        /// </summary>
        /// <param name="s">The sphere to test</param>
        /// <param name="v">The direction of the line</param>
        /// <param name="p">The plane to detect against</param>
        /// <returns></returns>
        public static int IntersectMovingSpherePlane(BoundingSphere s, Vector3 v, Microsoft.Xna.Framework.Plane p, out float? t, out Vector3? q) {
            t = null;
            q = null;

            // dist is a true signed distance only when the plane normal is unit length.
            float dist = Vector3.Dot(p.Normal, s.Center) + p.D;

            //We are already intersecting
            if (System.Math.Abs(dist) <= s.Radius) {
                t = 0.0f;
                q = s.Center;
                return 1;
            }

            float denom = Vector3.Dot(p.Normal, v);

            //We are parallel, nothing within the plane needs to bee accounted for
            if (denom * dist >= 0.0f) {
                return 0;
            }

            // Taking r on the sphere's side makes t the moment the centre is one radius from the
            // plane. q is then the touching point on the plane.
            float r = dist > 0.0f ? s.Radius : -s.Radius;
            t = (r - dist) / denom;
            // Example: plane y = 0, centre (0,5,0), r = 1, v = (0,-2,0). Then t = 2, q = (0,0,0),
            // and t is not capped at 1.
            q = s.Center + t*v - r*p.Normal;

            return 1;
        }

    }
}
