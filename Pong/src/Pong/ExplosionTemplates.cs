/*
 * Supplies a ready-made particle setup for mine explosions, with an explosion-texture stage and a
 * metal-particle stage plus speed, life, acceleration and particle-count ranges.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using SharedCode.Particles2D;
using MinMax = EZFX.SharedCode.MinMax;
using MinMaxF = EZFX.SharedCode.MinMaxF;

namespace Pong
{
    public class ExplosionTemplates
    {
        public static PS2DSettings_Stages mExplosion_Mines_Stages
        {
            get
            {
                // Builds a new settings object on every read, so a caller that edits the result
                // does not change what later reads return.
                return new PS2DSettings_Stages()
                {
                    m_PS2DStages = new PS2DStage[]
                    {
                        new PS2DStage(15, @"Textures//explosion", new MinMaxF(.04f, .08f), Color.White),
                        new PS2DStage(85, @"Textures//Metal1_Particle", new MinMaxF(.03f, .07f), Color.White),
                    },
                    m_InitialSpeed = new MinMaxF(200),
                    m_LifeRange = new MinMaxF(100),
                    m_Acceleration = new MinMaxF(650),
                    m_NumParticles = new MinMax(35, 60)
                };
            }
        }
    }
}
