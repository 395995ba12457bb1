/*
 * Moves a sprite through a queue of 2D points. WaypointManager creates a WaypointList and picks a
 * linear or steering behavior from the settings. On each Update, it drops the front point once the
 * owner's Position_Polar is within DestinationLimit of it. Otherwise, it lets the behavior update
 * and then moves the owner by Velocity_Polar times MoveSpeed times the frame's elapsed seconds.
 * Speed limits come from the owner's sprite settings.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace SharedCode.Waypoints
{
    //different types of strategies for movement.
    public enum BehaviorType
    {
        Linear,
        Steering,
    }

    public class WaypointListSettings
    {
        public BehaviorType BehaviorType = BehaviorType.Steering;
        /// <summary>
        /// This is the distance below which the front waypoint counts as reached and is removed.
        /// </summary>
        public float DestinationLimit = 1f;
        public float MaxAngularVelocity = MathHelper.ToRadians(135);
    }

    //a list of waypoints to take and a behavior with which to travel those points.
    public class WaypointManager
    {
        public WaypointList waypointList; //list of points.
        public float MoveSpeed = 0f;
        public float MaxMoveSpeedDelta
        {
            get 
            { 
                // Half of the owner's configured velocity value; for example, a value of 10 allows
                // a change of 5.
                return mOwner.m_SpriteSettings.m_velocityValue / 2;
            }
        }
        public float MaxMoveSpeed
        {
            get 
            {
                return mOwner.m_SpriteSettings.m_velocityValue;
            }
        }

        public WaypointListSettings mWaypointListSettings;
        public SpriteBase mOwner;
        public Behavior currentBehavior;

        public WaypointManager(WaypointListSettings waypointListSettings, SpriteBase owner)
        {
            waypointList = new WaypointList();
            mOwner = owner;
            mWaypointListSettings = waypointListSettings;
            switch (waypointListSettings.BehaviorType)
            {
                case BehaviorType.Linear:
                    currentBehavior = new LinearBehavior(this);
                    break;
                case BehaviorType.Steering:
                    currentBehavior = new SteeringBehavior(this);
                    break;
                // Any other behavior type leaves currentBehavior null, and Update then moves the
                // owner without running a behavior.
                default:
                    break;
            }
        }
        /// <summary>
        /// This list is static, so EnqueueAndRecord adds the point to one list shared by every
        /// manager, as well as to this manager's queue.
        /// </summary>
        static List<Vector2> mPositions = new List<Vector2>();
        public void EnqueueAndRecord(Vector2 position)
        {
            mPositions.Add(position);
            waypointList.Enqueue(position);
        }
        public void Enqueue(Vector2 position)
        {
            waypointList.Enqueue(position);
        }

        public void Draw2DContent()
        {
            waypointList.Draw();
        }
        //update tick. try to move owner toward the destination.
        public void Update()
        {
            // Elapsed seconds make movement independent of frame rate; for example, velocity (1,
            // 0), MoveSpeed 10 and 0.016 s move the owner by (0.16, 0).
            float elapsed = (float)Shared.mGameTime.ElapsedGameTime.TotalSeconds;

            //if there are any waypoints in the list...
            if (waypointList.Count > 0)
            {
                //if we are near the waypoint, consider it accomplished and discharged.
                if (Vector2.Distance(mOwner.Position_Polar, waypointList.Peek()) < mWaypointListSettings.DestinationLimit)
                    waypointList.Dequeue();

                //otherwise move closer to point.
                else
                {
                    // The behavior runs before the position step, so anything it changes this
                    // frame is used in the same frame's move.
                    if (currentBehavior != null)
                    {
                        currentBehavior.Update(Shared.mGameTime);
                    }
                    //update our position
                    mOwner.Position_Polar = mOwner.Position_Polar + (mOwner.Velocity_Polar * MoveSpeed) * elapsed;
                }


            }
        }
    }
}
