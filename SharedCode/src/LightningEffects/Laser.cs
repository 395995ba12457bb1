using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.LightningEffects
{
    /// <summary>
    /// Settings of a 3D lightning bolt; no sprite in this game has one.
    /// </summary>
    public class LightningBolt3DSettings
    {
    }

    /// <summary>
    /// A straight beam m_length long and m_thickness thick, shaded from the exterior colour at its
    /// edges to the interior colour along its middle. It lies along x before m_angle turns it
    /// about the sprite's position; m_Centered puts its middle on that position. Unrotated, it is
    /// also the owner's collision box (Dimensions).
    /// </summary>
    public class Laser
    {
        LaserSettings m_LaserSettings;
        BasicEffect m_effect;
        VertexPositionColor[] m_vertices;
        Matrix m_world = Matrix.Identity;
        public bool m_Visible = true;

        public Laser(LaserSettings laserSettings)
        {
            m_LaserSettings = laserSettings;
        }

        public Rectangle Dimensions
        {
            get { return new Rectangle(0, 0, (int)m_LaserSettings.m_length, (int)m_LaserSettings.m_thickness); }
        }

        public void LoadContent()
        {
            try
            {
                m_effect = new BasicEffect(Shared.mGame.GraphicsDevice);
                m_effect.VertexColorEnabled = true;

                float start = m_LaserSettings.m_Centered ? -m_LaserSettings.m_length * 0.5f : 0f;
                float end = start + m_LaserSettings.m_length;
                float half = m_LaserSettings.m_thickness * 0.5f;
                // A strip of four triangles: upper edge, middle line, lower edge.
                m_vertices = new VertexPositionColor[]
                {
                    new VertexPositionColor(new Vector3(start, half, 0), m_LaserSettings.m_ExteriorColor),
                    new VertexPositionColor(new Vector3(end, half, 0), m_LaserSettings.m_ExteriorColor),
                    new VertexPositionColor(new Vector3(start, 0, 0), m_LaserSettings.m_InteriorColor),
                    new VertexPositionColor(new Vector3(end, 0, 0), m_LaserSettings.m_InteriorColor),
                    new VertexPositionColor(new Vector3(start, -half, 0), m_LaserSettings.m_ExteriorColor),
                    new VertexPositionColor(new Vector3(end, -half, 0), m_LaserSettings.m_ExteriorColor),
                };
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// position is the owner's cartesian position.
        /// </summary>
        public void Update(Vector3 position)
        {
            m_world = Matrix.CreateRotationZ(m_LaserSettings.m_angle) * Matrix.CreateTranslation(position.X + m_LaserSettings.m_offset.X, position.Y + m_LaserSettings.m_offset.Y, Shared.mZTranslation + m_LaserSettings.m_offset.Z);
        }

        public void Draw3DContentWithInternalShader(Matrix view, Matrix projection)
        {
            try
            {
                if (!m_Visible || m_effect == null)
                {
                    return;
                }
                GraphicsDevice device = Shared.mGame.GraphicsDevice;
                RasterizerState rasterizerState = device.RasterizerState;
                device.RasterizerState = RasterizerState.CullNone;
                m_effect.World = m_world;
                m_effect.View = view;
                m_effect.Projection = projection;
                foreach (EffectPass pass in m_effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    device.DrawUserPrimitives(PrimitiveType.TriangleStrip, m_vertices, 0, 4);
                }
                device.RasterizerState = rasterizerState;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
