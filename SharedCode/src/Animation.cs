using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// A sprite-sheet animation: m_numColumns by m_numRows frames of equal size, played row by
    /// row at m_frameRate frames per second. new AnimationSettings() is "no animation"
    /// (Initialized false); the bool constructor gives a usable default.
    /// </summary>
    public struct AnimationSettings
    {
        public enum FrameAction
        {
            /// <summary>
            /// Restart at the first frame after the last.
            /// </summary>
            Loop = 0,
            /// <summary>
            /// Play back and forth: the direction turns at the first and last frames.
            /// </summary>
            Reverse,
        }

        public bool Initialized;
        public string m_texturePath;
        public int m_numColumns;
        public int m_numRows;
        public float m_frameRate;
        public Vector2 m_scale;
        public Color m_color;
        public bool m_Centered;
        public FrameAction m_FrameAction;

        /// <summary>
        /// The argument only selects this constructor; its value is ignored.
        /// </summary>
        public AnimationSettings(bool initialize)
        {
            Initialized = true;
            m_texturePath = null;
            m_numColumns = 1;
            m_numRows = 1;
            m_frameRate = 0;
            m_scale = Vector2.One;
            m_color = Color.White;
            m_Centered = false;
            m_FrameAction = FrameAction.Loop;
        }
    }

    /// <summary>
    /// Plays an AnimationSettings sheet into Shared.mSpriteBatch; the caller begins the batch.
    /// </summary>
    public class Animation
    {
        AnimationSettings m_AnimationSettings;
        Texture2D m_texture;
        int m_frame;
        int m_direction = 1;
        double m_secondsSinceFrame;

        public Animation(AnimationSettings animationSettings)
        {
            m_AnimationSettings = animationSettings;
        }

        public AnimationSettings AnimationSettings
        {
            get { return m_AnimationSettings; }
        }
        int FrameCount
        {
            get { return Math.Max(1, m_AnimationSettings.m_numColumns * m_AnimationSettings.m_numRows); }
        }
        Rectangle FrameRectangle
        {
            get
            {
                if (m_texture == null)
                {
                    return Rectangle.Empty;
                }
                int width = m_texture.Width / Math.Max(1, m_AnimationSettings.m_numColumns);
                int height = m_texture.Height / Math.Max(1, m_AnimationSettings.m_numRows);
                return new Rectangle((m_frame % Math.Max(1, m_AnimationSettings.m_numColumns)) * width, (m_frame / Math.Max(1, m_AnimationSettings.m_numColumns)) * height, width, height);
            }
        }
        /// <summary>
        /// One frame's size times m_scale; empty until a texture is loaded.
        /// </summary>
        public Rectangle Dimensions_Scaled
        {
            get
            {
                Rectangle frame = FrameRectangle;
                return new Rectangle(0, 0, (int)(frame.Width * m_AnimationSettings.m_scale.X), (int)(frame.Height * m_AnimationSettings.m_scale.Y));
            }
        }

        public void LoadContent(Texture2D texture)
        {
            m_texture = texture;
        }
        public void LoadContent(ContentManager content)
        {
            try
            {
                m_texture = content.Load<Texture2D>(m_AnimationSettings.m_texturePath);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Reset()
        {
            m_frame = 0;
            m_direction = 1;
            m_secondsSinceFrame = 0;
        }

        public void Update()
        {
            try
            {
                if (m_AnimationSettings.m_frameRate <= 0 || FrameCount < 2)
                {
                    return;
                }
                m_secondsSinceFrame += Shared.mGameTime.ElapsedGameTime.TotalSeconds;
                double secondsPerFrame = 1.0 / m_AnimationSettings.m_frameRate;
                while (m_secondsSinceFrame >= secondsPerFrame)
                {
                    m_secondsSinceFrame -= secondsPerFrame;
                    if (m_AnimationSettings.m_FrameAction == AnimationSettings.FrameAction.Reverse)
                    {
                        if (m_frame + m_direction < 0 || m_frame + m_direction >= FrameCount)
                        {
                            m_direction = -m_direction;
                        }
                        m_frame += m_direction;
                    }
                    else
                    {
                        m_frame = (m_frame + 1) % FrameCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Draws the current frame at position (its centre when m_Centered, else its top-left).
        /// </summary>
        public void Draw2DContent(Vector2 position, float rotation, float layerDepth)
        {
            try
            {
                if (m_texture == null)
                {
                    return;
                }
                Rectangle frame = FrameRectangle;
                Vector2 origin = m_AnimationSettings.m_Centered ? new Vector2(frame.Width * 0.5f, frame.Height * 0.5f) : Vector2.Zero;
                Shared.mSpriteBatch.Draw(m_texture, position, frame, m_AnimationSettings.m_color, rotation, origin, m_AnimationSettings.m_scale, SpriteEffects.None, layerDepth);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
