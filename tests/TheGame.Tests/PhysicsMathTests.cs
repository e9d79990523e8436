using System.Globalization;
using System.Threading;
using Microsoft.Xna.Framework;
using Solroto;
using Solroto.Physics;
using Xunit;
using Math = Solroto.Physics.Math;

namespace TheGame.Tests
{
    /// <summary>
    /// The parsing and intersection rules that levels, movement and collisions rest on.
    /// </summary>
    public class PhysicsMathTests
    {
        [Fact]
        public void VectorsWrittenForLevelsParseBack()
        {
            Vector3 v = new Vector3(1.5f, -2f, 130f);
            Assert.Equal(v, Helper.ParseVector3(Helper.VectorToString(v)));
            // The same on a machine whose locale writes decimals with a comma.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(v, Helper.ParseVector3(Helper.VectorToString(v)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(new Point(512, 232), Helper.ParsePoint("512,232"));
        }

        [Fact]
        public void MovingSphereMeetsPlaneOneRadiusAway()
        {
            BoundingSphere s = new BoundingSphere(new Vector3(0, 5, 0), 1);
            Microsoft.Xna.Framework.Plane ground = Math.PlaneFromPointNormal(Vector3.Zero, Vector3.Up);
            float? t;
            Vector3? q;
            Assert.Equal(Math.IntersectionType.PLANAR, Math.IntersectMovingSpherePlane(s, new Vector3(0, -2, 0), ground, out t, out q));
            Assert.Equal(2f, t.Value, 4);
            Assert.Equal(Vector3.Zero, q.Value);
            // Moving away from the plane never meets it.
            Assert.Equal(Math.IntersectionType.NONE, Math.IntersectMovingSpherePlane(s, new Vector3(0, 2, 0), ground, out t, out q));
        }

        [Fact]
        public void MovingBoxesReportTheirFirstContact()
        {
            BoundingBox a = new BoundingBox(new Vector3(0, 0, 0), new Vector3(1, 1, 1));
            BoundingBox b = new BoundingBox(new Vector3(3, 0, 0), new Vector3(4, 1, 1));
            float first, last;
            Assert.Equal(1, Math.IntersectMovingAABBAABB(a, b, new Vector3(4, 0, 0), Vector3.Zero, out first, out last));
            Assert.Equal(0.5f, first, 4);
            Assert.Equal(Math.IntersectionType.NONE, Math.IntersectMovingAABBAABB(a, b, new Vector3(-4, 0, 0), Vector3.Zero, out first, out last));
            // Level on X, but apart on Y where neither moves.
            BoundingBox above = new BoundingBox(new Vector3(3, 5, 0), new Vector3(4, 6, 1));
            Assert.Equal(Math.IntersectionType.NONE, Math.IntersectMovingAABBAABB(a, above, new Vector3(4, 0, 0), Vector3.Zero, out first, out last));
        }

        [Fact]
        public void SegmentsAndMovingSpheresMeetRoundedEdgesAndCapsOnlyWhereTheyAre()
        {
            float? t;
            Vector3? q;
            // Enters the infinite cylinder above the top, then crosses the top plane outside the cap.
            Assert.Equal(0, Math.IntersectSegmentCylinder(new Vector3(-2, 11, 0), new Vector3(4, 9.5f, 0), Vector3.Zero, new Vector3(0, 10, 0), 1, out t));
            // Passes only through the rounded end below the bottom: t is a fraction of the segment.
            Assert.Equal(1, Math.IntersectSegmentCapsule(new Vector3(-2, -0.6f, 0), new Vector3(2, -0.4f, 0), Vector3.Zero, new Vector3(0, 10, 0), 1, out t));
            Assert.Equal(0.29f, t.Value, 2);
            Assert.Equal(1, Math.IntersectSegmentCapsule(new Vector3(-2, -0.5f, 0), new Vector3(2, -0.5f, 0), Vector3.Zero, new Vector3(0, 10, 0), 1, out t));
            // A sphere moving onto a box edge touches it when its centre comes one radius from it.
            BoundingBox box = new BoundingBox(Vector3.Zero, new Vector3(2, 2, 2));
            Assert.Equal(1, Math.IntersectMovingSphereAABB(new BoundingSphere(new Vector3(-2, -2, 1), 1), new Vector3(4, 4, 0), box, out t, out q));
            Assert.Equal(0.3232f, t.Value, 3);
            // A point on or inside the box has no way out.
            Vector3 normal;
            Math.GetNormalVector(box, Vector3.One, out normal);
            Assert.Equal(Vector3.Zero, normal);
        }

        [Fact]
        public void ShapesCollideOnlyWhenTheyTouch()
        {
            Shape ball = new Sphere(new BoundingSphere(new Vector3(0, 0.5f, 0), 1));
            Shape ground = new Solroto.Physics.Plane(new Microsoft.Xna.Framework.Plane(Vector3.Up, 0));
            Shape far = new Aabb(new BoundingBox(new Vector3(5, 0, 0), new Vector3(6, 1, 1)));
            Assert.True(CollisionTests.SphereIntersectsPlane(ball, ground));
            Assert.False(CollisionTests.SphereIntersectsBox(ball, far));
            Assert.True(CollisionTests.SegmentIntersectsBox(new Segment(Vector3.Zero, new Vector3(10, 0.5f, 0.5f)), far));
        }
    }
}
