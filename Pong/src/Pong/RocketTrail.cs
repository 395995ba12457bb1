/*
 * Builds a rocket exhaust trail from a smoke system and a fire system. Both systems are added to
 * the game's component collection, so the game loop updates and draws them. RocketTrail only feeds
 * the current position each frame to a TrailEmitter2D, which spaces particle bursts along the path
 * moved since the last frame. Reset frees idle particles in both systems.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SharedCode;

namespace Pong
{
    public class RocketTrail
    {
         ProjectileTrailSmokeParticleSystem m_projectileSmokeTrailParticles;
         public ProjectileTrailSmokeParticleSystem SmokeSystem { get { return m_projectileSmokeTrailParticles; } }

         ProjectileTrailFireParticleSystem m_projectileFireTrailParticles;
         public ProjectileTrailFireParticleSystem FireSystem { get { return m_projectileFireTrailParticles; } }

         /// <summary>
         /// At 200 per second the emitter spaces bursts 0.005 seconds apart. A frame of about
         /// 0.0167 seconds at 60 frames per second therefore yields three bursts, each adding
         /// particles to both systems.
         /// </summary>
         private float trailParticlesPerSecond = 200;

         private TrailEmitter2D m_particleEmitter;
        public RocketTrail(Game1 game, GameComponentCollection Components, int numSmokeEffects, int numFireEffects)
        {
            try
            {
                m_projectileSmokeTrailParticles = new ProjectileTrailSmokeParticleSystem(game, numSmokeEffects);
                // Registration is what drives the systems' Initialize, LoadContent, Update and
                // Draw. Without it their particle pools are never created.
                Components.Add(m_projectileSmokeTrailParticles);
                m_projectileFireTrailParticles = new ProjectileTrailFireParticleSystem(game, numFireEffects);
                Components.Add(m_projectileFireTrailParticles);
                m_particleEmitter = new TrailEmitter2D(m_projectileFireTrailParticles, m_projectileSmokeTrailParticles, trailParticlesPerSecond, Vector2.Zero);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Reset()
        {
            try
            {
                // ResetParticles rebuilds each free queue from the inactive particles only.
                // Particles still alive keep running.
                m_projectileSmokeTrailParticles.ResetParticles();
                m_projectileFireTrailParticles.ResetParticles();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Update(GameTime gameTime, Vector2 position)
        {
            try
            {
                // The emitter is null if the constructor failed and logged an exception.
                if (m_particleEmitter != null)
                {
                    m_particleEmitter.Update(gameTime, position);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
     }
}
