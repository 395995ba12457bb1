/*
 * Pools floating text. TextSpriteManager builds a fixed number of TextSprite objects up front and
 * hands out free ones from a queue in Add. On each Update every live sprite moves by its velocity
 * and asks its TextSpriteLifeTimer whether its lifetime is over; when it is, the manager puts that
 * sprite back on the free queue. The timer lowers alpha from 255 toward 0 between the fade start
 * and the end of the lifetime, both measured in the units returned by Shared.SubtractTime. Draw
 * applies that alpha to the settings' color. TextSpriteSettings is a class, so every sprite given
 * the same settings object shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SharedCode
{
    public class TextSpriteSettings
    {
        public Vector2 m_scale;
        public Vector2 m_velocity;
        public Color m_color;
        public float m_rotation;
        public Vector2 m_origin;
        public SpriteEffects m_spriteEffects;
        public float m_layerDepth;
        public int m_lifetime;
        public int m_startFadeOut;
        public TextSpriteSettings()
        {
            m_scale = Vector2.One;
            m_velocity = Vector2.Zero;
            m_color = Color.White;
            m_rotation = 0;
            m_origin = Vector2.Zero;
            m_spriteEffects = SpriteEffects.None;
            m_layerDepth = 0;
            // With these defaults a sprite lives one time unit past its first update, and
            // m_startFadeOut of 0 turns the fade off, because the timer fades only when the fade
            // start is above 0.
            m_lifetime = 1;
            m_startFadeOut = 0;
        }
    }

    /// <summary>
    /// Counts a text sprite's lifetime and works out its fading alpha; Update returns true once the
    /// lifetime has run out.
    /// </summary>
    public class TextSpriteLifeTimer
    {
        /// <summary>
        /// TimeSpan.Zero means "not yet stamped". The first Update records the game time here
        /// instead of measuring anything.
        /// </summary>
        TimeSpan m_startTime = TimeSpan.Zero;
        public int m_lifetime;
        public int m_startFadeOut;
        float m_fadeIncrement;
        long m_lastFadeIncrement;
        public byte m_currentAlpha;
        public bool m_active;

        public TextSpriteLifeTimer()
        {
        }
        public void Start(int lifetime, int startFadeOut)
        {
            try
            {
                m_currentAlpha = byte.MaxValue;
                m_lifetime = lifetime;
                m_startFadeOut = startFadeOut;
                // The increment spreads 255 across the fade window; for example, lifetime 2000 and
                // fade start 1000 give 255 / 1000 = 0.255 alpha per unit. When the fade start is
                // not below the lifetime, the increment is left as it was but is never used,
                // because the fade step needs the fade start to be no later than the current time
                // and the current time to be below the lifetime.
                if (startFadeOut < lifetime && ((lifetime - startFadeOut) > 0))
                {
                    m_fadeIncrement = (float)m_currentAlpha / (float)(lifetime - startFadeOut);
                }
                m_active = true;
                // Clearing the start stamp makes the next Update take the current game time, so
                // the lifetime counts from the first Update rather than from Start.
                m_startTime = TimeSpan.Zero;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        public bool Update(GameTime gameTime)
        {
            try
            {
                if (m_startTime == TimeSpan.Zero)
                {
                    m_startTime = gameTime.TotalGameTime;
                }
                else
                {
                    long currentTime = Shared.SubtractTime(gameTime.TotalGameTime, m_startTime);
                    // The fade step runs only when fading is on, the elapsed time lies in the
                    // window from the fade start up to the lifetime, and the time has changed
                    // since the last step, so an unchanged time is not recomputed.
                    if (m_startFadeOut > 0 && (currentTime >= m_startFadeOut && currentTime != m_lastFadeIncrement) && (currentTime < m_lifetime))
                    {
                        int fadeTime = (int)(currentTime - m_startFadeOut);
                        // With increment 0.255 and an elapsed time of 1400, fadeTime is 400 and
                        // alpha becomes 255 - 102 = 153.
                        byte newAlpha = (byte)(byte.MaxValue - (m_fadeIncrement * fadeTime));
                        m_lastFadeIncrement = currentTime;
                        // The bytes are promoted to int, so the difference can be negative. If the
                        // new alpha would be above the current one, alpha is set to 0 and the
                        // sprite is reported as expired at once.
                        if ((m_currentAlpha - newAlpha) >= 0)
                        {
                            m_currentAlpha = newAlpha;
                        }
                        else
                        {
                            m_currentAlpha = 0;
                            return true;
                        }
                    }
                    // Expiry is checked on its own, so a sprite with no fade still ends when its
                    // lifetime is reached.
                    if (currentTime >= m_lifetime)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            // This is also returned after a caught exception, so a timer that throws keeps its
            // sprite alive.
            return false;
        }
    }

    public class TextSprite
    {
        SpriteFont m_spritefont;
        TextSpriteLifeTimer m_TextSpriteLifeTimer;
        TextSpriteSettings m_TextSpriteSettings;
        String m_text;
        Vector2 m_position;

        /// <summary>
        /// A new sprite starts dead, so Update and Draw ignore it until Activate is called.
        /// </summary>
        bool m_dead;

        public TextSprite()
        {
            m_spritefont = null;
            m_text = null;
            m_TextSpriteLifeTimer = new TextSpriteLifeTimer();
            m_dead = true;
        }

        public void Activate(SpriteFont spritefont, TextSpriteSettings textSpriteSettings, String text, Vector2 position)
        {
            try
            {
                m_spritefont = spritefont;
                m_TextSpriteSettings = textSpriteSettings;
                m_text = text;
                m_position = position;
                m_dead = false;
                // The timer is restarted each time the sprite is reused, which resets alpha to
                // full.
                m_TextSpriteLifeTimer.Start(textSpriteSettings.m_lifetime, textSpriteSettings.m_startFadeOut);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public void Deactivate()
        {
            m_dead = true;
        }

        /// <summary>
        /// Returns true only on the update in which the sprite expires; after that it is dead and
        /// returns false. This lets the manager enqueue it exactly once.
        /// </summary>
        public bool Update(TimeSpan elapsedTime, GameTime gameTime)
        {
            try
            {
                if (m_dead)
                {
                    return false;
                }
                // Velocity is in units per second, scaled by the frame's elapsed seconds; for
                // example, velocity (0, -60) over 0.5 s moves the sprite by (0, -30).
                m_position = m_position + Vector2.Multiply(m_TextSpriteSettings.m_velocity, (float)elapsedTime.TotalSeconds);
                if (m_TextSpriteLifeTimer.Update(gameTime))
                {
                    Deactivate();
                    return true;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return false;
        }

        public void Draw()
        {
            try
            {
                if (m_dead)
                {
                    return;
                }
                // The settings' RGB is combined with the timer's current alpha, so fading changes
                // only transparency.
                Shared.mSpriteBatch.DrawString(m_spritefont, m_text, m_position, new Color(m_TextSpriteSettings.m_color, m_TextSpriteLifeTimer.m_currentAlpha),
                                 m_TextSpriteSettings.m_rotation, m_TextSpriteSettings.m_origin, m_TextSpriteSettings.m_scale, m_TextSpriteSettings.m_spriteEffects, m_TextSpriteSettings.m_layerDepth);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
    }

    public class TextSpriteManager
    {
        /// <summary>
        /// Holds every sprite, live or free, so Update and Draw can walk all of them without
        /// tracking which are active.
        /// </summary>
        TextSprite[] textSprites;
        Queue<TextSprite> m_freeTextSprites;

        public TextSpriteManager(int capacity)
        {
            try
            {
                textSprites = new TextSprite[capacity];
                m_freeTextSprites = new Queue<TextSprite>(capacity);
                for (int i = 0; i < capacity; i++)
                {
                    textSprites[i] = new TextSprite();
                    m_freeTextSprites.Enqueue(textSprites[i]);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public void Add(SpriteFont spritefont, TextSpriteSettings textSpriteSettings, String text, Vector2 position)
        {
            try
            {
                // When the pool is exhausted the request is dropped silently rather than growing
                // the pool.
                if (m_freeTextSprites.Count < 1)
                {
                    return;
                }
                TextSprite textSprite = m_freeTextSprites.Dequeue();
                textSprite.Activate(spritefont, textSpriteSettings, text, position);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public void Reset()
        {
            try
            {
                // The queue is cleared before every sprite is enqueued again, so each sprite
                // appears in it once.
                m_freeTextSprites.Clear();
                for (int i = 0; i < textSprites.Length; i++)
                {
                    textSprites[i].Deactivate();
                    m_freeTextSprites.Enqueue(textSprites[i]);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public void Update(System.TimeSpan elapsedTime, GameTime gameTime)
        {
            try
            {
                for (int x = 0; x < textSprites.Length; x++)
                {
                    // Dead sprites return false, so only sprites that expire on this tick are
                    // returned to the free queue.
                    if (textSprites[x].Update(elapsedTime, gameTime))
                    {
                        m_freeTextSprites.Enqueue(textSprites[x]);
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        public void Draw2DContent()
        {
            try
            {
                for (int x = 0; x < textSprites.Length; x++)
                {
                    // Each sprite checks its own dead flag, so free sprites draw nothing.
                    textSprites[x].Draw();
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
    }
}
