namespace Pong
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using SharedCode;
    /// <summary>
    /// A generic particle system class that can be configured to create
    /// any sort of particle effect.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        /// <summary>
        /// Constant values for draw order
        /// </summary>
        public const int AlphaBlendDrawOrder = 100;
        /// <summary>
        /// Lower DrawOrder draws first, so alpha-blended smoke (100) is drawn before additive fire
        /// (200).
        /// </summary>
        public const int AdditiveDrawOrder = 200;

        /// <summary>
        /// Reference to the Gaming object.
        /// </summary>
        Game1 game;

        /// <summary>
        /// Texture handle used for this class of particle effect.
        /// </summary>
        Texture2D texture;

        /// <summary>
        /// Origin of each particle (usually the center of the texture).
        /// </summary>
        Vector2 origin;

        /// <summary>
        /// Number of effects this system can show at once.
        /// </summary>
        int howManyEffects;

        /// <summary>
        /// Particle objects representing the state of each active effect.
        /// </summary>
        Particle[] particles;
        
        /// <summary>
        /// Queue of free particles for use as particles are created.
        /// </summary>
        Queue<Particle> freeParticles;


        //Class constants that define how every instance of this particle system behaves
        protected int minNumParticles;
        protected int maxNumParticles;        
        protected string textureFilename;
        protected float minInitialSpeed;
        protected float maxInitialSpeed;
        protected float minAcceleration;
        protected float maxAcceleration;
        protected float minRotationSpeed;
        protected float maxRotationSpeed;
        protected float minLifetime;
        protected float maxLifetime;
        protected float minScale;
        protected float maxScale;
        protected BlendState blendState;


        //Constant methods
        protected abstract void InitializeConstants();

        //Useful Methods
        public int FreeParticleCount { get { return freeParticles.Count; } }
        public void SetInitialSpeed(int min, int max)       { minInitialSpeed   = min; maxInitialSpeed  = max; }
        public void SetAcceleration(int min, int max)       { minAcceleration   = min; maxAcceleration  = max; }
        public void SetLifetime(float min, float max)       { minLifetime       = min; maxLifetime      = max; }
        public void SetScale(float min, float max)          { minScale          = min; maxScale         = max; }
        public void SetScale(int min, int max)              { minScale          = min; maxScale         = max; }

        /// <summary>
        /// Constructs a new particle system.
        /// </summary>
        protected ParticleSystem(Game1 game, int howManyEffects)
            : base(game)
        {
            this.game = game;
            this.howManyEffects = howManyEffects;
        }


        /// <summary>
        /// Initializes the component.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                // Must run first, because maxNumParticles from the constants sizes the pool below.
                InitializeConstants();

                // Calculate the total number of particles we will ever create.
                particles = new Particle[howManyEffects * maxNumParticles];

                // Create a queue to hold all the unused particles.
                freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);

                // Fill the free particle queue with all the available particle indices.
                for (int i = 0; i < particles.Length; i++)
                {
                    // The pool is fixed at howManyEffects * maxNumParticles, for example 3 fire
                    // effects * 10 = 30 particles. All of them start in the free queue.
                    particles[i] = new Particle();
                    freeParticles.Enqueue(particles[i]);
                }

                // DrawableGameComponent.Initialize calls LoadContent, so the texture loads only
                // after the pool exists.
                base.Initialize();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

    

        /// <summary>
        /// Loads the particle texture and sets up the drawing info.
        /// </summary>
        protected override void LoadContent()
        {
            try
            {
                // If no texture filename has been specified, InitializeConstants() didn't set one.
                if (string.IsNullOrEmpty(textureFilename))
                {
                    string message = "textureFilename wasn't set properly, so the particle " + "system doesn't know what texture to load. Make sure your particle " + "system's InitializeConstants function properly sets " + "textureFilename.";
                    // This is caught and logged below, so the system carries on with no texture
                    // loaded.
                    throw new InvalidOperationException(message);
                }

                texture = game.Content.Load<Texture2D>(textureFilename);

                // Integer division, so a 65-pixel-wide texture gives origin 32. Rotation and scale
                // pivot about this point.
                origin.X = texture.Width / 2;
                origin.Y = texture.Height / 2;

                base.LoadContent();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Clear comes first. Without it, particles already queued would be enqueued twice and
        /// handed out twice.
        /// </summary>
        public void ResetParticles()
        {
            try
            {
                freeParticles.Clear();
                foreach (Particle particle in particles)
                {
                    if (!particle.Active)
                    {
                        freeParticles.Enqueue(particle);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Adds a new particle to the system.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            try
            {
                // Next excludes its upper bound, so fire adds 5 to 9 per burst. When the free
                // queue runs out the burst stops early instead of failing.
                for (int i = 0, numParticles = Shared.mRandom.Next(minNumParticles, maxNumParticles); i < numParticles && freeParticles.Count > 0; ++i)
                {
                    Particle p = freeParticles.Dequeue();
                    InitializeParticle(p, where);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Sets the properties of an individual particle.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            try
            {
                Vector2 direction = PickRandomDirection();

                float speed = Shared.RandomF(minInitialSpeed, maxInitialSpeed);
                float acceleration = Shared.RandomF(minAcceleration, maxAcceleration);
                float lifetime = Shared.RandomF(minLifetime, maxLifetime);
                float scale = Shared.RandomF(minScale, maxScale);
                float rotationSpeed = Shared.RandomF(minRotationSpeed, maxRotationSpeed);

                // Velocity and acceleration share one direction, so a negative acceleration slows
                // the particle along its path.
                p.Initialize(where, speed * direction, acceleration * direction, lifetime, scale, rotationSpeed);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Chooses a random direction for a particle to move.
        /// </summary>
        protected virtual Vector2 PickRandomDirection()
        {
            try
            {
                // Gives a unit-length vector at a random angle.
                float angle = Shared.RandomF(0, MathHelper.TwoPi);

                return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            // Reached only after a logged exception. A zero direction leaves the particle with no
            // velocity or acceleration.
            return Vector2.Zero;
        }
        /// <summary>
        /// Updates all the active particles.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            try
            {
                float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Only particles active before their Update are checked, so one that expires this
                // frame is returned to the free queue exactly once.
                foreach (Particle particle in particles)
                {
                    if (particle.Active)
                    {
                        particle.Update(elapsedSeconds);

                        if (!particle.Active)
                        {
                            freeParticles.Enqueue(particle);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            // Runs even when the loop above throws.
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the active particles.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            try
            {
                // The blend mode comes from each subclass's constants: additive for fire, alpha
                // blend for smoke.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, blendState);

                foreach (Particle particle in particles)
                {
                    if (particle.Active)
                    {
                        // Runs from 0 at birth to 1 at expiry. Alpha = 4t(1-t) gives 0 at t=0,
                        // 0.75 at t=0.25, 1 at t=0.5 and 0 at t=1. Scale goes from 75% to 100%.
                        float normalizedLifetime = particle.TimeSinceStart / particle.Lifetime;

                        // This is used to smoothly interpolate between two values, one at the specified
                        // beginning of the effect and the other at the end of the effect. This method of 
                        // calculation will start at the first value, smoothly transition to the second
                        // value at the 50% lifetime point, and then smoothly interpolate back to the 
                        // original value by the end of the lifetime.
                        float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);

                        // Create a color with the value of alpha that we calculated above.
                        Color color = new Color(new Vector4(1, 1, 1, alpha));

                        // Make particles grow as they age. They will start at 75% of their size, and increase
                        // to 100% by the end of their lifetime.
                        float scale = particle.Scale * (.75f + .25f * normalizedLifetime);

                        Shared.mSpriteBatch.Draw(texture, particle.Position, null, color, particle.Rotation, origin, scale, SpriteEffects.None, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            // Sits outside the try, so the shared sprite batch is ended even when drawing throws
            // after Begin.
            Shared.mSpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
