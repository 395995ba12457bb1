/*
 * Supplies ready-made animation settings for two crosshairs and a new-record effect. Each property
 * builds a new AnimationSettings on every read, so a caller can change the returned object without
 * affecting later reads.
 */
namespace Pong
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SharedCode;

    public class AnimationTemplates
    {
        /// <summary>
        /// Alpha of both crosshair colours.
        /// </summary>
        private const byte crossHairAlpha = 100;

        /// <summary>
        /// A one-frame sheet drawn centred at half scale, blue with alpha 100 out of 255, so it is
        /// partly transparent.
        /// </summary>
        public static AnimationSettings Crosshair_Left
        {
            get
            {
                return new AnimationSettings(true) {
                    m_numColumns = 1,
                    m_numRows = 1,
                    m_scale = new Vector2(0.5f),
                    m_texturePath = ".\\Textures\\Crosshair",
                    m_frameRate = 20,
                    m_color = new Color(Color.Blue, crossHairAlpha),
                    m_Centered = true
                };
            }
        }

        /// <summary>
        /// Identical to Crosshair_Left except for the red colour.
        /// </summary>
        public static AnimationSettings Crosshair_Right
        {
            get
            {
                return new AnimationSettings(true) {
                    m_numColumns = 1,
                    m_numRows = 1,
                    m_scale = new Vector2(0.5f),
                    m_texturePath = ".\\Textures\\Crosshair",
                    m_frameRate = 20,
                    m_color = new Color(Color.Red, crossHairAlpha),
                    m_Centered = true
                };
            }
        }

        /// <summary>
        /// One column and two rows give two frames, played at 5 frames per second with the Reverse
        /// frame action.
        /// </summary>
        public static AnimationSettings NewRecord
        {
            get
            {
                return new AnimationSettings(true) {
                    m_numColumns = 1,
                    m_numRows = 2,
                    m_scale = new Vector2(0.6f),
                    m_texturePath = ".\\Textures\\NewRecordAnimation_C1_R2_T2",
                    m_frameRate = 5,
                    m_color = Color.White,
                    m_Centered = true,
                    m_FrameAction = AnimationSettings.FrameAction.Reverse
                };
            }
        }
    }
}
