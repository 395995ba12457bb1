using Microsoft.Xna.Framework;

namespace EZFX.EZFX2D
{
    /// <summary>
    /// Emitter settings, loaded as content (Content.Load&lt;ParticleSettings&gt;). The content reader fills the public
    /// fields in declaration order, so keep that order. Keyframe tables: X = point in the particle's life (0..1),
    /// Y = the value taken from that point on.
    /// </summary>
    public class ParticleSettings
    {
        public string m_TextureFilename;
        public SpriteBlendMode m_SpriteBlendMode;
        /// <summary>
        /// Tint of every particle; its alpha fades to zero over the particle's life.
        /// </summary>
        public Color m_Color;
        /// <summary>
        /// Draw origin; left at zero, the emitter centres it on the texture.
        /// </summary>
        public Vector2 m_origin;
        public float m_LayerDepth;

        /// <summary>
        /// Particles per burst, from min up to max - 1; max also sizes the pool (per effect).
        /// </summary>
        public int m_minNumParticles;
        public int m_maxNumParticles;

        /// <summary>
        /// Starting speed in pixels per second, in a random direction.
        /// </summary>
        public double m_minSpeed;
        public double m_maxSpeed;

        /// <summary>
        /// Seconds.
        /// </summary>
        public float m_minLifetime;
        public float m_maxLifetime;

        public float m_minScale;
        public float m_maxScale;

        /// <summary>
        /// Scale lost per second; a particle whose scale reaches zero dies.
        /// </summary>
        public float m_minScaleDecay;
        public float m_maxScaleDecay;

        /// <summary>
        /// Radians per second.
        /// </summary>
        public float m_minRotationSpeed;
        public float m_maxRotationSpeed;

        /// <summary>
        /// Velocity components (pixels per second) set at each keyframe.
        /// </summary>
        public Vector2[] m_VelocityX;
        public Vector2[] m_VelocityY;
        /// <summary>
        /// Deviation of the heading at each keyframe, in degrees, spread either way.
        /// </summary>
        public Vector2[] m_VelocityDeviation;
        /// <summary>
        /// Acceleration components (pixels per second squared) set at each keyframe.
        /// </summary>
        public Vector2[] m_GravityX;
        public Vector2[] m_GravityY;
    }
}
