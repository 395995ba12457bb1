using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MinMax = EZFX.SharedCode.MinMax;
using MinMaxF = EZFX.SharedCode.MinMaxF;

namespace SharedCode.Particles2D
{
    /// <summary>
    /// One look of particle: a share (percent) of each burst drawn with this texture, scale range
    /// and colour.
    /// </summary>
    public class PS2DStage
    {
        public int m_Percent;
        public string m_TexturePath;
        public MinMaxF m_Scale;
        public Color m_Color;
        internal Texture2D m_Texture;

        public PS2DStage(int percent, string texturePath, MinMaxF scale, Color color)
        {
            m_Percent = percent;
            m_TexturePath = texturePath;
            m_Scale = scale;
            m_Color = color;
        }
    }

    /// <summary>
    /// A burst of particles thrown out in random directions: m_NumParticles per burst, each with
    /// a speed (pixels per second), an acceleration along its direction (pixels per second
    /// squared) and a lifetime (milliseconds) from these ranges. One look: texture, scale, colour.
    /// </summary>
    public class PS2DSettings
    {
        public MinMaxF m_InitialSpeed;
        public MinMaxF m_LifeRange;
        public MinMaxF m_Acceleration;
        public MinMax m_NumParticles;
        public string m_TexturePath;
        public MinMaxF m_Scale;
        public Color m_Color = Color.White;
    }

    /// <summary>
    /// A burst whose particles are split between several looks (m_PS2DStages) by their percent.
    /// </summary>
    public class PS2DSettings_Stages : PS2DSettings
    {
        public PS2DStage[] m_PS2DStages;
    }

    /// <summary>
    /// A fixed pool of particles, enough for howManyEffects bursts at once. Particles fade in and
    /// out over their life and grow from 75% to 100% of their scale. Draw begins and ends its
    /// own batch on Shared.mSpriteBatch.
    /// </summary>
    public class ParticleSystem2D
    {
        struct Particle
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public Vector2 Acceleration;
            public float Lifetime;
            public float TimeSinceStart;
            public float Scale;
            public float Rotation;
            public int Stage;
            public bool Active;
        }

        PS2DSettings m_settings;
        PS2DStage[] m_stages;
        int m_howManyEffects;
        Particle[] m_particles;
        Queue<int> m_freeParticles;

        public ParticleSystem2D(PS2DSettings settings, int howManyEffects)
        {
            m_settings = settings;
            m_stages = new PS2DStage[] { new PS2DStage(100, settings.m_TexturePath, settings.m_Scale, settings.m_Color) };
            m_howManyEffects = howManyEffects;
        }
        public ParticleSystem2D(PS2DSettings_Stages settings, int howManyEffects)
        {
            m_settings = settings;
            m_stages = settings.m_PS2DStages;
            m_howManyEffects = howManyEffects;
        }

        public void Initialize()
        {
            try
            {
                m_particles = new Particle[m_howManyEffects * m_settings.m_NumParticles.maxValue];
                m_freeParticles = new Queue<int>(m_particles.Length);
                for (int i = 0; i < m_particles.Length; i++)
                {
                    m_freeParticles.Enqueue(i);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void LoadContent()
        {
            try
            {
                foreach (PS2DStage stage in m_stages)
                {
                    stage.m_Texture = Shared.Content.Load<Texture2D>(stage.m_TexturePath);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Starts one burst at where; when the pool runs out the burst is smaller.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            try
            {
                int count = Shared.mRandom.Next(m_settings.m_NumParticles.minValue, m_settings.m_NumParticles.maxValue);
                for (int i = 0; i < count && m_freeParticles.Count > 0; i++)
                {
                    Vector2 direction = Shared.CalculateVelocityFromAngle(Shared.RandomF(0, MathHelper.TwoPi));
                    int stage = PickStage();
                    Particle p;
                    p.Position = where;
                    p.Velocity = direction * Shared.RandomF(m_settings.m_InitialSpeed.minValue, m_settings.m_InitialSpeed.maxValue);
                    p.Acceleration = direction * Shared.RandomF(m_settings.m_Acceleration.minValue, m_settings.m_Acceleration.maxValue);
                    p.Lifetime = Shared.RandomF(m_settings.m_LifeRange.minValue, m_settings.m_LifeRange.maxValue) / 1000f;
                    p.TimeSinceStart = 0;
                    p.Scale = Shared.RandomF(m_stages[stage].m_Scale.minValue, m_stages[stage].m_Scale.maxValue);
                    p.Rotation = Shared.RandomF(0, MathHelper.TwoPi);
                    p.Stage = stage;
                    p.Active = true;
                    m_particles[m_freeParticles.Dequeue()] = p;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// A stage is chosen with the chance of its percent; what the percents leave over goes to
        /// the last stage.
        /// </summary>
        int PickStage()
        {
            int roll = Shared.mRandom.Next(100);
            for (int i = 0; i < m_stages.Length; i++)
            {
                roll -= m_stages[i].m_Percent;
                if (roll < 0)
                {
                    return i;
                }
            }
            return m_stages.Length - 1;
        }

        public void Update(GameTime gameTime)
        {
            try
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                for (int i = 0; i < m_particles.Length; i++)
                {
                    if (m_particles[i].Active)
                    {
                        m_particles[i].Velocity += m_particles[i].Acceleration * elapsed;
                        m_particles[i].Position += m_particles[i].Velocity * elapsed;
                        m_particles[i].TimeSinceStart += elapsed;
                        if (m_particles[i].TimeSinceStart >= m_particles[i].Lifetime)
                        {
                            m_particles[i].Active = false;
                            m_freeParticles.Enqueue(i);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Draw(GameTime gameTime)
        {
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                for (int i = 0; i < m_particles.Length; i++)
                {
                    if (m_particles[i].Active)
                    {
                        PS2DStage stage = m_stages[m_particles[i].Stage];
                        if (stage.m_Texture == null)
                        {
                            continue;
                        }
                        // 0 at birth, 1 at the end of life: alpha rises to full at half life and
                        // falls back to 0.
                        float life = m_particles[i].TimeSinceStart / m_particles[i].Lifetime;
                        Color color = new Color(stage.m_Color, 4 * life * (1 - life));
                        Vector2 origin = new Vector2(stage.m_Texture.Width * 0.5f, stage.m_Texture.Height * 0.5f);
                        Shared.mSpriteBatch.Draw(stage.m_Texture, m_particles[i].Position, null, color, m_particles[i].Rotation, origin, m_particles[i].Scale * (0.75f + 0.25f * life), SpriteEffects.None, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            Shared.mSpriteBatch.End();
        }
    }
}
