/*
 * Configures the smoke half of a projectile trail on top of ParticleSystem. Each AddParticles call
 * takes between 20 and 30 particles from the pool, and the pool holds howManyEffects times
 * maxNumParticles particles. For example, 4 effects give 120 particles, which only a few
 * overlapping bursts can drain.
 */
namespace Pong
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    using SharedCode;
    /// <summary>
    /// Sample particle system which displays smoke themed projectile trails.
    /// </summary>
    public class ProjectileTrailSmokeParticleSystem : ParticleSystem
    {
        public ProjectileTrailSmokeParticleSystem(Game1 game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }
        protected override void InitializeConstants()
        {
            try
            {
                textureFilename = "Textures//smoke";

                minInitialSpeed = 20.0f;
                maxInitialSpeed = 70.0f;
                minAcceleration = -10.0f;
                maxAcceleration = -150.0f;
                minLifetime = .2f;
                maxLifetime = .5f;
                minScale = .02f;
                maxScale = .2f;
                minNumParticles = 20;
                maxNumParticles = 30;
                minRotationSpeed = -MathHelper.PiOver4;
                maxRotationSpeed = MathHelper.PiOver4;
                // Smoke uses non-premultiplied alpha blending.
                blendState = BlendState.NonPremultiplied;
                // Order 100 is below the fire system's 200, so smoke is drawn first and the
                // additive fire lands on top of it.
                DrawOrder = ParticleSystem.AlphaBlendDrawOrder;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
