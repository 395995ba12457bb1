using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EZFX.EZFX2D;

namespace SharedCode
{
    /// <summary>
    /// The exhaust trail of a 2D sprite. Default settings (no particle file) mean no trail.
    /// </summary>
    public struct Thrust2DSettings
    {
        public XMLParticles? m_XMLParticles;
    }

    /// <summary>
    /// Emits its particles at the sprite's centre every frame; they stay where they were emitted,
    /// so they form a trail. Drawn into a batch the caller has begun.
    /// </summary>
    public class Thrust2D
    {
        Thrust2DSettings m_Thrust2DSettings;
        ParticleEmitter2D m_emitter;

        public Thrust2D(Thrust2DSettings thrust2DSettings)
        {
            m_Thrust2DSettings = thrust2DSettings;
        }

        public void LoadContent()
        {
            try
            {
                if (m_Thrust2DSettings.m_XMLParticles.HasValue)
                {
                    ParticleSettings particleSettings = Shared.Content.Load<ParticleSettings>(m_Thrust2DSettings.m_XMLParticles.Value.m_ParticleSettingsFile);
                    m_emitter = new ParticleEmitter2D(particleSettings, m_Thrust2DSettings.m_XMLParticles.Value.m_EffectCount, Shared.Content);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// A new flight starts a new trail.
        /// </summary>
        public void OnActivate(Vector2 center)
        {
            if (m_emitter != null)
            {
                m_emitter.ResetParticles();
                m_emitter.AddParticles(center);
            }
        }
        public void Update(Vector2 center)
        {
            if (m_emitter != null)
            {
                m_emitter.Update(Shared.mGameTime);
                m_emitter.AddParticles(center);
            }
        }
        public void Draw2DContent(ref SpriteBatch spriteBatch)
        {
            if (m_emitter != null)
            {
                m_emitter.Draw(ref spriteBatch);
            }
        }
        public void ResetParticles()
        {
            if (m_emitter != null)
            {
                m_emitter.ResetParticles();
            }
        }
    }

    /// <summary>
    /// 3D exhaust of a model sprite. No sprite in this game has one, so it draws nothing.
    /// </summary>
    public class Thrust3D
    {
        public void LoadContent()
        {
        }
        public void Update(Vector3 center)
        {
        }
        public void Draw3DContent()
        {
        }
    }
}
