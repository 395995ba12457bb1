namespace Pong
{
    using System;
    using Microsoft.Xna.Framework;
    using SharedCode;

    /// <summary>
    /// This class simplifies managing the generation of particles from a single 
    /// emitter in the form of a moving object. The constructor provides access 
    /// to specify the position of the emitter, the ParticleSystem object, 
    /// and attributes that describe the speed of particle emission.
    /// </summary>
    public class TrailEmitter2D
    {
        /// <summary>
        /// The particle systems used for effects.
        /// </summary>
        private ParticleSystem particleSystemFire;
        private ParticleSystem particleSystemSmoke;

        /// <summary>
        /// The total amount of time (in seconds) we should wait between each particle being created
        /// </summary>
        float timeBetweenParticles;

        /// <summary>
        /// Position of the emitter during the previous frame.
        /// </summary>
        Vector2 previousPosition;

        /// <summary>
        /// Amount of the previous frame that wasn't actually counted because no particle was added
        /// </summary>
        float timeLeftOver;

        /// <summary>
        /// Constructs a new emitter.
        /// </summary>
        public TrailEmitter2D(ParticleSystem fire, ParticleSystem smoke, float particlesPerSecond, Vector2 initialPosition)
        {
            try
            {
                this.particleSystemFire = fire;
                this.particleSystemSmoke = smoke;
                // 200 per second gives 0.005 s. A rate of 0 gives float infinity rather than an
                // exception, and then no particles are ever emitted.
                this.timeBetweenParticles = 1.0f / particlesPerSecond;
                this.previousPosition = initialPosition;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Moves the emitter towards the new position, creating enough particles
        /// to fill the distance it travels.
        /// </summary>
        public void Update(GameTime gameTime, Vector2 newPosition)
        {
            try
            {
                if (gameTime == null)
                {
                    // Caught and logged below like any other failure.
                    throw new ArgumentNullException("gameTime");
                }

                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;


                // If we have some time, create the particles along the path travelled
                if(elapsedTime > 0)
                {
                    // Example: leftover 0.002, elapsed 0.016, interval 0.005. Bursts happen at
                    // times 0.003, 0.008 and 0.013, and 0.003 carries over. The strict > keeps a
                    // final whole interval for the next frame.
                    float timeToSpend = this.timeLeftOver + elapsedTime;

                    // Start all the way at the beginning of the timestep
                    float currentTime = -this.timeLeftOver;

                    // Create particles as long as we have a particle to create
                    while(timeToSpend > this.timeBetweenParticles)
                    {
                        // Work out where the particle should go
                        currentTime += this.timeBetweenParticles;
                        timeToSpend -= this.timeBetweenParticles;

                        // Compute particle position
                        float mu = currentTime / elapsedTime;
                        // mu is each burst's fraction of the frame, so particles are spread evenly
                        // between the old and new positions rather than piled up at one spot.
                        Vector2 particlePosition = Vector2.Lerp(this.previousPosition, newPosition, mu);

                        particleSystemFire.AddParticles(particlePosition);
                        particleSystemSmoke.AddParticles(particlePosition);
                    }
                    this.timeLeftOver = timeToSpend;
                }
                
                // Updated even on zero-time frames, so the next frame interpolates from here.
                previousPosition = newPosition;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
