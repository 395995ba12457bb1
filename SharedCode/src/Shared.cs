using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// Game-wide state and helpers. Two coordinate spaces are used: polar (screen pixels, origin
    /// top-left, y down) and cartesian (world units of one pixel, origin at the screen centre, y
    /// up).
    /// </summary>
    public static class Shared
    {
        /// <summary>
        /// Time unit of a QueueManager entry; ByUpdates counts Update calls.
        /// </summary>
        public enum Interval { Minutes = 0, Seconds = 1, Milliseconds = 2, TotalMilliseconds = Milliseconds, TotalSeconds = Seconds, ByUpdates = 4 }

        /// <summary>
        /// Rectangle in cartesian space: Top is y and Bottom is y - height, since y grows upward.
        /// </summary>
        public struct CartesianRectangle
        {
            public int X, Y, Width, Height;

            public CartesianRectangle(int x, int y, int width, int height)
            {
                X = x;
                Y = y;
                Width = width;
                Height = height;
            }
            public int Left { get { return X; } }
            public int Right { get { return X + Width; } }
            public int Top { get { return Y; } }
            public int Bottom { get { return Y - Height; } }
        }

        public static Game mGame;
        public static GameTime mGameTime;
        public static SpriteBatch mSpriteBatch;
        public static CollisionManager mCollisionManager;
        public static Camera mCamera;
        public static Matrix MatView;
        public static Matrix MatProj;
        public static Matrix MatProj_Orthographic;
        public static float mZTranslation;
        public static Random mRandom = new Random();

        public static Rectangle mBounds2D_Screen;
        public static Rectangle mBounds2D_SafeArea;
        public static Vector2 Center2D_Screen;
        public static CartesianRectangle mBounds3D_Screen_Cartesian;
        public static CartesianRectangle mBounds3D_SafeArea_Cartesian;

        /// <summary>
        /// Frames drawn during the last whole second.
        /// </summary>
        public static int mFrameRate;
        static int mFrameCounter;
        static TimeSpan mFrameRateElapsed = TimeSpan.Zero;

        public static ContentManager Content
        {
            get { return mGame.Content; }
        }

        /// <summary>
        /// The safe area is the title-safe inner 80% of the screen (a 10% margin on each side).
        /// </summary>
        public static void Bounds_Set(int width, int height)
        {
            try
            {
                mBounds2D_Screen = new Rectangle(0, 0, width, height);
                mBounds2D_SafeArea = new Rectangle(width / 10, height / 10, width - (width / 10) * 2, height - (height / 10) * 2);
                Center2D_Screen = new Vector2(width * 0.5f, height * 0.5f);
                mBounds3D_Screen_Cartesian = new CartesianRectangle(-width / 2, height / 2, width, height);
                mBounds3D_SafeArea_Cartesian = new CartesianRectangle(mBounds2D_SafeArea.X - width / 2, height / 2 - mBounds2D_SafeArea.Y, mBounds2D_SafeArea.Width, mBounds2D_SafeArea.Height);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public static void FrameRate_Update(GameTime gameTime)
        {
            mFrameRateElapsed += gameTime.ElapsedGameTime;
            if (mFrameRateElapsed >= TimeSpan.FromSeconds(1))
            {
                mFrameRateElapsed -= TimeSpan.FromSeconds(1);
                mFrameRate = mFrameCounter;
                mFrameCounter = 0;
            }
        }
        public static void FrameRate_Draw()
        {
            mFrameCounter++;
        }

        /// <summary>
        /// Whole milliseconds from since to the current frame's total game time.
        /// </summary>
        public static int SubtractTime(TimeSpan since)
        {
            return SubtractTime(mGameTime.TotalGameTime, since);
        }
        public static int SubtractTime(TimeSpan current, TimeSpan start)
        {
            return (int)current.Subtract(start).TotalMilliseconds;
        }

        public static float RandomF(float min, float max)
        {
            return min + (float)mRandom.NextDouble() * (max - min);
        }
        public static float WrapAngle(float radians)
        {
            return MathHelper.WrapAngle(radians);
        }

        public static Vector2 Calculate2DCoordinates(Vector3 cartesian)
        {
            return new Vector2(cartesian.X + mBounds2D_Screen.Width * 0.5f, mBounds2D_Screen.Height * 0.5f - cartesian.Y);
        }
        public static Vector3 Calculate3DCoordinates(Vector2 polar)
        {
            return new Vector3(polar.X - mBounds2D_Screen.Width * 0.5f, mBounds2D_Screen.Height * 0.5f - polar.Y, 0);
        }

        /// <summary>
        /// Unit direction from origin to destination (NaN when they are equal).
        /// </summary>
        public static Vector3 CalculateVelocityToDestination(Vector3 destination, Vector3 origin)
        {
            return Vector3.Normalize(destination - origin);
        }
        public static Vector2 CalculateVelocityToDestination(Vector2 destination, Vector2 origin)
        {
            return Vector2.Normalize(destination - origin);
        }
        public static void ApplySpeedToVelocity3(ref Vector3 velocity, float speed, out Vector3 result)
        {
            result = velocity * speed;
        }
        public static double CalculateAngleFromVelocity(Vector2 velocity)
        {
            return Math.Atan2(velocity.Y, velocity.X);
        }
        public static Vector2 CalculateVelocityFromAngle(double radians)
        {
            return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
        }
        /// <summary>
        /// The side opposite the angle in a right triangle whose adjacent side is given.
        /// </summary>
        public static float CalculateRightTriangle_OppositeSideFromAngleAndAdjacentSide(float adjacentSide, float angle)
        {
            return adjacentSide * (float)Math.Tan(angle);
        }

        /// <summary>
        /// Separating-axis test of two rectangles, each rotated by its angle about its own centre.
        /// </summary>
        public static bool CheckCollisionRotatedRectangles(Rectangle a, float rotationA, Rectangle b, float rotationB)
        {
            Vector2[] cornersA = GetRotatedCorners(a, rotationA);
            Vector2[] cornersB = GetRotatedCorners(b, rotationB);
            Vector2[] axes = { cornersA[1] - cornersA[0], cornersA[3] - cornersA[0], cornersB[1] - cornersB[0], cornersB[3] - cornersB[0] };
            foreach (Vector2 axis in axes)
            {
                float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
                for (int i = 0; i < 4; i++)
                {
                    float pA = Vector2.Dot(cornersA[i], axis);
                    float pB = Vector2.Dot(cornersB[i], axis);
                    minA = Math.Min(minA, pA); maxA = Math.Max(maxA, pA);
                    minB = Math.Min(minB, pB); maxB = Math.Max(maxB, pB);
                }
                if (maxA < minB || maxB < minA)
                {
                    return false;
                }
            }
            return true;
        }
        static Vector2[] GetRotatedCorners(Rectangle r, float rotation)
        {
            Vector2 center = new Vector2(r.X + r.Width * 0.5f, r.Y + r.Height * 0.5f);
            Matrix m = Matrix.CreateRotationZ(rotation);
            Vector2[] corners = { new Vector2(r.Left, r.Top), new Vector2(r.Right, r.Top), new Vector2(r.Right, r.Bottom), new Vector2(r.Left, r.Bottom) };
            for (int i = 0; i < 4; i++)
            {
                corners[i] = center + Vector2.Transform(corners[i] - center, m);
            }
            return corners;
        }

        public static bool IsVectorInRectangle(Vector3 vector, Rectangle rectangle)
        {
            return rectangle.Contains(new Vector2(vector.X, vector.Y));
        }
        /// <summary>
        /// True when the two rectangles overlap.
        /// </summary>
        public static bool IsRectangleInRectangle(Rectangle a, Rectangle b)
        {
            return a.Intersects(b);
        }

        /// <summary>
        /// A point on the unit circle that turns at speed radians per second of game time.
        /// </summary>
        public static Vector2 MoveInCircle(float speed)
        {
            return CalculateVelocityFromAngle(mGameTime.TotalGameTime.TotalSeconds * speed);
        }
    }
}
