/*
 * Supplies ready-made settings for floating score text. Each property builds and returns a new
 * TextSpriteSettings on every get, so a caller can change the result without affecting any other
 * caller. The two variants share velocity, lifetime and fade values and differ only in color.
 */
using SharedCode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pong.ObjectTemplates
{
    public static class TextSpriteTemplates
    {
        public static TextSpriteSettings Points_Blue
        {
            get
            {
                TextSpriteSettings textSpriteSettings = new TextSpriteSettings();
                // A negative Y component with zero X, so the text drifts along the Y axis only.
                textSpriteSettings.m_velocity = new Vector2(0, -25);
                textSpriteSettings.m_lifetime = 1000;
                // Fade-out starts at half of m_lifetime (500 of 1000).
                textSpriteSettings.m_startFadeOut = 500;
                textSpriteSettings.m_color = Color.Blue;
                return textSpriteSettings;
            }
        }
        public static TextSpriteSettings Points_Red
        {
            get
            {
                TextSpriteSettings textSpriteSettings = new TextSpriteSettings();
                textSpriteSettings.m_velocity = new Vector2(0, -25);
                textSpriteSettings.m_lifetime = 1000;
                textSpriteSettings.m_startFadeOut = 500;
                textSpriteSettings.m_color = Color.Red;
                return textSpriteSettings;
            }
        }
     }
}
