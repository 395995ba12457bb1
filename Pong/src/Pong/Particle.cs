/*
 * Moves one particle under constant acceleration and tracks its age against a lifetime. Initialize
 * resets every field, so an instance can be started again. Update advances the particle by a time
 * step, and Active reports whether its age is still under its lifetime. Update does not check
 * Active, so callers decide when to stop updating or drawing it. Exceptions in either method are
 * passed to Error.Write_Ex instead of propagating.
 */
namespace Pong
{
    using Microsoft.Xna.Framework;
    using SharedCode;
    using System;

    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        private float lifetime;
        private float timeSinceStart;
        private float scale;
        private float rotation;
        private float rotationSpeed;

        /// <summary>
        /// The starting rotation comes from Shared.RandomF between 0 and 2π, and the age is reset
        /// to 0.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            try
            {
                this.Position = position;
                this.Velocity = velocity;
                this.Acceleration = acceleration;
                this.Lifetime = lifetime;
                this.Scale = scale;
                this.RotationSpeed = rotationSpeed;
                this.TimeSinceStart = 0f;
                this.Rotation = Shared.RandomF(0f, MathHelper.TwoPi);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Velocity is updated before position, so the position step already uses the new velocity.
        /// From rest with acceleration (0, 10) and dt 0.1, velocity becomes (0, 1) and position
        /// moves by (0, 0.1). dt is in the same unit as Lifetime.
        /// </summary>
        public void Update(float dt)
        {
            try
            {
                this.Velocity += this.Acceleration * dt;
                this.Position += this.Velocity * dt;
                this.Rotation += this.RotationSpeed * dt;
                this.TimeSinceStart += dt;
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        public float Lifetime
        {
            get
            {
                return this.lifetime;
            }
            set
            {
                this.lifetime = value;
            }
        }

        public float TimeSinceStart
        {
            get
            {
                return this.timeSinceStart;
            }
            set
            {
                this.timeSinceStart = value;
            }
        }

        public float Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
            }
        }

        public float Rotation
        {
            get
            {
                return this.rotation;
            }
            set
            {
                this.rotation = value;
            }
        }

        public float RotationSpeed
        {
            get
            {
                return this.rotationSpeed;
            }
            set
            {
                this.rotationSpeed = value;
            }
        }

        /// <summary>
        /// True while age is below Lifetime, so a lifetime of 0 or less is inactive from the start.
        /// With lifetime 2 and steps of 0.5, it turns false after the fourth Update.
        /// </summary>
        public bool Active
        {
            get
            {
                return (this.TimeSinceStart < this.Lifetime);
            }
        }
    }
}
