namespace Pong
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using SharedCode;

    /// <summary>
    /// Sample particle system which displays fire themed projectiles.
    /// </summary>
    public class ProjectileTrailFireParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Pool size is howManyEffects * 10, since maxNumParticles is 10.
        /// </summary>
        public ProjectileTrailFireParticleSystem(Game1 game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            try
            {
                textureFilename = "Textures//explosion";
                minInitialSpeed = 40.0f;
                maxInitialSpeed = 70.0f;
                minAcceleration = -50.0f;
                maxAcceleration = -100.0f;
                // Lives of 0.01 to 0.04 s make each fire particle a brief flicker close to the
                // emitter.
                minLifetime = 0.01f;
                maxLifetime = 0.04f;
                minScale = 0.03f;
                maxScale = 0.1f;
                // Adds 5 to 9 particles per burst.
                minNumParticles = 5;
                maxNumParticles = 10;
                minRotationSpeed = -MathHelper.PiOver4;
                maxRotationSpeed = MathHelper.PiOver4;

                // Set the blend state of this particle system to Additive.
                blendState = BlendState.Additive;

                // Set the DrawOrder of this particle system to AdditiveDrawOrder,
                // which is defined in ParticleSystem.cs as 200.
                DrawOrder = ParticleSystem.AdditiveDrawOrder;                
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }


        /// <summary>
        /// Replaces the random acceleration with -velocity / lifetime. For example, 60 units/s over
        /// 0.03 s gives 2000 units/s² of deceleration, reaching zero speed exactly at the end of
        /// the lifetime under constant deceleration.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            try
            {
                base.InitializeParticle(p, where);

                // adjust the acceleration so that the particle will slow down as it reaches
                // the end of it's lifetime
                p.Acceleration = -p.Velocity / p.Lifetime;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
