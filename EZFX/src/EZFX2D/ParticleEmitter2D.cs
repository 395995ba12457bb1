using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using EZFX.SharedCode;

namespace EZFX.EZFX2D
{
    /// <summary>
    /// Create a new instance of ParticleEmitter2D in your XNA Game. Initialize method must be called before attempting to
    /// use this class. Do not pass the spriteBatch object to the AddParticles method.  Rather pass it to the
    /// Draw method as an argument.  See documentation for more information.
    /// </summary>
    public class ParticleEmitter2D
    {

        /// <summary>
        /// Number of pool slots not in use; it only drops as particles are emitted and rises again
        /// as they die in UpdateBase or on ResetParticles.
        /// </summary>
        public int FreeParticleCount { get { return freeParticles.Count; } }

        const float mTwoPI = MathHelper.TwoPi;
        const float mPI = MathHelper.Pi;

        /// <summary>
        /// Named PI/360 but used in PickDeviatedDirection as the degree-to-radian factor, so a
        /// deviation of 10 becomes about 0.087 rad, half of the usual PI/180 result.
        /// </summary>
        const float mPIDiv360 = mPI / 360.0f;

        ParticleSettings m_settings;

        public bool Initialized { get { return m_Initialized; } }
        public ParticleSettings Settings { get { return m_settings; } }
        public SpriteBlendMode SpriteBlendMode { get { return m_settings.m_SpriteBlendMode; } }


        /// <summary>
        /// Neither value is read here; the component always takes AdditiveDrawOrder as its
        /// DrawOrder, whatever blend mode the settings choose.
        /// </summary>
        public int AlphaBlendDrawOrder = 100;
        public int AdditiveDrawOrder = 200;

        #region Private variables
        private int m_howManyEffects = 1;
        /// <summary>
        /// Shared by the three rotating emitters, so calling one advances the angle seen by the
        /// others, and the angle keeps growing across calls without wrap-around.
        /// </summary>
        float m_rotationAngle;
        bool m_Initialized;

        /// <summary>
        /// Emission uses Shared.Random rather than this instance.
        /// </summary>
        System.Random mRandom = new System.Random();
        
        /// <summary>
        /// Array containing the particles.
        /// </summary>
        Particle[] m_particles = null;

        /// <summary>
        /// Texture instance of the particle.
        /// </summary>
        Texture2D m_instanceTexture;

        /// <summary>
        /// Iteration helper.
        /// </summary>
        Queue<Particle> freeParticles;
        
        #endregion

        public Particle[] Particles { get { return m_particles; } }
        
        /// <summary>
        /// Builds a new list on every read, so calling it each frame allocates. Throws if read
        /// before the pool exists, since m_particles is still null.
        /// </summary>
        public List<Particle> ActiveParticles {
            get {
                List<Particle> particles = new List<Particle>();
                for (int i = 0; i < m_particles.Length; i++) {
                    if (m_particles[i].m_active) {
                        particles.Add(m_particles[i]);
                    }
                }
                return particles;
            }
        }

        public int ParticleCount {
            get {
                if (m_particles == null) {
                    return 0;
                }
                // Pool capacity, not the number alive; equals howManyEffects * m_maxNumParticles
                // once created.
                return m_particles.Length;
            }
        }


        public ParticleEmitter2D(ParticleSettings particleSettings2D, int howManyEffects)
        {
            this.m_settings = particleSettings2D;
            this.m_howManyEffects = howManyEffects;
        }

        public ParticleEmitter2D(ParticleSettings particleSettings2D, int howManyEffects, ContentManager content)
        {
            this.m_settings = particleSettings2D;
            this.m_howManyEffects = howManyEffects;
            InitializeAndLoadContent(content);
        }

        /// <summary>
        /// Throws away the whole pool, including live particles, and builds a new one, so
        /// everything on screen vanishes. The forced collection makes this call costly, so keep it
        /// out of per-frame code.
        /// </summary>
        public void ResetEffectCount(int howManyEffects)
        {
            m_howManyEffects = howManyEffects;
            m_particles = null;
            freeParticles = null;
            this.CreateParticles();
            GC.Collect();
        }

        private void CreateParticles()
        {
            // Sized so that howManyEffects emissions of m_maxNumParticles each fit at once; for
            // example 3 effects * 50 max = 150 slots.
            m_particles = new Particle[m_howManyEffects * m_settings.m_maxNumParticles];
            // iteration helper
            freeParticles = new Queue<Particle>(m_howManyEffects * m_settings.m_maxNumParticles);

            for (int i = 0; i < m_particles.Length; ++i) 
            {
                m_particles[i] = new Particle();
                freeParticles.Enqueue(m_particles[i]);
            }
            // A zero-sized pool leaves m_Initialized false, so any later emission throws in
            // InitParticles.
            if ((m_particles.Length > 0) && (freeParticles != null))
            {
                m_Initialized = true;
            }

        }
        public void Initialize()
        {
            // Sets up no texture and no origin; Draw(ref SpriteBatch) needs m_instanceTexture,
            // which InitializeAndLoadContent loads and Initialize(ref texture) keeps.
            this.CreateParticles();
        }
        /// <summary>
        /// Instanciate current Emitter class
        /// </summary>
        public void Initialize(ref Texture2D texture)
        {
            m_instanceTexture = texture;
            this.CreateParticles();
            // Centres the draw origin on the texture only when the settings left it at zero, so an
            // explicit origin is kept. The division is integer, so a 15-pixel width gives 7, not
            // 7.5.
            if ((texture != null) && (m_settings.m_origin == Vector2.Zero))
            {
                m_settings.m_origin.X = texture.Width / 2;
                m_settings.m_origin.Y = texture.Height / 2;
            }
        }
        public void InitializeAndLoadContent(ContentManager Content)
        {
            // The texture must load before the pool is built, because the origin step below reads
            // its size.
            m_instanceTexture = Content.Load<Texture2D>(this.Settings.m_TextureFilename);
            this.CreateParticles();
            if ((m_instanceTexture != null) && (m_settings.m_origin == Vector2.Zero))
            {
                m_settings.m_origin.X = m_instanceTexture.Width / 2;
                m_settings.m_origin.Y = m_instanceTexture.Height / 2;
            }
        }
        /// <summary>
        /// Live particles are not handed back one by one; the queue is cleared and every slot
        /// re-enqueued, so no slot can end up in the queue twice.
        /// </summary>
        public void ResetParticles()
        {
            freeParticles.Clear();

            for (int i = 0; i < m_particles.Length; ++i)
            {
                m_particles[i].m_active = false;
                // Parks the particle well off screen as well as marking it inactive.
                m_particles[i].m_position.X = -1000;
                m_particles[i].m_position.Y = -1000;

                freeParticles.Enqueue(m_particles[i]);
            }
        }

        /// <summary>
        /// Add `numParticles` particles in one-time emission.
        /// </summary>
        private void InitParticles(int numParticles, Vector2 where)
        {
            // Checks only that the pool exists, not that a texture was loaded.
            if (!this.Initialized)
            {
                throw new Exception("Initalize and LoadContent must be called prior to calling this method.");
            }

            // When the pool is empty the extra requests are dropped silently, so a burst can
            // produce fewer particles than count.
            for (int i = 0; (i < numParticles) && (freeParticles.Count > 0); ++i)
            {
                // Moves the pooled object out of the queue; it goes back only when UpdateBase sees
                // it turn inactive.
                Particle p = freeParticles.Dequeue();
                InitializeParticle(ref p, where);
            }
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticles(Vector2 where) 
        {
            this.AddParticles(where, 1);
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticles(Vector2 where, int instancesPerFrame) 
        {
            // Each instance is a separate burst with its own random count, so instancesPerFrame
            // multiplies how many particles are taken from the pool.
            for(int numInstances = 0; numInstances < instancesPerFrame; numInstances++) 
            {
                // The upper bound is exclusive, so m_maxNumParticles itself is never drawn. For
                // min 5, max 10 the count is 5 to 9.
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesAboutCircle(float Radius, Vector2 origin)
        {
            this.AddParticlesAboutCircle(Radius, origin, 1);
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesAboutCircle(float Radius, Vector2 origin, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                Vector2 where = Shared.GetRandomPositionOnCircle(Radius, origin);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesFillCircle(float Radius, Vector2 origin)
        {
            this.AddParticlesFillCircle(Radius, origin, 1);
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesFillCircle(float Radius, Vector2 origin, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                Vector2 where = Shared.GetRandomPositionWithinCircle(Radius, origin);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesInHalfCircle(float Radius, Vector2 origin)
        {
            this.AddParticlesInHalfCircle(Radius, origin, 1);
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesInHalfCircle(float Radius, Vector2 origin, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                Vector2 where = Shared.GetRandomPositionOnHalfCircle(Radius, origin);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }


        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesAboutRectangle(Rectangle rectangle)
        {
            this.AddParticlesAboutRectangle(rectangle, 1);
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesAboutRectangle(Rectangle rectangle, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                Vector2 where = Shared.GetRandomPositionOnRectangle(rectangle);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesFillRectangle(Rectangle rectangle)
        {
            this.AddParticlesFillRectangle(rectangle, 1);
        }

        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticlesFillRectangle(Rectangle rectangle, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                Vector2 where = Shared.GetRandomPositionWithinRectangle(rectangle);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// Generate particles between the start and end points.
        /// <param name="start">start Vector2 point</param> 
        /// <param name="end">end Vector2 point</param> 
        /// </summary>
        public void AddParticlesInLine(Vector2 start, Vector2 end)
        {
            this.AddParticlesInLine(start, end, 1);
        }


        /// <summary>
        /// 
        /// <param name="start">start Vector2 point</param> 
        /// <param name="end">end Vector2 point</param> 
        /// </summary>
        public void AddParticlesInLine(Vector2 start, Vector2 end, int instancesPerFrame)
        {
            this.AddParticlesInLine(start, end, 0, instancesPerFrame);
        }

        /// <summary>
        /// 
        /// <param name="start">start Vector2 point</param> 
        /// <param name="end">end Vector2 point</param> 
        /// <param name="rotationInDegrees">A value in degrees to rotate your particle field.</param> 
        /// </summary>
        public void AddParticlesInLine(Vector2 start, Vector2 end, float rotationInDegrees, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                // Negative angles are ignored here, so only clockwise-positive values rotate.
                // Because end is overwritten, each further instance turns the line by the angle
                // again.
                if (rotationInDegrees > 0)
                {
                    end = Shared.CalculateOffsetDestinationFromOriginByRotation(start, end, rotationInDegrees);
                }
                Vector2 where = Shared.GetRandomPositionBetweenTwoPoints(start, end);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// 
        /// <param name="p1">p1 Vector2 point</param> 
        /// <param name="p2">p2 Vector2 point</param> 
        /// <param name="p3">p3 Vector2 point</param> 
        /// </summary>
        public void AddParticlesAboutTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            this.AddParticlesAboutTriangle(p1, p2, p3, 1);
        }

        /// <summary>
        /// 
        /// <param name="p1">p1 Vector2 point</param> 
        /// <param name="p2">p2 Vector2 point</param> 
        /// <param name="p3">p3 Vector2 point</param> 
        /// </summary>
        public void AddParticlesAboutTriangle(Vector2 p1, Vector2 p2, Vector2 p3, int instancesPerFrame)
        {
            this.AddParticlesAboutTriangle(p1, p2, p3, 0, instancesPerFrame);
        }

        /// <summary>
        /// 
        /// <param name="p1">p1 Vector2 point</param> 
        /// <param name="p2">p2 Vector2 point</param> 
        /// <param name="p3">p3 Vector2 point</param> 
        /// <param name="rotationInDegrees">A value in degrees to rotate your particle field.</param> 
        /// </summary>
        public void AddParticlesAboutTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationInDegrees, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                if (rotationInDegrees > 0)
                {
                    // p1 stays fixed as the pivot. The rotated points carry over to the next
                    // instance, so rotation builds up by rotationInDegrees per instance.
                    p2 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p2, rotationInDegrees);
                    p3 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p3, rotationInDegrees);
                }
                Vector2 where = Shared.GetRandomPositionOnTriangle(p1, p2, p3);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// Generate the particles for your field covering the inner area of your triangle.
        /// <param name="p1">p1 Vector2 point</param> 
        /// <param name="p2">p2 Vector2 point</param> 
        /// <param name="p3">p3 Vector2 point</param>
        /// <param name="rotationInDegrees">A value in degrees to rotate your particle field.</param> 
        /// </summary>
        public void AddParticlesFillTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationInDegrees)
        {
            this.AddParticlesFillTriangle(p1, p2, p3, rotationInDegrees, 1);
        }

        /// <summary>
        /// Generate the particles for your field covering the inner area of your triangle.
        /// <param name="p1">p1 Vector2 point</param> 
        /// <param name="p2">p2 Vector2 point</param> 
        /// <param name="p3">p3 Vector2 point</param>
        /// <param name="rotationInDegrees">A value in degrees to rotate your particle field.</param> 
        /// </summary>
        public void AddParticlesFillTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationInDegrees, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                if (rotationInDegrees > 0)
                {
                    p2 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p2, rotationInDegrees);
                    p3 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p3, rotationInDegrees);
                }
                Vector2 where = Shared.GetRandomPositionWithinTriangle(p1, p2, p3);
                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, where);
            }
        }

        /// <summary>
        /// Generate the particles for your field covering the inner area of your triangle.
        /// <param name="origin">p1 Vector2 point</param> 
        /// <param name="rotationSpeed">The speed that you wish to rotate your particle field.</param> 
        /// <param name="originOffset">
        /// Rotate your particles surrounding the main origin.  Example if origin is 0,0 currently and 
        /// if originOffset = 100 then the output would be a random point on that circle.
        /// </param> 
        /// <param name="distanceFromOrigin">
        /// If you are rotating your particles at an offset from the origin then mostlikly you will also
        /// want to adjust the distant from that offset.  Example if you are rotating your particles at a radius
        /// 200 then the output would be random points on that radius circle from point origin.
        /// </param> 
        /// </summary>
        public void AddParticlesAboutRotatingCircle(Vector2 origin, float rotationSpeed, float originOffset,
            float distanceFromOrigin)
        {
            this.AddParticlesAboutRotatingCircle(origin, rotationSpeed, originOffset, distanceFromOrigin, 1);
        }

        /// <summary>
        /// Generate the particles for your field covering the inner area of your triangle.
        /// <param name="origin">p1 Vector2 point</param> 
        /// <param name="rotationSpeed">The speed that you wish to rotate your particle field.</param> 
        /// <param name="originOffset">
        /// Rotate your particles surrounding the main origin.  Example if origin is 0,0 currently and 
        /// if originOffset = 100 then the output would be a random point on that circle.
        /// </param> 
        /// <param name="distanceFromOrigin">
        /// If you are rotating your particles at an offset from the origin then mostlikly you will also
        /// want to adjust the distant from that offset.  Example if you are rotating your particles at a radius
        /// 200 then the output would be random points on that radius circle from point origin.
        /// </param> 
        /// </summary>
        public void AddParticlesAboutRotatingCircle(Vector2 origin, float rotationSpeed, float originOffset,
            float distanceFromOrigin, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                // Each instance's point is taken from the caller's origin.
                Vector2 point = Shared.GetRandomPositionOnCircle(originOffset, origin);
                // The angle is stepped once per instance and kept between calls, which is what
                // makes the field turn over time.
                m_rotationAngle += MathHelper.ToRadians(rotationSpeed);
                point = Shared.CalculateDestinationFromOriginForVelocityAndDistance(point,
                    Shared.CalculateVelocityFromAngle(m_rotationAngle), distanceFromOrigin);

                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, point);
            }
        }


        /// <summary>
        /// Generate the particles for your field covering the area of your rectangle.
        /// <param name="rectangle">Rectangle</param> 
        /// <param name="rotationSpeed">The speed that you wish to rotate your particle field.</param> 
        /// <param name="distance">
        /// your particles at a radius
        /// 200 then the output would be random points on that radius circle from point origin.
        /// </param> 
        /// </summary>
        public void AddParticlesAboutRotatingRectangle(Rectangle rectangle, float rotationSpeed, float distance)
        {
            this.AddParticlesAboutRotatingRectangle(rectangle, rotationSpeed, distance, 1);
        }

        /// <summary>
        /// Generate the particles for your field covering the area of your rectangle.
        /// <param name="rectangle">Rectangle</param> 
        /// <param name="rotationSpeed">The speed that you wish to rotate your particle field.</param> 
        /// <param name="distance">
        /// your particles at a radius
        /// 200 then the output would be random points on that radius circle from point origin.
        /// </param> 
        /// </summary>
        public void AddParticlesAboutRotatingRectangle(Rectangle rectangle, float rotationSpeed, float distance, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                Vector2 position = Shared.GetRandomPositionWithinRectangle(rectangle);

                m_rotationAngle += MathHelper.ToRadians(rotationSpeed);
                position = Shared.CalculateDestinationFromOriginForVelocityAndDistance(position,
                    Shared.CalculateVelocityFromAngle(m_rotationAngle), distance);

                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, position);
            }
        }

        /// <summary>
        /// 
        /// <param name="p1">p1 Vector2 point</param> 
        /// <param name="p2">p2 Vector2 point</param> 
        /// <param name="p3">p3 Vector2 point</param> 
        /// <param name="rotationSpeed">The speed that you wish to rotate your particle field.</param> 
        /// <param name="incrementInDegrees">Amount of amount to `increment` your fields location on the circle by.</param> 
        /// <param name="distance">
        /// your particles at a radius
        /// 200 then the output would be random points on that radius circle from point origin.
        /// </param> 
        /// </summary>
        public void AddParticlesAboutRotatingTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationSpeed, float incrementInDegrees, float distance)
        {
            this.AddParticlesAboutRotatingTriangle(p1, p2, p3, rotationSpeed, incrementInDegrees, distance, 1);
        }

        /// <summary>
        /// 
        /// <param name="p1">p1 Vector2 point</param> 
        /// <param name="p2">p2 Vector2 point</param> 
        /// <param name="p3">p3 Vector2 point</param> 
        /// <param name="rotationSpeed">The speed that you wish to rotate your particle field.</param> 
        /// <param name="incrementInDegrees">Amount of amount to `increment` your fields location on the circle by.</param> 
        /// <param name="distance">
        /// your particles at a radius
        /// 200 then the output would be random points on that radius circle from point origin.
        /// </param> 
        /// </summary>
        public void AddParticlesAboutRotatingTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationSpeed, float incrementInDegrees, float distance, int instancesPerFrame)
        {
            for (int numInstances = 0; numInstances < instancesPerFrame; numInstances++)
            {
                // Here rotationSpeed is used as a rotation in degrees, while incrementInDegrees is
                // what steps the shared orbit angle.
                if (rotationSpeed > 0)
                {
                    p2 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p2, rotationSpeed);
                    p3 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p3, rotationSpeed);
                }

                Vector2 position = Shared.GetRandomPositionOnTriangle(p1, p2, p3);

                m_rotationAngle += MathHelper.ToRadians(incrementInDegrees);
                position = Shared.CalculateDestinationFromOriginForVelocityAndDistance(position,
                    Shared.CalculateVelocityFromAngle(m_rotationAngle), distance);

                int count = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                InitParticles(count, position);
            }
        }


        /// <summary>
        /// The initialize particle method.  This method will initialize a single particle based upon the
        /// supplied argument.
        /// </summary>
        /// <param name="p">Particle</param>
        /// <param name="where">Vector2</param>
        private void InitializeParticle(ref Particle p, Vector2 where)
        {
            // pick some random parameters based off the particle settings
            var speed = Shared.RandomF((float)m_settings.m_minSpeed, (float)m_settings.m_maxSpeed);
            var lifetime = Shared.RandomF(m_settings.m_minLifetime, m_settings.m_maxLifetime);
            float scale = Shared.RandomF(m_settings.m_minScale, m_settings.m_maxScale);
            float scaleDecay = Shared.RandomF(m_settings.m_minScaleDecay, m_settings.m_maxScaleDecay);
            float rotationSpeed = Shared.RandomF(m_settings.m_minRotationSpeed, m_settings.m_maxRotationSpeed);
            
            // The settings are passed by ref, so the particle reads the live values, not a
            // snapshot.
            p.Initialize(where, 
                         speed, 
                         lifetime, 
                         scale, 
                         scaleDecay, 
                         rotationSpeed, 
                         ref m_settings);
        }

        private Vector2 PickRandomDirection(float randomizeIntensity)
        {
            var angle = Shared.RandomF(0, mTwoPI);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * randomizeIntensity;
        }

        private void PickDeviatedDirection(ref Particle particle)
        {
            var deviationAngle = 0.0f;

            // Returns true only when the particle's life reaches a new entry in the deviation
            // table, so direction changes happen at those points and not every frame.
            if (particle.GetCurrentLifeValueIndexed(ref particle.m_lastVelocityDeviationIndex, ref deviationAngle, 
                    ref m_settings.m_VelocityDeviation))
            {
                deviationAngle *= mPIDiv360; // convert degrees to radians

                // Determine precalculated angle
                double theta = Math.Atan2(particle.m_velocity.Y, particle.m_velocity.X);
                
                // Deviate angle
                theta = Shared.RandomD(theta - deviationAngle, theta + deviationAngle);
                // Atan2 gives values in -PI..PI, so this only moves negative angles into 0..2PI.
                // Cos and Sin give the same result either way.
                if (theta > MathHelper.TwoPi)
                    theta -= MathHelper.TwoPi;
                else if (theta < 0.0d)
                    theta += MathHelper.TwoPi;

                // Update velocity
                var direction = new Vector2((float) Math.Cos(theta), (float) Math.Sin(theta));
                // Keeps the current speed and changes only the heading. A zero velocity stays
                // zero.
                Vector2.Multiply(ref direction, particle.m_velocity.Length(), out particle.m_velocity);
            }
        }

        /// <summary>
        /// <para>With respect to the sub class release, it is suggested that one can override this method
        /// to provided custom functionality.  In turn, one can call the UpdateBase method to provision
        /// the core particle update routine.</para>
        /// <para>This method can be used when you do not have any moving particle emitter effects or
        /// what you are attempting to accomplish with your effect is not compensating for moving particle
        /// emitters.</para>
        /// <para>Try to use this method when your particle emitter is in a fixed position, such as a
        /// camp fire.  If your particle emitter is moving then you might want to consider using a different
        /// update routine.</para>
        /// </summary>

        public virtual void Update(GameTime gameTime)
        {
            UpdateBase(gameTime, Vector2.Zero);
        }

        /// <summary>
        /// <para>With respect to the sub class release, it is suggested that one can override this method
        /// to provided custom functionality.  In turn, one can call the UpdateBase method to provision
        /// the core particle update routine.</para>
        /// <para>This method can be used when you want to add additional functionality to the update method,
        /// or if you have some form of movement that needs to be compensated for inside your particle effect.  This
        /// method allows you to do this.</para>
        /// <para>param name="amountToMove": Amount to move the particle effect</para>
        /// </summary>
        public virtual void Update(GameTime gameTime, Vector2 amountToMove)
        {
            UpdateBase(gameTime, amountToMove);
        }

        /// <summary>
        /// <para>With respect to the sub class release, it is suggested that one can override this method
        /// to provided custom functionality.  In turn, one can call the UpdateBase method to provision
        /// the core particle update routine.</para>
        /// <para>This method can be used when you have moving particle emitters and you want to compensate
        /// your particle emitter particle so that they are trailing and moving at the same rate as the
        /// emitter.  Essentially this allows you to create a trail effect.</para>
        /// <para>param name="currentPosition": current position of the emitter</para>
        /// <para>param name="previousPosition": next/future position of the emitter</para>
        /// </summary>
        public virtual void Update(GameTime gameTime, Vector2 currentPosition, Vector2 previousPosition)
        {
            Vector2 amountToMove;
            // Despite the names, the offset is current minus previous. If previousPosition is
            // really the next position, the sign is reversed.
            Vector2.Subtract(ref currentPosition, ref previousPosition, out amountToMove);
            UpdateBase(gameTime, amountToMove);
        }

        /// <summary>
        /// Update all the particles in this emitter.
        /// Called by the Update method in one the subclass implementations.
        /// </summary>
        internal void UpdateBase(GameTime gameTime, Vector2 amountToMove)
        {
            // null means the emitter was enqueued for removal
            if (m_particles == null)
            {
                return;
            }

            // Everything after this scales by real seconds, so particle motion does not depend on
            // frame rate.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            for(int i = 0; i < m_particles.Length; i++) 
            {
                // The whole array is scanned every frame, so the cost grows with pool size, not
                // with how many particles are alive.
                if(m_particles[i].m_active) 
                {
                    // Velocity.X
                    m_particles[i].GetCurrentLifeValueIndexed(ref m_particles[i].m_lastVelocityXIndex,
                        ref m_particles[i].m_velocity.X, ref m_settings.m_VelocityX);
                    // Velocity.Y
                    m_particles[i].GetCurrentLifeValueIndexed(ref m_particles[i].m_lastVelocityYIndex,
                        ref m_particles[i].m_velocity.Y, ref m_settings.m_VelocityY);
                    // Velocity deviation
                    PickDeviatedDirection(ref m_particles[i]);
                    // Gravity.X
                    m_particles[i].GetCurrentLifeValueIndexed(ref m_particles[i].m_lastGravityXIndex, 
                        ref m_particles[i].m_gravity.X, ref m_settings.m_GravityX);
                    // Gravity.Y 
                    m_particles[i].GetCurrentLifeValueIndexed(ref m_particles[i].m_lastGravityYIndex,
                        ref m_particles[i].m_gravity.Y, ref m_settings.m_GravityY);


                    // May set m_active to false when the lifetime ends, which is why the flag is
                    // checked again straight away.
                    m_particles[i].Update(elapsed, ref this.m_settings);
                    if (!m_particles[i].m_active) 
                    {
                        // Checked right after Update, so each dying particle is enqueued only
                        // once. The particle is not active again until it is dequeued.
                        freeParticles.Enqueue(m_particles[i]);
                    }

                    if (amountToMove != Vector2.Zero)
                    {
                        // The offset is still added to a particle that just died. This has no
                        // visible effect, because inactive particles are skipped when drawing.
                        Vector2.Add(ref m_particles[i].m_position, ref amountToMove, out m_particles[i].m_position);
                    }
                }
            }
        }



        /// <summary>
        /// <para>With respect to the sub class release, it is suggested that one can override this method
        /// to provided custom functionality.  In turn, one can call the Draw base routine or the DrawBase routine to provision
        /// custom functionality.</para>
        /// <para>This method can use the particle settings spriteBlendMode property to determine which rendering topology will
        /// be used (e.g., AlphaBlend or Additive).</para>
        /// <para>param spriteBatch: SpriteBatch object.</para>
        /// </summary>
        public virtual void Draw(ref SpriteBatch spriteBatch)
        {
			// Uses the texture loaded by InitializeAndLoadContent or given to Initialize; if only
			// Initialize() was called, this texture is null.
			DrawBase(ref spriteBatch, ref m_instanceTexture);
        }


        /// <summary>
        /// <para>With respect to the sub class release, it is suggested that one can override this method
        /// to provided custom functionality.  In turn, one can call the Draw base routine or the DrawBase routine to provision
        /// custom functionality.</para>
        /// <para>This method can use the particle settings spriteBlendMode property to determine which rendering topology will
        /// be used (e.g., AlphaBlend or Additive).</para>
        /// <para>param spriteBatch: SpriteBatch object.</para>
        /// <para>param text2D: texture to be drawn within the context of the particle</para>
        /// </summary>
        public virtual void Draw(ref SpriteBatch spriteBatch, ref Texture2D texture)
        {
            DrawBase(ref spriteBatch, ref texture);
        }


        /// <summary>
        /// Called by Draw in one of the derived classes to handle de specifics of drawing each particle.
        /// </summary>
        internal void DrawBase(ref SpriteBatch spriteBatch, ref Texture2D texture)
        {
            // null means the emitter was enqueued for removal
            if (m_particles == null)
            {
                return;
            }
            for(int i = 0; i < m_particles.Length; ++i) 
            {
                if (m_particles[i].m_active)
                {

                    // The source rectangle is null, so the whole texture is drawn. The origin and
                    // layer depth are shared by all particles; colour, rotation and scale are per
                    // particle.
                    spriteBatch.Draw(
                        texture,
                        m_particles[i].m_position,
                        null,
                        m_particles[i].m_color,
                        m_particles[i].m_rotation,
                        m_settings.m_origin,
                        m_particles[i].m_scale,
                        SpriteEffects.None,
                        m_settings.m_LayerDepth);
                }
            }
        }

    }   
}
