using Microsoft.Xna.Framework;
using EZFX.SharedCode;

namespace EZFX.EZFX2D
{
    /// <summary>
    /// One pooled particle of a ParticleEmitter2D: it moves, turns, shrinks and fades over its lifetime,
    /// following the settings' keyframe tables, and clears m_active when its life or scale runs out.
    /// </summary>
    public class Particle
    {
        public bool m_active;
        public Vector2 m_position;
        public Vector2 m_velocity;
        public Vector2 m_gravity;
        public Color m_color;
        public float m_rotation;
        public float m_scale;

        /// <summary>
        /// Number of keyframes of each table already applied; the next one is at this index.
        /// </summary>
        public int m_lastVelocityXIndex;
        public int m_lastVelocityYIndex;
        public int m_lastVelocityDeviationIndex;
        public int m_lastGravityXIndex;
        public int m_lastGravityYIndex;

        float m_lifetime;
        float m_timeSinceStart;
        float m_scaleDecay;
        float m_rotationSpeed;

        public void Initialize(Vector2 where, float speed, float lifetime, float scale, float scaleDecay,
            float rotationSpeed, ref ParticleSettings settings)
        {
            m_position = where;
            m_velocity = Shared.CalculateVelocityFromAngle(Shared.RandomF(0, MathHelper.TwoPi)) * speed;
            m_gravity = Vector2.Zero;
            m_color = settings.m_Color;
            m_rotation = Shared.RandomF(0, MathHelper.TwoPi);
            m_scale = scale;
            m_lifetime = lifetime;
            m_timeSinceStart = 0;
            m_scaleDecay = scaleDecay;
            m_rotationSpeed = rotationSpeed;
            m_lastVelocityXIndex = 0;
            m_lastVelocityYIndex = 0;
            m_lastVelocityDeviationIndex = 0;
            m_lastGravityXIndex = 0;
            m_lastGravityYIndex = 0;
            m_active = true;
        }

        /// <summary>
        /// When the particle's life (0..1) has reached the table's next keyframes, sets value to the Y of the
        /// latest one reached, moves lastIndex past them and returns true; otherwise leaves value alone.
        /// </summary>
        public bool GetCurrentLifeValueIndexed(ref int lastIndex, ref float value, ref Vector2[] table)
        {
            float life = m_timeSinceStart / m_lifetime;
            bool reached = false;
            while ((table != null) && (lastIndex < table.Length) && (life >= table[lastIndex].X))
            {
                value = table[lastIndex].Y;
                lastIndex++;
                reached = true;
            }
            return reached;
        }

        public void Update(float elapsed, ref ParticleSettings settings)
        {
            m_timeSinceStart += elapsed;
            m_velocity += m_gravity * elapsed;
            m_position += m_velocity * elapsed;
            m_rotation += m_rotationSpeed * elapsed;
            m_scale -= m_scaleDecay * elapsed;

            float life = m_timeSinceStart / m_lifetime;
            if ((life >= 1) || (m_scale <= 0))
            {
                m_active = false;
                return;
            }
            m_color = settings.m_Color;
            m_color.A = (byte)(settings.m_Color.A * (1 - life));
        }
    }
}
