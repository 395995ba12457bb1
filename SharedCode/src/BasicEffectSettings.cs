/*
 * Holds one flat set of material and lighting values whose fields mirror the properties of XNA's
 * BasicEffect, including three directional lights. Because it is a struct, it is stored by value
 * inside other settings such as SpriteSettings. The constructor fills in starting values, and the
 * struct does nothing else.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SharedCode
{
    public struct BasicEffectSettings
    {
        public Vector3 m_AmbientLightColor;
        public Vector3 m_DiffuseColor;
        public Vector3 m_EmissiveColor;
        public Vector3 m_SpecularColor;
        public float m_SpecularPower;
        public float m_Alpha;
        public bool m_UseDefaultLighting;
        public bool m_TextureEnabled;
        public bool m_PreferPerPixelLighting;
        public bool m_VertexColorEnabled;

        public Vector3 m_DirectionalLight0_DiffuseColor;
        public Vector3 m_DirectionalLight0_Direction;
        public Vector3 m_DirectionalLight0_SpecularColor;
        public bool m_DirectionalLight0_Enabled;

        public Vector3 m_DirectionalLight1_DiffuseColor;
        public Vector3 m_DirectionalLight1_Direction;
        public Vector3 m_DirectionalLight1_SpecularColor;
        public bool m_DirectionalLight1_Enabled;

        public Vector3 m_DirectionalLight2_DiffuseColor;
        public Vector3 m_DirectionalLight2_Direction;
        public Vector3 m_DirectionalLight2_SpecularColor;
        public bool m_DirectionalLight2_Enabled;

        /// <summary>
        /// The bool argument is ignored; it exists only so callers can reach this body. Using new
        /// BasicEffectSettings() or default instead leaves every field zero or false, so alpha
        /// would be 0, the diffuse color black and all three lights disabled. A struct constructor
        /// must assign every field, so any new field needs a line in this body.
        /// </summary>
        public BasicEffectSettings(bool init)
        {
            m_AmbientLightColor = Vector3.Zero;
            m_DiffuseColor = Vector3.One;
            m_EmissiveColor = Vector3.Zero;
            m_SpecularColor = Vector3.Zero;
            m_SpecularPower = 1.9999999F;
            m_Alpha = 1;
            m_UseDefaultLighting = true;
            m_TextureEnabled = true;
            m_PreferPerPixelLighting = false;
            m_VertexColorEnabled = false;

            m_DirectionalLight0_DiffuseColor = Vector3.One;
            m_DirectionalLight0_Direction = Vector3.One;
            m_DirectionalLight0_SpecularColor = Vector3.One;
            m_DirectionalLight0_Enabled = true;

            m_DirectionalLight1_DiffuseColor = Vector3.One;
            m_DirectionalLight1_Direction = Vector3.One;
            m_DirectionalLight1_SpecularColor = Vector3.One;
            m_DirectionalLight1_Enabled = true;

            m_DirectionalLight2_DiffuseColor = Vector3.One;
            m_DirectionalLight2_Direction = Vector3.One;
            m_DirectionalLight2_SpecularColor = Vector3.One;
            m_DirectionalLight2_Enabled = true;
        }
    }
}
