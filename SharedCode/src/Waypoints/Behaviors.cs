/*
 * Movement behaviors driven by a waypoint manager. Constructing any behavior sets the manager's
 * move speed to its maximum, and Update steers the owner each frame.
 */
using Microsoft.Xna.Framework;

namespace SharedCode.Waypoints
{
	public abstract class Behavior
	{
		protected WaypointManager mWaypointManager;

		protected Behavior(WaypointManager manager)
		{
			mWaypointManager = manager;
			mWaypointManager.MoveSpeed = mWaypointManager.MaxMoveSpeed;
		}
		
		public abstract void Update(GameTime gameTime);
	}

	internal class LinearBehavior : Behavior
	{
		public LinearBehavior(WaypointManager manager) : base(manager)
		{
		}
		public override void Update(GameTime gameTime)
		{
			// Waypoint minus position, normalized: a unit velocity toward the waypoint returned by
			// Peek, so going from (0,0) toward (3,4) gives (0.6,0.8).
			Vector2 vector = -(mWaypointManager.mOwner.Position_Polar - mWaypointManager.waypointList.Peek());
			vector.Normalize();
			mWaypointManager.mOwner.Velocity_Polar = vector;
		}
	}
}
