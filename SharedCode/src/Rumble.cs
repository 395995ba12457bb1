/*
 * Times one gamepad vibration for one player. When activated, it turns the motors on, waits until
 * a duration in minutes, seconds or milliseconds has passed in game time, then turns the motors
 * off and deactivates itself. Its fields are internal so that RumbleManager can configure
 * instances directly and read back m_Active and m_sequence.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SharedCode
{
    public class Rumble
    {
        public enum Interval { Minutes, Seconds, Milliseconds }
        public enum OrderType { sequential, asynchronous }

        internal PlayerIndex m_index;
        internal Vector2 m_vibration;
        internal TimeSpan m_startTime;
        internal Interval m_interval;
        internal int m_duration;
        internal bool m_started;
        internal OrderType m_sequence;
        internal bool m_Active;

        public Rumble()
        {
            
        }

        public void Update(GameTime gameTime)
        {
            if (!m_Active)
                return;

            try
            {
                TimeSpan currentTime = gameTime.TotalGameTime;
                // The first update after activation only records the start time and starts the
                // motors; elapsed time is checked from the next call on.
                if (!m_started)
                {
                    m_started = true;
                    m_startTime = currentTime;
                    GamePad.SetVibration(m_index, m_vibration.X, m_vibration.Y);
                    return;
                }
                bool conditionMet = false;
                switch (m_interval)
                {
                    case Interval.Minutes:
                        conditionMet = (currentTime.Subtract(m_startTime).Minutes >= m_duration);
                        break;
                    case Interval.Seconds:
                        conditionMet = ((currentTime.Subtract(m_startTime).Minutes * 60) + (currentTime.Subtract(m_startTime).Seconds) >= m_duration);
                        break;
                    case Interval.Milliseconds:
                        // Elapsed time is rebuilt from the TimeSpan components, so 1 min 2.25 s
                        // gives ((1*60)+2)*1000+250 = 62250 ms, which is then compared with
                        // m_duration.
                        conditionMet = (((currentTime.Subtract(m_startTime).Minutes * 60) + (currentTime.Subtract(m_startTime).Seconds)) * 1000) + (currentTime.Subtract(m_startTime).Milliseconds) >= m_duration;
                        break;
                }
                // Clearing m_started as well as m_Active lets the owner reuse this instance,
                // because its next activation will record a fresh start time.
                if (conditionMet)
                {
                    GamePad.SetVibration (m_index, 0, 0);
                    m_Active = false;
                    m_started = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is handed to Error.Write_Ex and goes no further, so the caller's
                // frame continues.
                Error.Write_Ex(ex);
            }
        }
    }
}
