using System;

namespace SharedCode.Weapons
{
    /// <summary>
    /// Settings of a proximity detonator; the detonator in this game reads none.
    /// </summary>
    public class ProximitySettings
    {
    }

    /// <summary>
    /// Base of a mine's trigger: a subclass decides in Update when the owner detonates, and can
    /// run a detonation delay on m_detonationTimer.
    /// </summary>
    public class ProximityDetonatorBase
    {
        public ProximitySettings m_proximitySettings;
        public Timer m_detonationTimer;

        public ProximityDetonatorBase(ProximitySettings proximitySettings)
        {
            m_proximitySettings = proximitySettings;
        }

        /// <summary>
        /// Runs the detonation timer, which raises its TimerEnded event when the delay is over.
        /// </summary>
        public virtual void Update(SpriteBase owner)
        {
            try
            {
                if (m_detonationTimer != null)
                {
                    m_detonationTimer.Update();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
