using System;
using Microsoft.Xna.Framework;

namespace SharedCode
{
	/// <summary>
	/// Used to track time duration events.
	/// </summary>
	public class Timer
	{
		#region Event handling

		/// <summary>
		/// Delegate type for the TimerEnded event.
		/// </summary>
		/// <param name="sender">The Timer whose fuse is fizzling.</param>
		public delegate void TimerEnded_EventHandler(Timer sender);

		/// <summary>
		/// Fires once the Timer has reached its fuse length.
		/// </summary>
		public event TimerEnded_EventHandler TimerEnded;

		#endregion

		#region Constructor(s)
		public Timer() { }
		/// <summary>
		/// A continuous timer is not disabled when it fires.
		/// </summary>
		public Timer(bool continuous)
		{
			m_Continuous = continuous;
		}
		#endregion

		#region Members
		/// <summary>
		/// If false, the timer will do nothing.
		/// </summary>
		public bool m_Enabled = false;

		/// <summary>
		/// The most recent time at which the Timer was started;
		/// the beginning of the current count.
		/// </summary>
		protected TimeSpan m_startTime = TimeSpan.Zero;

		/// <summary>
		/// The length of the Timer's fuse.
		/// </summary>
		protected int m_fuseMilliseconds;
		/// <summary>
		/// Continuous flag
		/// </summary>
		public bool m_Continuous = false;
		#endregion

		#region Public Members

		/// <summary>
		/// Returns the time elapsed since the Timer was started.
		/// </summary>
		public int ElapsedTime()
		{
			// Measured from the last start time even while the timer is disabled.
			return Shared.SubtractTime(Shared.mGameTime.TotalGameTime, m_startTime);
		}

		/// <summary>
		/// Starts a Timer sequence running (re-starts the clock).
		/// </summary>
		public void Start(int fuseLength)
		{
			this.m_Enabled = true;
			this.m_startTime = Shared.mGameTime.TotalGameTime;
			this.m_fuseMilliseconds = fuseLength;
		}

		/// <summary>
		/// Starts a Timer sequence running.
		/// </summary>
		/// <param name="startTime">The current game time stamp.</param>
		/// <param name="fuseLength">The timer duration (in milliseconds).</param>
		public void Start(TimeSpan startTime, int fuseLength)
		{
			this.m_Enabled = true;
			this.m_startTime = startTime;
			this.m_fuseMilliseconds = fuseLength;
		}

		/// <summary>
		/// Also overwrites the continuous flag, which the other Start overloads leave as it was.
		/// </summary>
		public void Start(TimeSpan startTime, int fuseLength, bool continuous)
		{
			this.m_Enabled = true;
			this.m_startTime = startTime;
			this.m_fuseMilliseconds = fuseLength;
			this.m_Continuous = continuous;
		}

		/// <summary>
		/// Stops the Timer without triggering its 
		/// associated event and resets it.
		/// </summary>
		public void Reset()
		{
			this.m_Enabled = false;
			this.m_startTime = TimeSpan.Zero;
			this.m_fuseMilliseconds = 0;
		}

		/// <summary>
		/// Determines if the Timer's current fuse length
		/// has been exceeded by the elapsed time.
		/// </summary>
		/// <returns>True if the Timer disengages; false otherwise.</returns>
		public bool Update()
		{
			try
			{
				if (!this.m_Enabled)
					return false;

                // A continuous timer restarts from the time it fired, so it fires once per fuse.
                if (Shared.SubtractTime(Shared.mGameTime.TotalGameTime, m_startTime) >= m_fuseMilliseconds)
				{
					if (this.m_Enabled)
					{
						if (m_Continuous == false) //if the timer is not looping... 
						{
							this.m_Enabled = false; //disable it
						}
						else
						{
							this.m_startTime = Shared.mGameTime.TotalGameTime;
						}

						if (this.TimerEnded != null)
							this.TimerEnded(this);
					}

					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
			return false;
		}

		#endregion
	}
	/// <summary>
	/// Timer bound to one sprite by its index. Its TimerEnded hides the base event, and both fire:
	/// the base event fires inside base.Update, then this one.
	/// </summary>
	public class SpriteTimer : Timer
	{
		#region Event handling

		/// <summary>
		/// Delegate type for the TimerEnded event.
		/// </summary>
        /// <param name="sender">The Timer whose fuse is fizzling.</param>
        public delegate void TimerEnded_EventHandler(SpriteTimer sender, int AllSpritesIndex_owner, Vector3 PositionOffset);

		/// <summary>
		/// Fires once the Timer has reached its fuse length.
		/// </summary>
		public event TimerEnded_EventHandler TimerEnded;

		#endregion

		#region Constructor(s)
		/// <summary>
		/// Only the owner's index is kept, and the sprite is looked up again through the collision
		/// manager on each Start.
		/// </summary>
		public SpriteTimer(SpriteBase owner)
        {
            try
            {
                m_AllSpritesIndex_owner = owner.m_AllSpritesIndex;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
		}
		#endregion

		#region Members
		/// <summary>
		/// The position offset passed to subscribers when the timer ends.
		/// </summary>
		Vector3 m_positionOffset = Vector3.Zero;
        int m_AllSpritesIndex_owner = -1;

		#endregion

		#region Public Members

		/// <summary>
		/// Starts a Timer sequence running.
		/// </summary>
		public void Start(TimeSpan startTime, int fuseLength)
        {
            try
            {
                // The owner is marked Queued before the timer starts.
                Shared.mCollisionManager.GetSpriteBase(m_AllSpritesIndex_owner).m_SpriteState = SpriteState.Queued;
                // This overload keeps any position offset from an earlier Start.
                base.Start(startTime, fuseLength);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
		}

		/// <summary>
		/// Starts a Timer sequence running.
		/// </summary>
		public void Start(TimeSpan startTime, int fuseLength, Vector3 positionOffset)
        {
            try
            {
                Shared.mCollisionManager.GetSpriteBase(m_AllSpritesIndex_owner).m_SpriteState = SpriteState.Queued;
                m_positionOffset = positionOffset;
                base.Start(startTime, fuseLength);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
		}

        new public void Reset()
        {
            base.Reset();
        }

		/// <summary>
		/// Determines if the Timer's current fuse length
		/// has been exceeded by the elapsed time.
		/// </summary>
		/// <returns>True if the Timer disengages; false otherwise.</returns>
        new public bool Update()
		{
			try
            {
                if (!m_Enabled)
                    return false;

                if (base.Update())
				{
					if (this.TimerEnded != null)
					{
                        this.TimerEnded(this, m_AllSpritesIndex_owner, m_positionOffset);
					}
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
			return false;
		}

		#endregion
	}
    /// <summary>
    /// Watches how far the owning sprite has moved from a start point and raises SpriteRangeHit
    /// once when it reaches Range.
    /// </summary>
    public class SpriteRange
    {
        #region Event handling
        //called when a sprite reaches max range
        public delegate void SpriteRangeHit_EventHandler(SpriteRange sender, ref SpriteBase owner, Vector3 position);
        public event SpriteRangeHit_EventHandler SpriteRangeHit;
        #endregion
        private Vector3 m_origin;
        private float m_range;
        private bool m_enabled;
        int m_AllSpritesIndex_owner = -1;

        public SpriteRange(SpriteBase owner)
        {
            m_AllSpritesIndex_owner = owner.m_AllSpritesIndex;
        }

        public float Range
        {
            get { return m_range; }
            set { m_range = value; }
        }

        #region Members

        /// <summary>
        /// Starts the range counter running.
        /// </summary>
        public void Start(Vector3 origin)
        {
            // Reuses the last range. If none was ever set it is 0, so the event fires on the first
            // Update.
            Start(origin, m_range);
        }
        public void Start(Vector3 origin, float range)
        {
            try
            {
                m_origin = origin;
                m_range = range;
                m_enabled = true;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public void Update()
        {
            try
            {
                if (!m_enabled)
                    return;

                SpriteBase spriteBase;
                Shared.mCollisionManager.GetSpriteBase(m_AllSpritesIndex_owner, out spriteBase);
                // Distance is measured from the sprite's center, but the event is passed
                // m_position_cartesian.
                if (Vector3.Subtract(spriteBase.Center_Cartesian, m_origin).Length() >= m_range && this.SpriteRangeHit != null)
                {
                    this.SpriteRangeHit(this, ref spriteBase, spriteBase.m_position_cartesian);
                    // The range disables itself only after raising the event, so with no
                    // subscriber it keeps checking every frame.
                    m_enabled = false;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        #endregion
    }
}
