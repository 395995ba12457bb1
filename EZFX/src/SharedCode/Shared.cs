using System;
using Microsoft.Xna.Framework;

namespace EZFX.SharedCode
{
    /// <summary>
    /// Random source and geometry helpers of the particle emitters.
    /// </summary>
    public static class Shared
    {
        public static System.Random Random = new System.Random();

        public static float RandomF(float min, float max)
        {
            return min + (float)Random.NextDouble() * (max - min);
        }

        public static double RandomD(double min, double max)
        {
            return min + Random.NextDouble() * (max - min);
        }

        public static Vector2 GetRandomPositionOnCircle(float radius, Vector2 origin)
        {
            return origin + CalculateVelocityFromAngle(RandomF(0, MathHelper.TwoPi)) * radius;
        }

        public static Vector2 GetRandomPositionWithinCircle(float radius, Vector2 origin)
        {
            // The square root spreads the points evenly over the area instead of crowding the centre.
            return origin + CalculateVelocityFromAngle(RandomF(0, MathHelper.TwoPi)) * (radius * (float)Math.Sqrt(Random.NextDouble()));
        }

        /// <summary>
        /// A point on the upper half of the circle's edge as seen on screen (y grows downward).
        /// </summary>
        public static Vector2 GetRandomPositionOnHalfCircle(float radius, Vector2 origin)
        {
            return origin + CalculateVelocityFromAngle(RandomF(MathHelper.Pi, MathHelper.TwoPi)) * radius;
        }

        public static Vector2 GetRandomPositionOnRectangle(Rectangle rectangle)
        {
            // A distance along the perimeter, walked from the top-left corner clockwise.
            float distance = RandomF(0, 2 * (rectangle.Width + rectangle.Height));
            if (distance < rectangle.Width)
                return new Vector2(rectangle.Left + distance, rectangle.Top);
            distance -= rectangle.Width;
            if (distance < rectangle.Height)
                return new Vector2(rectangle.Right, rectangle.Top + distance);
            distance -= rectangle.Height;
            if (distance < rectangle.Width)
                return new Vector2(rectangle.Right - distance, rectangle.Bottom);
            distance -= rectangle.Width;
            return new Vector2(rectangle.Left, rectangle.Bottom - distance);
        }

        public static Vector2 GetRandomPositionWithinRectangle(Rectangle rectangle)
        {
            return new Vector2(RandomF(rectangle.Left, rectangle.Right), RandomF(rectangle.Top, rectangle.Bottom));
        }

        public static Vector2 GetRandomPositionBetweenTwoPoints(Vector2 start, Vector2 end)
        {
            return Vector2.Lerp(start, end, (float)Random.NextDouble());
        }

        /// <summary>
        /// A point on the triangle's edges, each edge chosen in proportion to its length.
        /// </summary>
        public static Vector2 GetRandomPositionOnTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            float a = Vector2.Distance(p1, p2);
            float b = Vector2.Distance(p2, p3);
            float distance = RandomF(0, a + b + Vector2.Distance(p3, p1));
            if (distance < a)
                return GetRandomPositionBetweenTwoPoints(p1, p2);
            if (distance < a + b)
                return GetRandomPositionBetweenTwoPoints(p2, p3);
            return GetRandomPositionBetweenTwoPoints(p3, p1);
        }

        public static Vector2 GetRandomPositionWithinTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            float u = (float)Random.NextDouble();
            float v = (float)Random.NextDouble();
            // Folds the far half of the parallelogram back into the triangle.
            if (u + v > 1)
            {
                u = 1 - u;
                v = 1 - v;
            }
            return p1 + (p2 - p1) * u + (p3 - p1) * v;
        }

        /// <summary>
        /// destination turned about origin by the given degrees.
        /// </summary>
        public static Vector2 CalculateOffsetDestinationFromOriginByRotation(Vector2 origin, Vector2 destination, float degrees)
        {
            return origin + Vector2.Transform(destination - origin, Matrix.CreateRotationZ(MathHelper.ToRadians(degrees)));
        }

        public static Vector2 CalculateDestinationFromOriginForVelocityAndDistance(Vector2 origin, Vector2 velocity, float distance)
        {
            return origin + Vector2.Normalize(velocity) * distance;
        }

        /// <summary>
        /// Unit vector for an angle in radians.
        /// </summary>
        public static Vector2 CalculateVelocityFromAngle(float radians)
        {
            return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
        }
    }
}
