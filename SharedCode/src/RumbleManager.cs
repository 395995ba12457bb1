/*
 * Keeps a fixed pool of Rumble objects and a queue of the idle ones. Add takes an idle instance,
 * configures it and activates it. Update advances the active instances each frame and returns
 * finished ones to the queue. Reset stops every motor and puts all instances back. Sequential
 * rumbles play one at a time, while asynchronous ones run together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SharedCode
{
    public class RumbleManager
    {
        private Rumble[] m_rumbles;
        /// <summary>
        /// Holds only idle instances; an instance is enqueued again just when it stops being
        /// active, so none appears twice.
        /// </summary>
        private Queue<Rumble> m_freeRumbles; 

        public RumbleManager(int capacity)
        {
            try
            {
                m_rumbles = new Rumble[capacity];
                m_freeRumbles = new Queue<Rumble>(capacity);

                for (int i = 0; i < m_rumbles.Length; i++)
                {
                    m_rumbles[i] = new Rumble();
                    m_freeRumbles.Enqueue(m_rumbles[i]);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Add(PlayerIndex index, Vector2 vibration, Rumble.Interval interval, int duration, Rumble.OrderType sequence)
        {
            try
            {
                // When the pool is exhausted the request is dropped: the exception thrown below is
                // caught and passed to Error.Write_Ex, so callers see no failure.
                if (m_freeRumbles.Count > 0)
                {
                    Rumble r = m_freeRumbles.Dequeue();
                    r.m_index = index;
                    r.m_vibration = vibration;
                    r.m_interval = interval;
                    r.m_duration = duration;
                    r.m_sequence = sequence;
                    // m_started is left alone here because it is already false: Rumble.Update and
                    // Reset clear it before an instance returns to the queue.
                    r.m_Active = true;
                }
                else
                {
                    throw new Exception("No more free Rumble instances in m_freeRumbles");
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Reset()
        {
            try
            {
                // The queue is emptied first so that re-enqueuing every slot below cannot leave
                // duplicates.
                m_freeRumbles.Clear();
                for (int i = 0; i < m_rumbles.Length; i++)
                {
                    GamePad.SetVibration(m_rumbles[i].m_index, 0, 0);
                    m_rumbles[i].m_Active = false;
                    m_rumbles[i].m_started = false;
                    m_freeRumbles.Enqueue(m_rumbles[i]);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Update(GameTime gameTime)
        {
            try
            {
                for (int i = 0; i < m_rumbles.Length; i++)
                {
                    // Only the first active sequential rumble by array index is advanced, and then
                    // the loop stops. The next one starts on a later frame, so slot order, not the
                    // order of Add calls, decides which plays first.
                    if (m_rumbles[i].m_Active && m_rumbles[i].m_sequence == Rumble.OrderType.sequential)
                    {
                        m_rumbles[i].Update(gameTime);
                        if (!m_rumbles[i].m_Active) // not active anymore then enqueue free
                            m_freeRumbles.Enqueue(m_rumbles[i]);
                        break;
                    }
                }
                for (int i = 0; i < m_rumbles.Length; i++)
                {
                    if (m_rumbles[i].m_Active && m_rumbles[i].m_sequence == Rumble.OrderType.asynchronous)
                    {
                        m_rumbles[i].Update(gameTime);
                        if (!m_rumbles[i].m_Active) // not active anymore then enqueue free
                            m_freeRumbles.Enqueue(m_rumbles[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
