using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SharedCode
{
    /// <summary>
    /// One game pad's state this frame and last frame. Each frame: SetState_Current, read the
    /// buttons, then EqualizeStates so that the next frame sees only new presses.
    /// </summary>
    public class ControllerState
    {
        PlayerIndex m_playerIndex;
        GamePadState m_current;
        GamePadState m_last;

        /// <summary>
        /// A controller with no pad of its own (a remote player); its state is set from outside.
        /// </summary>
        public ControllerState()
        {
        }
        public ControllerState(PlayerIndex playerIndex)
        {
            m_playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return m_playerIndex; }
        }
        public GamePadState CurrentState
        {
            get { return m_current; }
        }

        public void SetState_Current()
        {
            try
            {
                m_current = GamePad.GetState(m_playerIndex);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void SetState_Current(GamePadState state)
        {
            m_current = state;
        }
        public void EqualizeStates()
        {
            m_last = m_current;
        }

        /// <summary>
        /// True only on the frame the button goes down.
        /// </summary>
        public bool IsButtonPressed(Buttons button)
        {
            return m_current.IsButtonDown(button) && !m_last.IsButtonDown(button);
        }
        /// <summary>
        /// With held true, true on every frame the button is down; otherwise as IsButtonPressed.
        /// </summary>
        public bool IsButtonPressed(Buttons button, bool held)
        {
            if (held)
            {
                return m_current.IsButtonDown(button);
            }
            return IsButtonPressed(button);
        }
    }
}
