using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Waypoints
{
    /// <summary>
    /// The points a sprite still has to visit, in order (screen coordinates). Draw marks each one
    /// with a small square in the batch the caller has begun.
    /// </summary>
    public class WaypointList : Queue<Vector2>
    {
        const int mMarkerSize = 4;
        Texture2D m_marker;

        public void LoadContent()
        {
            try
            {
                m_marker = new Texture2D(Shared.mGame.GraphicsDevice, 1, 1);
                m_marker.SetData(new Color[] { Color.White });
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Draw()
        {
            if (m_marker == null)
            {
                return;
            }
            foreach (Vector2 point in this)
            {
                Shared.mSpriteBatch.Draw(m_marker, new Rectangle((int)point.X - mMarkerSize / 2, (int)point.Y - mMarkerSize / 2, mMarkerSize, mMarkerSize), Color.White);
            }
        }
    }

    /// <summary>
    /// Turns the owner toward the next waypoint at no more than MaxAngularVelocity radians per
    /// second, and changes the move speed by at most MaxMoveSpeedDelta per second: full speed when
    /// facing the waypoint, slower while turning, none when facing away.
    /// </summary>
    internal class SteeringBehavior : Behavior
    {
        public SteeringBehavior(WaypointManager manager) : base(manager)
        {
        }

        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector2 toWaypoint = mWaypointManager.waypointList.Peek() - mWaypointManager.mOwner.Position_Polar;
            Vector2 velocity = mWaypointManager.mOwner.Velocity_Polar;
            float goalHeading = (float)Shared.CalculateAngleFromVelocity(toWaypoint);
            float heading = (velocity == Vector2.Zero) ? goalHeading : (float)Shared.CalculateAngleFromVelocity(velocity);
            float turn = MathHelper.WrapAngle(goalHeading - heading);
            float maxTurn = mWaypointManager.mWaypointListSettings.MaxAngularVelocity * elapsed;
            heading += MathHelper.Clamp(turn, -maxTurn, maxTurn);
            mWaypointManager.mOwner.Velocity_Polar = Shared.CalculateVelocityFromAngle(heading);

            float goalSpeed = mWaypointManager.MaxMoveSpeed * Math.Max(0f, (float)Math.Cos(turn));
            float maxDelta = mWaypointManager.MaxMoveSpeedDelta * elapsed;
            mWaypointManager.MoveSpeed += MathHelper.Clamp(goalSpeed - mWaypointManager.MoveSpeed, -maxDelta, maxDelta);
        }
    }
}
