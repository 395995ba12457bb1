/*
 * Holds plain data for a laser effect: a Range pair of min and max, and LaserSettings, whose
 * defaults give a beam 50 long and 8 thick, with a white interior and a red exterior.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SharedCode.LightningEffects {
    public struct Range {
        public Range(float min, float max) {
            this.Min = min;
            this.Max = max;
        }
        public float Min, Max;
    }

    public class LaserSettings {
        public float m_length = 50.0f;
        /// <summary>
        /// This has no initializer, so it starts at the float default of 0.
        /// </summary>
        public float m_angle;
        public float m_thickness = 8.0f;
        public Color m_InteriorColor = Color.White;
        public Color m_ExteriorColor = Color.Red;
        public bool m_Centered = false;
        public Vector3 m_offset = Vector3.Zero;
    }
}
