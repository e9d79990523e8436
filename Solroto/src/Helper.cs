using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Solroto
{
    public static class Helper
    {
        private const char DIVIDER = ',';

        /// <summary>
        /// Converts a string of the form "0.0,1.1,3.2" into a vector.
        /// </summary>
        public static Vector3 ParseVector3(string s)
        {
            Vector3 v = new Vector3();
            string[] parts = s.Split(DIVIDER);
            // Invariant culture makes "1.5" parse the same in every locale. Fewer than three parts
            // throws IndexOutOfRangeException.
            v.X = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
            v.Y = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            v.Z = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
            return v;
        }

        public static void ValidateVector(Vector3 v, string message)
        { 
            
        }

        /// <summary>
        /// Converts a string of the form "0,2" into a point
        /// </summary>
        public static Point ParsePoint(string s)
        {
            Point v = new Point();
            string[] parts = s.Split(DIVIDER);
            // Uses the current culture, unlike ParseVector3. Fewer than two parts throws.
            v.X = int.Parse(parts[0]);
            v.Y = int.Parse(parts[1]);
            return v;
        }

        /// <summary>
        /// Projects a point from world space to screen space.  This is accurate for 
        /// only one axis.  That means that this will give the correct pixel width
        /// of a world space square, (not rectangle).  It's very useful for doing
        /// collision detection.
        /// </summary>
        public static float ProjectWorldRadius(float worldRadius)
        {
            Vector3 worldVector = new Vector3(worldRadius, 0, 0);
            Vector2 projectedVector = BaseGame.GraphicsManager.ProjectVector(worldVector);
            Vector2 orig = BaseGame.GraphicsManager.ProjectVector(Vector3.Zero);
            projectedVector -= orig;
            // Gives the on-screen pixel length of a world-space X offset at the origin. Both
            // points are projected so that the screen offset cancels out.
            return projectedVector.Length();
        }

        public static void CreateWorldMatrix(
            ref Vector3 trans, 
            ref Vector3 rotation,
            float scale,
            out Matrix world)
        {
            // Composes scale, then rotation, then translation. The identity parts are skipped to
            // save the matrix multiplies.
            Matrix.CreateTranslation(ref trans, out world);

            if (rotation != Vector3.Zero)
            {
                Matrix rot =
                    Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
                world = rot * world;
            }

            if (scale != 1f)
            {
                Matrix scaleMatrix = Matrix.CreateScale(scale);
                world = scaleMatrix * world;
            }
        }

        /// <summary>
        /// Returns true is x is a power of 2
        /// </summary>
        public static bool IsPowerOf2(int x)
        {
            // x & (x-1) clears the lowest set bit. For 8 that is 1000 & 0111 = 0, so 8 is a power
            // of two. Zero is excluded explicitly. Negative inputs give false, except
            // int.MinValue, which gives true.
            return (x != 0) && ((x & (x - 1)) == 0);
        }

        /// <summary>
        /// Clamps value to min or max
        /// </summary>
        public static int Clamp(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Wraps value to min or max
        /// </summary>
        public static int Wrap(int value, int min, int max)
        {
            // Both ends are in range. With min 0 and max 10, -3 becomes 8, -15 becomes 7 and 11
            // becomes 0.
            while (value < min)
            {
                value += max - min + 1;
            }
            while (value > max)
            {
                value -= max - min + 1;
            }
            return value;
        }

        public static string PointToString(Point p)
        {
            return string.Concat(
                p.X,
                DIVIDER,
                p.Y);
        }

        public static string VectorToString(Vector3 v)
        {
            // Invariant culture, as ParseVector3 reads it back.
            return string.Concat(
                v.X.ToString(System.Globalization.CultureInfo.InvariantCulture),
                DIVIDER,
                v.Y.ToString(System.Globalization.CultureInfo.InvariantCulture),
                DIVIDER,
                v.Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        #region Randoms
        private static Random random = new Random();

        public static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static int RandomBetween(int min, int max)
        {
            // The upper bound is exclusive, unlike the float version, whose range covers max only
            // in the limit.
            return random.Next(min, max);
        }

        public static Vector3 RandomDirection3D()
        {
            float x, y, z;
            Vector3 direction;
            x = RandomBetween(-1f, 1f);
            // Y is drawn from [0, 1), so directions point into the upper hemisphere. An all-zero
            // draw normalizes to NaN.
            y = RandomBetween(0f, 1f);
            z = RandomBetween(-1f, 1f);
            direction = new Vector3(x, y, z);
            direction.Normalize();
            return direction;
        }
        #endregion

        public static string GenerateObjectID()
        {
            string id =
                "object_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return id;
        }
    }
}
