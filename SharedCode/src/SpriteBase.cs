/*
 * Models one game sprite whose position and velocity live in a Cartesian space where Y grows
 * upward, with screen-space ("polar") views reached through Shared's conversions and a negated Y
 * for velocity. A sprite is built from a SpriteSettings object, which seeds its health, motion,
 * animations, laser, particle and waypoint parts. LoadContent must then run to load those parts
 * and to fill the bone matrices and cached collision size that drawing and Collide read. Each
 * frame, Update plays out death animations and particles, lets the activation timer revive the
 * sprite, and for an Active sprite applies seeking and manager acceleration, rebuilds the world
 * matrix, spins, moves and updates attached effects. Activate and DeactivateSpriteBase switch
 * state, raise ActiveChanged and notify the owning manager found through Shared.mCollisionManager,
 * while HandleCollision subtracts damage and deactivates at zero health; most methods catch and
 * log their own exceptions through Error.Write_Ex.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedCode.LightningEffects;
using SharedCode.Waypoints;
using EZFX.EZFX2D;

namespace SharedCode
{
    /// <summary>
    /// Keeps every per-sprite value in public fields, so managers and subclasses read and write
    /// them directly. The position field marks the sprite's top-left corner in Cartesian space, and
    /// the centre properties derive the middle by adding half the width and subtracting half the
    /// height.
    /// </summary>
    public class SpriteBase
    {
        // game engine objects variables
        // events
        public delegate void ActiveChanged_EventHandler(SpriteBase sender, int AllSpritesIndex_owner, bool active);
        /// <summary>
        /// Raised by ActivateSpriteBase with true and by DeactivateSpriteBase with false, before
        /// the state field changes, so handlers still see the previous state; the second argument
        /// is the owner's sprite index, -1 when the sprite was not built with an owner.
        /// </summary>
        public event ActiveChanged_EventHandler ActiveChanged;
        // models
        public static BasicEffect mBasicEffect;

        // game engine varables
        public int m_handle;                                // the unique handle of the sprite { this is initialized in ConstructorHelper() }
        /// <summary>
        /// Read by the owner-taking constructor of another sprite to fill that sprite's owner
        /// index.
        /// </summary>
        public int m_AllSpritesIndex = -1;                  // this is used to store data on the sprite, rather than calculating it each time
        /// <summary>
        /// Copied from the owner's m_AllSpritesIndex in the owner constructor and passed through
        /// ActiveChanged; stays -1 otherwise.
        /// </summary>
        public int m_AllSpritesIndex_owner = -1;
        /// <summary>
        /// Index of the managing SpriteManagerBase, looked up through Shared.mCollisionManager for
        /// the activate and deactivate callbacks and for acceleration; -1 skips all three.
        /// </summary>
        public int m_AllSpriteManagerBaseIndex = -1;        // this is used to store data on the sprite, rather than calculating it each time
        public int m_ManagerCollectionIndex;
        public int m_velocityValue;
        /// <summary>
        /// Reset to the settings' default on each activation and lowered by HandleCollision; the
        /// sprite deactivates once it reaches zero or below.
        /// </summary>
        public int m_health;
        /// <summary>
        /// Amount this sprite takes off another sprite's health when that sprite handles a
        /// collision with it; a value of zero or less deals no damage.
        /// </summary>
        public int m_damage;
        public int m_score;
        /// <summary>
        /// One-shot flag: the next activation clears it instead of calling the manager's
        /// OnSpriteActivate.
        /// </summary>
        public bool m_bypass_OnSpriteActivate;
        public SpriteSettings m_SpriteSettings;
        /// <summary>
        /// Absolute bone transforms copied from the model in LoadContent; Draw3DContent indexes
        /// them by each mesh's parent bone, so they must come from the same model that is drawn.
        /// </summary>
        public Matrix[] m_matrices;
        public Animation m_Animation_Update;
        public Animation m_Animation_Activate;
        public Animation m_Animation_Deactivate;
        /// <summary>
        /// Game time of the latest collision handled by a vulnerable sprite.
        /// </summary>
        public TimeSpan m_LastImpact = TimeSpan.Zero;
        public TimeSpan m_lastFire = TimeSpan.Zero;
        public TimeSpan m_displayRedFlashStarted = TimeSpan.Zero;
        public Vector3 m_rotation;
        /// <summary>
        /// Rotation restored on every activation and used as the base angle by the velocity-facing
        /// setters.
        /// </summary>
        public Vector3 m_rotation_initial;
        public Vector3 m_position_cartesian;
        /// <summary>
        /// Position before the latest UpdateCartesianPosition step.
        /// </summary>
        public Vector3 m_position_cartesian_last;
        public Vector3 m_velocity_cartesian;
        /// <summary>
        /// Velocity as it was before the last write through Velocity_Polar; other writes to
        /// m_velocity_cartesian leave it unchanged.
        /// </summary>
        public Vector3 m_velocity_cartesian_last;
        /// <summary>
        /// Added to m_rotation once per active Update, so it is a per-frame step in radians and
        /// does not scale with elapsed time or speed.
        /// </summary>
        public Vector3 m_rotationSpeed;
        /// <summary>
        /// Starts at one on every axis, but Initialize replaces it with the settings' scale.
        /// </summary>
        public Vector3 m_scale = new Vector3(1f);
        /// <summary>
        /// Only an Active sprite moves, seeks and draws its model, thrust and laser;
        /// DeactivateSpriteBase sets Dead and then calls Free, whose base version sets Available.
        /// </summary>
        public SpriteState m_SpriteState;
        /// <summary>
        /// Diffuse colour fed to the model's effect; reset from the settings on each activation.
        /// </summary>
        public Vector3 m_diffuseColor;
        /// <summary>
        /// Created in ConstructorHelper; when its Update reports true, UpdateSpriteState activates
        /// a sprite that is not already Active.
        /// </summary>
        public SpriteTimer m_activateTimer;
        /// <summary>
        /// Not created here; when assigned it is updated on every UpdateSpriteState call, whatever
        /// the state.
        /// </summary>
        public SpriteRange m_SpriteRange;
        /// <summary>
        /// Target held by the locked seek modes until it stops being Active; cleared on
        /// deactivation.
        /// </summary>
        protected SpriteBase m_seekTarget;
        /// <summary>
        /// Point whose centre the sprite must move farther than the seek activation distance from
        /// before a new seek search runs; this code only reads it.
        /// </summary>
        public Vector3 m_seekOrigin;
        /// <summary>
        /// Cache behind Dimensions; an empty rectangle means not yet computed. Collide and the
        /// rectangle properties read this field directly, so it must be filled before they are
        /// used.
        /// </summary>
        private Rectangle m_dimensions;
        /// <summary>
        /// Two offsets, 25 up and 25 down on Y, set in Initialize and exposed read-only through
        /// ExtendedExtent.
        /// </summary>
        protected Vector3[] m_extendedExtent;
        // game engine effects
        public Thrust3D m_Thrust3D;
        /// <summary>
        /// Not created here; if assigned, it is loaded, restarted on activation, updated at the
        /// screen centre, drawn only while Active and cleared by Free.
        /// </summary>
        public Thrust2D m_Thrust2D;
        /// <summary>
        /// Created in LoadContent_Universal when the settings name a particle file; it keeps
        /// updating and drawing after deactivation so live particles can finish.
        /// </summary>
        public ParticleEmitter2D m_XMLEmitter_Update;
        /// <summary>
        /// Created from laser settings in ConstructorHelper; its presence makes Collide use a
        /// rotated-rectangle test and lets Dimensions fall back to its size.
        /// </summary>
        public Laser m_Laser;
        // transform calculation variables
        public Matrix m_matWorld;
        public Matrix m_matRotation;
        // waypoints
        public WaypointManager m_WaypointManager;

        #region Properties
        public int Handle
        {
            get { return m_handle; }
        }
        public Vector3[] ExtendedExtent
        {
            get { return m_extendedExtent; }
        }
        /// <summary>
        /// Not stored: each read converts m_position_cartesian with Shared.Calculate2DCoordinates
        /// and each write replaces it with Shared.Calculate3DCoordinates.
        /// </summary>
        public Vector2 Position_Polar
        {
            get { return Shared.Calculate2DCoordinates(m_position_cartesian); }
            set { m_position_cartesian = Shared.Calculate3DCoordinates(value); }
        }
        /// <summary>
        /// Screen-space velocity is the Cartesian velocity with Y negated: Cartesian (3, 4) reads
        /// as (3, -4), and writing (2, 5) stores X 2 and Y -5 after saving the old value in
        /// m_velocity_cartesian_last. Z is never touched.
        /// </summary>
        public Vector2 Velocity_Polar
        {
            get { return new Vector2(m_velocity_cartesian.X, -m_velocity_cartesian.Y); }
            set 
            { 
                m_velocity_cartesian_last = m_velocity_cartesian;
                m_velocity_cartesian.X = value.X;
                m_velocity_cartesian.Y = -value.Y;
            }
        }
        /// <summary>
        /// Same Y flip applied to the velocity saved by the last Velocity_Polar write.
        /// </summary>
        public Vector2 Velocity_Polar_Last
        {
            get { return new Vector2(m_velocity_cartesian_last.X, -m_velocity_cartesian_last.Y); }
        }
        public Vector3 Position_Cartesian
        {
            get { return m_position_cartesian; }
        }
        /// <summary>
        /// Truncates the converted position toward zero, so (12.7, -3.7) gives X 12 and Y -3, and
        /// takes its size from the cached m_dimensions rather than the Dimensions property.
        /// </summary>
        public Rectangle PositionRect_Polar
        {
            get { return new Rectangle((int)this.Position_Polar.X, (int)this.Position_Polar.Y, m_dimensions.Width, m_dimensions.Height); }
        }
        /// <summary>
        /// Same truncation on the raw Cartesian position, with the cached size and no conversion.
        /// </summary>
        public Shared.CartesianRectangle PositionRect_Cartesian
        {
            get { return new Shared.CartesianRectangle((int)m_position_cartesian.X, (int)m_position_cartesian.Y, m_dimensions.Width, m_dimensions.Height); }
        }
        /// <summary>
        /// Predicts without moving: position plus velocity times speed times the seconds of the
        /// last frame from Shared.mGameTime. Velocity (100, 0, 0), speed 2 and a 0.016 s frame give
        /// a step of 3.2 on X. On failure the current position is returned.
        /// </summary>
        public Vector3 NextPosition_Cartesian(float speed)
        {
            Vector3 nextDestination = m_position_cartesian;
            try
            {
                Vector3 delta;
                Vector3.Multiply(ref m_velocity_cartesian, speed, out delta);
                Vector3.Multiply(ref delta, (float)Shared.mGameTime.ElapsedGameTime.TotalSeconds, out delta);
                Vector3.Add(ref nextDestination, ref delta, out nextDestination);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return nextDestination;
        }
        /// <summary>
        /// Same prediction converted to screen space through Shared.Calculate2DCoordinates.
        /// </summary>
        public Vector2 GetNextPosition_Polar(float speed)
        {
            return Shared.Calculate2DCoordinates(NextPosition_Cartesian(speed));
        }
        /// <summary>
        /// Starts from the current screen rectangle so a failed prediction returns it unchanged;
        /// only X and Y move, truncated toward zero, and the size stays the cached one.
        /// </summary>
        public Rectangle GetNextPositionRect_Polar(float speed)
        {
            Rectangle nextPositionRect = this.PositionRect_Polar;
            try
            {
                Vector2 nextPosition_Polar = GetNextPosition_Polar(speed);
                nextPositionRect.X = (int)nextPosition_Polar.X;
                nextPositionRect.Y = (int)nextPosition_Polar.Y;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return nextPositionRect;
        }
        protected SpriteTimer Timer
        {
            get { return m_activateTimer; }
        }
        /// <summary>
        /// Uses Rectangle.Center, which halves in integers: a rectangle at (10, 20) sized 15 by 9
        /// gives (17, 24).
        /// </summary>
        public Vector2 Center_Polar
        {
            get
            {
                Rectangle centerRect = this.PositionRect_Polar;
                return new Vector2(centerRect.Center.X, this.PositionRect_Polar.Center.Y);
            }
        }
        /// <summary>
        /// Y is up in Cartesian space, so the centre lies half a height below the top-left
        /// position: position (10, 50) with size 20 by 30 gives (20, 35). Z is always 0 here,
        /// whatever the position's Z.
        /// </summary>
        public Vector3 Center_Cartesian
        {
            get { return new Vector3(m_position_cartesian.X + (m_dimensions.Width * 0.5f), m_position_cartesian.Y - (m_dimensions.Height * 0.5f), 0); }
        }
        public Vector2 Center_Cartesian2D
        {
            get { return new Vector2(m_position_cartesian.X + (m_dimensions.Width * 0.5f), m_position_cartesian.Y - (m_dimensions.Height * 0.5f)); }
        }
        /// <summary>
        /// Applies the same half-size offset to m_seekOrigin so UpdateActions compares centre to
        /// centre when checking the seek activation distance.
        /// </summary>
        public Vector3 Center_Cartesian_SeekOrigin
        {
            get { return new Vector3(m_seekOrigin.X + (m_dimensions.Width * 0.5f), m_seekOrigin.Y - (m_dimensions.Height * 0.5f), 0); }
        }
        /// <summary>
        /// Half the cached width only; the height plays no part, so Collide's circle test treats
        /// each sprite as a circle across its width.
        /// </summary>
        public float Radius
        {
            get { return (m_dimensions.Width * 0.5f); }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Shared across all sprites and incremented before use, so the first handle given out is
        /// 1.
        /// </summary>
        private static int mLastSpriteHandleAssigned = 0;
        /// <summary>
        /// Leaves settings, timer and handle unset; ConstructorHelper is not called.
        /// </summary>
        public SpriteBase()
        {
        }
        public SpriteBase(SpriteSettings SpriteSettings)
            : this(SpriteSettings, null)
        {
        }
        /// <summary>
        /// Stores the manager index before ConstructorHelper runs; with a null manager it stays -1,
        /// which later skips the manager callbacks and acceleration.
        /// </summary>
        public SpriteBase(SpriteSettings SpriteSettings, SpriteManagerBase manager)
        {
            try
            {
                if (manager != null)
                {
                    m_AllSpriteManagerBaseIndex = manager.m_AllSpriteManagersIndex;
                }
                this.ConstructorHelper(SpriteSettings);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Links this sprite to its owner through the owner's sprite index. A null owner throws on
        /// the dereference, the catch logs it and ConstructorHelper is skipped, leaving the sprite
        /// without settings.
        /// </summary>
        public SpriteBase(SpriteSettings SpriteSettings, SpriteManagerBase manager, ref SpriteBase owner)
        {
            try
            {
                if (manager != null)
                {
                    m_AllSpriteManagerBaseIndex = manager.m_AllSpriteManagersIndex;
                }
                m_AllSpritesIndex_owner = owner.m_AllSpritesIndex;
                this.ConstructorHelper(SpriteSettings);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Assigns the handle, registers with the collision manager, stores the settings, creates
        /// the timer, seeds the fields and builds only the parts the settings describe. No content
        /// is loaded here; LoadContent does that afterwards for the parts created here.
        /// </summary>
        public virtual void ConstructorHelper(SpriteSettings SpriteSettings)
        {
            try
            {
                mLastSpriteHandleAssigned++;
                m_handle = mLastSpriteHandleAssigned;
                // Registration happens only when a collision manager already exists and the
                // settings collide with at least one sprite type; otherwise this call adds
                // nothing.
                if ((Shared.mCollisionManager != null) && (SpriteSettings.m_CollidesWith != SpriteType.None))
                {
                    // ADD SPRITE TO COLLISION BASE
                    Shared.mCollisionManager.AddSpriteBase(this);
                }
                m_SpriteSettings = SpriteSettings;
                m_activateTimer = new SpriteTimer(this);
                m_diffuseColor = SpriteSettings.m_diffuseColor;
                // Initialize reads m_SpriteSettings, so it has to follow the assignment above.
                this.Initialize();
                // Each animation is created only when its settings were initialised; an absent one
                // stays null and every later step skips it.
                if (m_SpriteSettings.m_AnimationSettings_Update.Initialized == true)
                {
                    m_Animation_Update = new Animation(m_SpriteSettings.m_AnimationSettings_Update);
                }
                if (m_SpriteSettings.m_AnimationSettings_Activate.Initialized == true)
                {
                    m_Animation_Activate = new Animation(m_SpriteSettings.m_AnimationSettings_Activate);
                }
                if (m_SpriteSettings.m_AnimationSettings_Deactivate.Initialized == true)
                {
                    m_Animation_Deactivate = new Animation(m_SpriteSettings.m_AnimationSettings_Deactivate);
                }
                if (m_SpriteSettings.m_LaserSettings != null)
                {
                    m_Laser = new Laser(m_SpriteSettings.m_LaserSettings);
                }
                if (SpriteSettings.m_WaypointListSettings != null)
                {
                    m_WaypointManager = new WaypointManager(SpriteSettings.m_WaypointListSettings, this);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Copies the starting values out of the settings; private, so subclasses cannot replace
        /// this step.
        /// </summary>
        private void Initialize()
        {
            try
            {
                // Fixed offsets of 25 above and below, independent of the settings.
                m_extendedExtent = new Vector3[2];
                m_extendedExtent[0] = new Vector3(0, 25, 0);
                m_extendedExtent[1] = new Vector3(0, -25, 0);
                m_health = m_SpriteSettings.m_DefaultHealth;
                m_damage = m_SpriteSettings.m_Damage;
                m_rotation = m_SpriteSettings.m_Rotation;
                m_rotation_initial = m_rotation;
                m_rotationSpeed = m_SpriteSettings.m_rotationSpeed;
                m_scale = m_SpriteSettings.m_Scale;
                m_velocity_cartesian = m_SpriteSettings.m_velocity;
                m_velocityValue = m_SpriteSettings.m_velocityValue;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion
        #region LoadContent
        /// <summary>
        /// The shorter overloads pass null for each texture they omit, and the matching animation
        /// then receives null in LoadContent_Universal.
        /// </summary>
        public virtual void LoadContent(Model model)
        {
            this.LoadContent(model, null, null, null);
        }
        public virtual void LoadContent(Model model, Texture2D textureAnimationUpdate)
        {
            this.LoadContent(model, textureAnimationUpdate, null, null);
        }
        public virtual void LoadContent(Model model, Texture2D textureAnimationUpdate, Texture2D textureAnimationActivate)
        {
            this.LoadContent(model, textureAnimationUpdate, textureAnimationActivate, null);
        }
        /// <summary>
        /// Without a model the bone matrices stay unset and the size is not taken from a model;
        /// Draw3DContent needs the matrices to draw one.
        /// </summary>
        public virtual void LoadContent(Model model, Texture2D textureAnimationUpdate, Texture2D textureAnimationActivate, Texture2D textureAnimationDeactivate)
        {
            try
            {
                if (model != null)
                {
                    // Sized to the bone count so Draw3DContent can index by any mesh's parent bone
                    // index.
                    m_matrices = new Matrix[model.Bones.Count];
                    model.CopyAbsoluteBoneTransformsTo(m_matrices);
                    // A rectangle given in the settings takes priority; only without one is the
                    // size taken from the model's bounding spheres.
                    if (m_SpriteSettings.m_CollisionRectangle.IsEmpty == true)
                    {
                        this.SetCollisionDimensions(model);
                    }
                }
                this.LoadContent_Universal(textureAnimationUpdate, textureAnimationActivate, textureAnimationDeactivate);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Loads content for every part ConstructorHelper created, then fills the dimension cache
        /// and loads the waypoint list.
        /// </summary>
        private void LoadContent_Universal(Texture2D textureAnimationUpdate, Texture2D textureAnimationActivate, Texture2D textureAnimationDeactivate)
        {
            try
            {
                if (m_Animation_Activate != null)
                {
                    m_Animation_Activate.LoadContent(textureAnimationActivate);
                }
                if (m_Animation_Update != null)
                {
                    m_Animation_Update.LoadContent(textureAnimationUpdate);
                }
                if (m_Animation_Deactivate != null)
                {
                    m_Animation_Deactivate.LoadContent(textureAnimationDeactivate);
                }
                if (m_SpriteSettings.m_XMLParticles_Update.HasValue == true)
                {
                    // The settings' file name is loaded through Shared.Content, and the emitter is
                    // built for the configured effect count before loading its own content.
                    ParticleSettings particleSettings = Shared.Content.Load<ParticleSettings>(m_SpriteSettings.m_XMLParticles_Update.Value.m_ParticleSettingsFile);
                    m_XMLEmitter_Update = new ParticleEmitter2D(particleSettings, m_SpriteSettings.m_XMLParticles_Update.Value.m_EffectCount);
                    m_XMLEmitter_Update.InitializeAndLoadContent(Shared.Content);
                }
                if (m_Laser != null)
                {
                    m_Laser.LoadContent();
                }
                if (m_Thrust3D != null)
                {
                    m_Thrust3D.LoadContent();
                }
                if (m_Thrust2D != null)
                {
                    m_Thrust2D.LoadContent();
                }
                // reading Dimensions caches the collision dimensions
                Rectangle dimensions = this.Dimensions;
                if (m_WaypointManager != null)
                {
                    m_WaypointManager.waypointList.LoadContent();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion
        /// <summary>
        /// Pairs with EffectEnd around Draw3DContent's shared-effect path. The pass is applied
        /// again before each mesh is drawn, so EffectEnd has nothing to end.
        /// </summary>
        public static void EffectBegin()
        {
            // Applies only the first pass of the first technique, and does nothing while no shared
            // effect is set.
            try
            {
                if (SpriteBase.mBasicEffect != null)
                {
                    SpriteBase.mBasicEffect.Techniques[0].Passes[0].Apply();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public static void EffectEnd()
        {
            // An applied pass needs no ending.
        }
        /// <summary>
        /// Virtual entry point; an override can still reach the shared steps through
        /// ActivateSpriteBase.
        /// </summary>
        public virtual void Activate()
        {
            this.ActivateSpriteBase();
        }
        /// <summary>
        /// Revives the sprite: health, colour, state and rotation return to their starting values,
        /// the manager is told unless the bypass flag is set, animations restart and the 2D thrust
        /// restarts at the screen centre. Also reached from UpdateSpriteState when the timer fires.
        /// </summary>
        protected void ActivateSpriteBase()
        {
            try
            {
                // Unless its settings allow it, a sprite outside the screen's bounds does not
                // activate.
                if ((m_SpriteSettings.m_AllowOutOfBoundsActivation == false) && (m_SpriteSettings.m_SpriteType != SpriteType.SceneSprite))
                {
                    // Tests the top-left position with strict comparisons; a rejected sprite keeps
                    // its previous state and no event is raised.
                    if (!this.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian)) return;
                }
                if (this.ActiveChanged != null)
                {
                    this.ActiveChanged(this, m_AllSpritesIndex_owner, true); // true == active
                }
                m_health = m_SpriteSettings.m_DefaultHealth;
                m_diffuseColor = m_SpriteSettings.m_diffuseColor;
                m_SpriteState = SpriteState.Active;
                m_rotation = m_rotation_initial;
                // The flag suppresses one manager notification and is cleared here, so the
                // following activation notifies again.
                if (m_bypass_OnSpriteActivate == true)
                {
                    m_bypass_OnSpriteActivate = false;
                }
                else if (m_AllSpriteManagerBaseIndex > -1)
                {
                    // The manager is fetched by index from the collision manager each time rather
                    // than held by the sprite.
                    Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).OnSpriteActivate();
                }
                if (this.m_Animation_Update != null)
                {
                    m_Animation_Update.Reset();
                }
                if (this.m_Animation_Activate != null)
                {
                    m_Animation_Activate.Reset();
                }
                if (this.m_Thrust2D != null)
                {
                    this.m_Thrust2D.OnActivate(this.Center_Polar);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Raises the event, marks the sprite Dead, drops any seek target, notifies the manager
        /// unless told to skip, then calls Free; with the base Free the state ends as Available.
        /// </summary>
        protected void DeactivateSpriteBase(bool bypassDeactivateSound)
        {
            try
            {
                if (this.ActiveChanged != null)
                {
                    this.ActiveChanged(this, m_AllSpritesIndex_owner, false); // false == inactive
                }
                m_SpriteState = SpriteState.Dead;
                m_seekTarget = null;
                if ((bypassDeactivateSound == false) && (m_AllSpriteManagerBaseIndex > -1))
                {
                    Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).OnSpriteDeactivate();
                }
                Free();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Virtual; the base version clears the 2D thrust's particles and sets the state to
        /// Available.
        /// </summary>
        public virtual void Free()
        {
            try
            {
                if (m_Thrust2D != null)
                {
                    m_Thrust2D.ResetParticles();
                }
                m_SpriteState = SpriteState.Available;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Invulnerable sprites ignore the hit entirely, not even recording its time. A hit from a
        /// sprite of the same runtime type name goes to HandleCollision_Sibling and deals no
        /// damage; any other hit subtracts the other sprite's damage while both values are
        /// positive. Health 10 hit by damage 4 twice drops to 2; a third hit gives -2 and
        /// deactivates with the manager notified.
        /// </summary>
        public virtual void HandleCollision(SpriteBase collidedSprite, SpriteType collidesWith)
        {
            try
            {
                if (m_SpriteSettings.m_Invulnerable == true)
                {
                    return;
                }
                m_LastImpact = Shared.mGameTime.TotalGameTime;
                if (this.GetType().Name == collidedSprite.GetType().Name)
                {
                    HandleCollision_Sibling(ref collidedSprite);
                }
                else
                {
                    if ((collidedSprite.m_damage > 0) && (m_health > 0))
                    {
                        m_health -= collidedSprite.m_damage;
                    }
                    // Also reached when health was already zero or below, in which case no damage
                    // is taken but deactivation runs again.
                    if (m_health <= 0)
                    {
                        this.DeactivateSpriteBase(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public virtual void HandleCollision_Sibling(ref SpriteBase collidedSprite)
        {
            // override as needed
        }
        /// <summary>
        /// Computed lazily and cached in m_dimensions. Priority is the settings' collision
        /// rectangle when non-empty, then the update animation's scaled size if that animation
        /// exists, then the laser's size, then a square whose side is the settings' radius. A size
        /// already set from a model is non-empty and is returned as is. If the chosen value is
        /// empty the cache stays empty and the chain runs again on the next read.
        /// </summary>
        public Rectangle Dimensions
        {
            get
            {
                if (m_dimensions.IsEmpty == true)
                {
                    try
                    {
                        if (m_SpriteSettings.m_CollisionRectangle.IsEmpty == false)
                        {
                            m_dimensions = m_SpriteSettings.m_CollisionRectangle;
                        }
                        else if (m_Animation_Update != null)
                        {
                            m_dimensions = m_Animation_Update.Dimensions_Scaled;
                        }
                        else if (m_Laser != null)
                        {
                            m_dimensions = m_Laser.Dimensions;
                        }
                        else
                        {
                            // Radius 12.5 truncates to a 12 by 12 rectangle at the origin; a
                            // radius below 1 yields an all-zero rectangle, which Rectangle.IsEmpty
                            // treats as not yet computed.
                            m_dimensions = new Rectangle(0, 0, (int)m_SpriteSettings.m_Radius, (int)m_SpriteSettings.m_Radius);
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.Write_Ex(ex);
                    }
                }
                return m_dimensions;
            }
        }
        /// <summary>
        /// Clears the cache so the next Dimensions read recomputes it; until then Collide and the
        /// rectangle properties see a zero size.
        /// </summary>
        public void ResetDimensions()
        {
            m_dimensions = Rectangle.Empty;
        }
        /// <summary>
        /// Writes the cache directly; Dimensions returns this value as long as it is non-empty.
        /// </summary>
        public void SetCollisionDimensions(Rectangle dimensions)
        {
            try
            {
                m_dimensions = dimensions;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Takes the largest bounding-sphere radius among the meshes, doubles it and scales it per
        /// axis: radius 12.5 with scale X 2 and Y 1 gives 50 by 25. The scale must already come
        /// from the settings, which Initialize ensures. A model with no meshes gives an empty
        /// rectangle.
        /// </summary>
        public void SetCollisionDimensions(Model model)
        {
            try
            {
                if (model != null)
                {
                    float size = 0;
                    for (int i = 0; i < model.Meshes.Count; i++)
                    {
                        if (model.Meshes[i].BoundingSphere.Radius > size)
                        {
                            size = model.Meshes[i].BoundingSphere.Radius;
                        }
                    }
                    SetCollisionDimensions(new Rectangle(0, 0, (int)(size * m_scale.X * 2), (int)(size * m_scale.Y * 2)));
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Faces the screen-space velocity; the Y flip reverses the angle, so Cartesian velocity
        /// (0, 1) gives atan2(-1, 0) = -π/2 and sets the axis to its initial value plus π/2.
        /// </summary>
        public void SetXRotationToPolarVelocity()
        {
            m_rotation.X = m_rotation_initial.X - (float)Math.Atan2(this.Velocity_Polar.Y, this.Velocity_Polar.X);
        }
        public void SetYRotationToPolarVelocity()
        {
            m_rotation.Y = m_rotation_initial.Y - (float)Math.Atan2(this.Velocity_Polar.Y, this.Velocity_Polar.X);
        }
        public void SetZRotationToPolarVelocity()
        {
            m_rotation.Z = m_rotation_initial.Z - (float)Math.Atan2(this.Velocity_Polar.Y, this.Velocity_Polar.X);
        }
        /// <summary>
        /// Uses the Cartesian velocity directly, so velocity (0, 1) sets the axis to its initial
        /// value minus π/2, the opposite sense from the polar setters. A zero velocity gives
        /// atan2(0, 0) = 0 and restores the initial angle.
        /// </summary>
        public void SetXRotationToVelocity_Cartesian()
        {
            m_rotation.X = m_rotation_initial.X - (float)Math.Atan2(m_velocity_cartesian.Y, m_velocity_cartesian.X);
        }
        public void SetYRotationToVelocity_Cartesian()
        {
            m_rotation.Y = m_rotation_initial.Y - (float)Math.Atan2(m_velocity_cartesian.Y, m_velocity_cartesian.X);
        }
        public void SetZRotationToVelocity_Cartesian()
        {
            m_rotation.Z = m_rotation_initial.Z - (float)Math.Atan2(m_velocity_cartesian.Y, m_velocity_cartesian.X);
        }
        /// <summary>
        /// Wraps the angle through Shared.WrapAngle, then steps it toward the default by the
        /// correction speed and snaps once within one step: default 0, speed 0.1 and rotation 0.35
        /// give 0.25, while 0.05 snaps to 0. The default itself is not wrapped before the
        /// comparison.
        /// </summary>
        public void EqualizeRotationX(float defaultXRotation, float rotationCorrectionSpeed)
        {
            m_rotation.X = Shared.WrapAngle(m_rotation.X);
            if (m_rotation.X <= defaultXRotation - rotationCorrectionSpeed)
            {
                m_rotation.X += rotationCorrectionSpeed;
            }
            else if (m_rotation.X >= defaultXRotation + rotationCorrectionSpeed)
            {
                m_rotation.X -= rotationCorrectionSpeed;
            }
            else
            {
                m_rotation.X = defaultXRotation;
            }
        }
        /// <summary>
        /// Tilting up lowers the angle and tilting down raises it, each only while still inside the
        /// limit, so the last step can pass the limit by less than one step: default 0, limit 0.5
        /// and speed 0.2 go 0, -0.2, -0.4, -0.6 and then stop.
        /// </summary>
        public void TiltRotationX(bool tiltUp, float defaultXRotation, float maxXRotation, float rotationSpeed)
        {
            if (tiltUp == true)
            {
                if (m_rotation.X > defaultXRotation - maxXRotation)
                {
                    m_rotation.X -= rotationSpeed;
                }
            }
            else
            {
                if (m_rotation.X < defaultXRotation + maxXRotation)
                {
                    m_rotation.X += rotationSpeed;
                }
            }
        }
        public void EqualizeRotationY(float defaultYRotation, float rotationCorrectionSpeed)
        {
            m_rotation.Y = Shared.WrapAngle(m_rotation.Y);
            if (m_rotation.Y <= defaultYRotation - rotationCorrectionSpeed)
            {
                m_rotation.Y += rotationCorrectionSpeed;
            }
            else if (m_rotation.Y >= defaultYRotation + rotationCorrectionSpeed)
            {
                m_rotation.Y -= rotationCorrectionSpeed;
            }
            else
            {
                m_rotation.Y = defaultYRotation;
            }
        }
        public void TiltRotationY(bool tiltUp, float defaultYRotation, float maxYRotation, float rotationSpeed)
        {
            if (tiltUp == true)
            {
                if (m_rotation.Y > defaultYRotation - maxYRotation)
                {
                    m_rotation.Y -= rotationSpeed;
                }
            }
            else
            {
                if (m_rotation.Y < defaultYRotation + maxYRotation)
                {
                    m_rotation.Y += rotationSpeed;
                }
            }
        }
        public void EqualizeRotationZ(float defaultZRotation, float rotationCorrectionSpeed)
        {
            m_rotation.Z = Shared.WrapAngle(m_rotation.Z);
            if (m_rotation.Z <= defaultZRotation - rotationCorrectionSpeed)
            {
                m_rotation.Z += rotationCorrectionSpeed;
            }
            else if (m_rotation.Z >= defaultZRotation + rotationCorrectionSpeed)
            {
                m_rotation.Z -= rotationCorrectionSpeed;
            }
            else
            {
                m_rotation.Z = defaultZRotation;
            }
        }
        public void TiltRotationZ(bool tiltUp, float defaultZRotation, float maxZRotation, float rotationSpeed)
        {
            if (tiltUp == true)
            {
                if (m_rotation.Z > defaultZRotation - maxZRotation)
                {
                    m_rotation.Z -= rotationSpeed;
                }
            }
            else
            {
                if (m_rotation.Z < defaultZRotation + maxZRotation)
                {
                    m_rotation.Z += rotationSpeed;
                }
            }
        }
        /// <summary>
        /// Runs the activation timer and the range on every call whatever the state, then reports
        /// whether the sprite is Active; an exception reports false.
        /// </summary>
        public bool UpdateSpriteState()
        {
            try
            {
                // Activation needs the timer to report true and the sprite not to be Active
                // already, so a live sprite is not reset when the timer fires.
                if ((m_activateTimer != null) && (m_activateTimer.Update() == true) && (m_SpriteState != SpriteState.Active))
                {
                    this.Activate();
                }
                if (m_SpriteRange != null)
                {
                    m_SpriteRange.Update();
                }
                if (m_SpriteState == SpriteState.Active)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
        /// <summary>
        /// Shifts the position so the centre lands on any safe-area edge it crossed, with at most
        /// one horizontal and one vertical correction; Top is above Bottom in Cartesian space. With
        /// Left at -400 and a centre X of -410, the position moves 10 to the right.
        /// </summary>
        public void EnforceSafeAreaBounds()
        {
            try
            {
                if (this.Center_Cartesian.X < Shared.mBounds3D_SafeArea_Cartesian.Left)
                {
                    m_position_cartesian.X += (Shared.mBounds3D_SafeArea_Cartesian.Left - this.Center_Cartesian.X);
                }
                else if (this.Center_Cartesian.X > Shared.mBounds3D_SafeArea_Cartesian.Right)
                {
                    m_position_cartesian.X -= (this.Center_Cartesian.X - Shared.mBounds3D_SafeArea_Cartesian.Right);
                }
                if (this.Center_Cartesian.Y > Shared.mBounds3D_SafeArea_Cartesian.Top)
                {
                    m_position_cartesian.Y -= (this.Center_Cartesian.Y - Shared.mBounds3D_SafeArea_Cartesian.Top);
                }
                else if (this.Center_Cartesian.Y < Shared.mBounds3D_SafeArea_Cartesian.Bottom)
                {
                    m_position_cartesian.Y += (Shared.mBounds3D_SafeArea_Cartesian.Bottom - this.Center_Cartesian.Y);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #region Update
        /// <summary>
        /// The overloads default speed to 1, the position update to on, and depth to
        /// Shared.mZTranslation.
        /// </summary>
        public bool Update(TimeSpan elapsedTime)
        {
            return this.Update(elapsedTime, 1);
        }
        public bool Update(TimeSpan elapsedTime, float speed)
        {
            return this.Update(elapsedTime, speed, false);
        }
        public bool Update(TimeSpan elapsedTime, float speed, bool bypassUpdateCartesianPosition)
        {
            return this.Update(elapsedTime, speed, bypassUpdateCartesianPosition, Shared.mZTranslation);
        }
        /// <summary>
        /// Returns false only when the sprite is not Active after the timer check; an exception
        /// later in the frame is logged and still returns true. Inactive sprites still advance
        /// their deactivate animation and particles so those can play out.
        /// </summary>
        public bool Update(TimeSpan elapsedTime, float speed, bool bypassUpdateCartesianPosition, float zTranslation)
        {
            try
            {
                // update dying sprite animation, otherwise return if sprite is not active
                if (m_Animation_Deactivate != null)
                {
                    m_Animation_Deactivate.Update();
                }
                // An Active emitter clamped to its owner is updated instead in
                // UpdateCartesianPosition with the frame's movement; here it updates when the
                // sprite is inactive or the emitter is not clamped.
                if (m_XMLEmitter_Update != null)
                {
                    if ((m_SpriteState != SpriteState.Active) || (m_SpriteSettings.m_XMLParticles_Update.Value.m_clampToOwner == false))
                    {
                        m_XMLEmitter_Update.Update(Shared.mGameTime); // this has to be udpated even if SpriteState != Active, for particle death anim
                    }
                }
                if (this.UpdateSpriteState() == false)
                {
                    return false;
                }
                // Order matters: seeking and acceleration change velocity first, then the world
                // matrix is built from the position and rotation as they stand, and only
                // afterwards are rotation and position advanced, so the matrix describes the
                // sprite before this frame's step.
                this.UpdateActions();
                this.UpdateMatWorld(zTranslation); // this converts the game sprite to a 3D representation
                this.UpdateCartesianRotation();
                // With the bypass set the caller positions the sprite itself, and a clamped
                // emitter then gets no update this frame.
                if (bypassUpdateCartesianPosition == false)
                {
                    this.UpdateCartesianPosition(elapsedTime, speed);
                }
                if (m_WaypointManager != null)
                {
                    m_WaypointManager.Update();
                }
                if (m_Thrust3D != null)
                {
                    m_Thrust3D.Update(Center_Cartesian);
                }
                if (m_Thrust2D != null)
                {
                    m_Thrust2D.Update(Center_Polar);
                }
                if (m_Animation_Update != null)
                {
                    m_Animation_Update.Update();
                }
                if (m_Animation_Activate != null)
                {
                    m_Animation_Activate.Update();
                }
                if (m_XMLEmitter_Update != null)
                {
                    // Particles are emitted at the screen-space centre after this frame's move.
                    m_XMLEmitter_Update.AddParticles(this.Center_Polar);
                }
                if (m_Laser != null)
                {
                    m_Laser.Update(m_position_cartesian);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return true;
        }
        /// <summary>
        /// Scale first, then yaw from Y, pitch from X and roll from Z, then translation to the
        /// Cartesian centre at the given depth; the translation ignores the position's own Z. The
        /// rotation part is kept in m_matRotation.
        /// </summary>
        public void UpdateMatWorld(float zTranslation)
        {
            try
            {
                Matrix matRotate;
                Matrix matTranslate;
                Matrix matIdentity = Matrix.Identity;
                Matrix matScale;
                Matrix.CreateScale(ref m_scale, out matScale);
                Matrix.CreateTranslation(Center_Cartesian.X, Center_Cartesian.Y, zTranslation, out matTranslate);
                Matrix.CreateFromYawPitchRoll(m_rotation.Y, m_rotation.X, m_rotation.Z, out m_matRotation);
                // XNA matrices act on row vectors, so the left-most factor applies first; the
                // identity factor changes nothing.
                m_matWorld = matIdentity * matScale * m_matRotation * matTranslate;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Pulls each axis back by one full turn only when beyond ±2π, and only once per call: 7.0
        /// becomes about 0.717, while 13.0 becomes about 6.717 and needs another call. Angles
        /// inside ±2π are left alone.
        /// </summary>
        public void PinRotationToRadians()
        {
            try
            {
                if (m_rotation.X > (Math.PI * 2))
                {
                    m_rotation.X -= (float)(Math.PI * 2);
                }
                else if (m_rotation.X < -(Math.PI * 2))
                {
                    m_rotation.X += (float)(Math.PI * 2);
                }
                if (m_rotation.Y > (Math.PI * 2))
                {
                    m_rotation.Y -= (float)(Math.PI * 2);
                }
                else if (m_rotation.Y < -(Math.PI * 2))
                {
                    m_rotation.Y += (float)(Math.PI * 2);
                }
                if (m_rotation.Z > (Math.PI * 2))
                {
                    m_rotation.Z -= (float)(Math.PI * 2);
                }
                else if (m_rotation.Z < -(Math.PI * 2))
                {
                    m_rotation.Z += (float)(Math.PI * 2);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Stores the previous position, then adds velocity times speed times elapsed seconds:
        /// velocity (200, -50, 0), speed 0.5 and 0.02 s move it by (2, -0.5, 0).
        /// </summary>
        public void UpdateCartesianPosition(TimeSpan elapsedTime, float speed)
        {
            try
            {
                m_position_cartesian_last = m_position_cartesian;
                Vector3 delta;
                Vector3.Multiply(ref m_velocity_cartesian, speed, out delta);
                Vector3.Multiply(ref delta, (float)elapsedTime.TotalSeconds, out delta);
                Vector3.Add(ref m_position_cartesian, ref delta, out m_position_cartesian);
                if ((m_XMLEmitter_Update != null) && (m_SpriteSettings.m_XMLParticles_Update.Value.m_clampToOwner == true))
                {
                    m_XMLEmitter_Update.Update(Shared.mGameTime, new Vector2(delta.X, -delta.Y));//Toss the vector along to help it dictate the random velocity (Invert y velocity to display correct behavior)
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void UpdateCartesianRotation()
        {
            try
            {
                Vector3.Add(ref m_rotation, ref m_rotationSpeed, out m_rotation);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Applies the seek mode from the settings, then the manager's acceleration. A new target
        /// search runs only when the centre is farther from the seek-origin centre than the
        /// activation distance, while a locked target already held is followed regardless.
        /// Candidates must be Active, not weapons, of a different sprite type, have every bit of
        /// their type inside this sprite's collision mask, and have their position inside the safe
        /// area.
        /// </summary>
        private void UpdateActions()
        {
            try
            {
                Vector3 currentTargetPosition = Vector3.Zero;
                Vector3 currentPosition = this.Center_Cartesian;
                Vector3 seekOrigin = this.Center_Cartesian_SeekOrigin;
                switch (m_SpriteSettings.m_SeekSettings.m_SeekType)
                {
                    // Looks only ahead along the current X direction, among sprites within
                    // SeekProximity.X horizontally, and picks the one with the smallest vertical
                    // gap; zero X velocity finds nothing. Only Y velocity changes, in proportion
                    // to the gap: a target 40 above with seek speed 2 sets Y velocity to 80.
                    case SeekType.Nearest_Horizontal:
                        float distanceToSeekOrigin;
                        Vector3.Distance(ref currentPosition, ref seekOrigin, out distanceToSeekOrigin);
                        if (distanceToSeekOrigin > m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                        {
                            // Zero marks that no candidate has been kept yet.
                            float distance = 0;
                            SpriteBase target = null;
                            foreach (SpriteBase sprite in Shared.mCollisionManager.ActiveSprites)
                            {
                                if ((sprite.m_SpriteState == SpriteState.Active) && (sprite.m_SpriteSettings.m_isWeapon == false) && (sprite.m_SpriteSettings.m_SpriteType != m_SpriteSettings.m_SpriteType) && ((m_SpriteSettings.m_CollidesWith & sprite.m_SpriteSettings.m_SpriteType) == sprite.m_SpriteSettings.m_SpriteType) && (sprite.IsSpriteInBounds3D(Shared.mBounds3D_SafeArea_Cartesian) == true))
                                {
                                    currentTargetPosition = sprite.Center_Cartesian;

                                    Vector3 currentTargetDistance = Vector3.Subtract(currentTargetPosition, currentPosition);
                                    if (currentTargetDistance.Y < 0)
                                    {
                                        currentTargetDistance.Y *= -1;
                                    }
                                    if (currentTargetDistance.X < 0)
                                    {
                                        currentTargetDistance.X *= -1;
                                    }
                                    if ((m_velocity_cartesian.X > 0) && (currentTargetPosition.X > currentPosition.X))
                                    {
                                        if ((currentTargetDistance.X < m_SpriteSettings.m_SeekSettings.m_SeekProximity.X) && ((distance == 0) || (distance > currentTargetDistance.Y)))
                                        {
                                            distance = currentTargetDistance.Y;
                                            target = sprite;
                                        }
                                    }
                                    else if ((m_velocity_cartesian.X < 0) && (currentTargetPosition.X < currentPosition.X))
                                    {
                                        if (currentTargetDistance.X < m_SpriteSettings.m_SeekSettings.m_SeekProximity.X)
                                        {
                                            if ((distance == 0) || (distance > currentTargetDistance.Y))
                                            {
                                                distance = currentTargetDistance.Y;
                                                target = sprite;
                                            }
                                        }
                                    }
                                }
                            }
                            if ((target != null) && (target.m_SpriteState == SpriteState.Active))
                            {
                                Vector3 seekVelocity = Vector3.Subtract(target.Center_Cartesian, currentPosition);
                                Vector3.Multiply(ref seekVelocity, m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out seekVelocity);
                                m_velocity_cartesian.Y = seekVelocity.Y;
                            }
                        }
                        break;
                    // Once a target is held, the Y velocity steers toward it every frame until it
                    // stops being Active; then the hold is dropped and the search runs again next
                    // frame. The frame that finds a target only stores it, and if none is found
                    // the Y velocity is zeroed.
                    case SeekType.Locked_Horizontal:
                        if (m_seekTarget != null)
                        {
                            if (m_seekTarget.m_SpriteState == SpriteState.Active)
                            {
                                Vector3 seekVelocity = Vector3.Subtract(m_seekTarget.Center_Cartesian, currentPosition);
                                Vector3.Multiply(ref seekVelocity, m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out seekVelocity);
                                m_velocity_cartesian.Y = seekVelocity.Y;
                            }
                            else
                            {
                                m_seekTarget = null;
                            }
                        }
                        else
                        {
                            float distance;
                            Vector3.Distance(ref currentPosition, ref seekOrigin, out distance);
                            if (distance > m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                            {
                                float distanceToTarget = 0;
                                SpriteBase target = null;
                                foreach (SpriteBase sprite in Shared.mCollisionManager.ActiveSprites)
                                {
                                    if ((sprite.m_SpriteState == SpriteState.Active) && (sprite.m_SpriteSettings.m_isWeapon == false) && (sprite.m_SpriteSettings.m_SpriteType != m_SpriteSettings.m_SpriteType) && ((m_SpriteSettings.m_CollidesWith & sprite.m_SpriteSettings.m_SpriteType) == sprite.m_SpriteSettings.m_SpriteType) && (sprite.IsSpriteInBounds3D(Shared.mBounds3D_SafeArea_Cartesian) == true))
                                    {
                                        currentTargetPosition = sprite.Center_Cartesian;

                                        Vector3 currentTargetDistance = Vector3.Subtract(currentTargetPosition, currentPosition);
                                        if (currentTargetDistance.Y < 0)
                                        {
                                            currentTargetDistance.Y *= -1;
                                        }
                                        if (currentTargetDistance.X < 0)
                                        {
                                            currentTargetDistance.X *= -1;
                                        }
                                        if ((m_velocity_cartesian.X > 0) && (currentTargetPosition.X > currentPosition.X))
                                        {
                                            if ((currentTargetDistance.X < m_SpriteSettings.m_SeekSettings.m_SeekProximity.X) && ((distanceToTarget == 0) || (distanceToTarget > currentTargetDistance.Y)))
                                            {
                                                distanceToTarget = currentTargetDistance.Y;
                                                target = sprite;
                                            }
                                        }
                                        else if ((m_velocity_cartesian.X < 0) && (currentTargetPosition.X < currentPosition.X))
                                        {
                                            if (currentTargetDistance.X < m_SpriteSettings.m_SeekSettings.m_SeekProximity.X)
                                            {
                                                if ((distanceToTarget == 0) || (distanceToTarget > currentTargetDistance.Y))
                                                {
                                                    distanceToTarget = currentTargetDistance.Y;
                                                    target = sprite;
                                                }
                                            }
                                        }
                                    }
                                }
                                if ((target != null) && (target.m_SpriteState == SpriteState.Active))
                                {
                                    m_seekTarget = target;
                                }
                                else
                                {
                                    m_velocity_cartesian.Y = 0;
                                }
                            }
                        }
                        break;
                    // Uses straight-line distance with SeekProximity.X as the radius in every
                    // direction, keeps the nearest candidate and recomputes the whole velocity
                    // toward it at the seek speed through Shared's helpers; with no candidate the
                    // velocity is left as it was.
                    case SeekType.Nearest_Both:
                        float distanceToSeekOrigin2;
                        Vector3.Distance(ref currentPosition, ref seekOrigin, out distanceToSeekOrigin2);
                        if (distanceToSeekOrigin2 > m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                        {
                            float distance = 0;
                            float newDistance = 0;
                            SpriteBase target = null;
                            foreach (SpriteBase sprite in Shared.mCollisionManager.ActiveSprites)
                            {
                                if ((sprite.m_SpriteState == SpriteState.Active) && (sprite.m_SpriteSettings.m_isWeapon == false) && (sprite.m_SpriteSettings.m_SpriteType != m_SpriteSettings.m_SpriteType) && ((m_SpriteSettings.m_CollidesWith & sprite.m_SpriteSettings.m_SpriteType) == sprite.m_SpriteSettings.m_SpriteType) && (sprite.IsSpriteInBounds3D(Shared.mBounds3D_SafeArea_Cartesian) == true))
                                {
                                    currentTargetPosition = sprite.Center_Cartesian;
                                    newDistance = Vector3.Distance(currentPosition, currentTargetPosition);
                                    if (newDistance < m_SpriteSettings.m_SeekSettings.m_SeekProximity.X)
                                    {
                                        if ((distance == 0) || (distance > newDistance))
                                        {
                                            distance = newDistance;
                                            target = sprite;
                                        }
                                    }
                                }
                            }
                            if ((target != null) && (target.m_SpriteState == SpriteState.Active))
                            {
                                m_velocity_cartesian = Shared.CalculateVelocityToDestination(target.Center_Cartesian, currentPosition);
                                Shared.ApplySpeedToVelocity3(ref m_velocity_cartesian, m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out m_velocity_cartesian);
                            }
                        }
                        break;
                    // Like Locked_Horizontal but steering the whole velocity through the same
                    // helpers as Nearest_Both; when no target is found the velocity is left
                    // unchanged.
                    case SeekType.Locked_Both:
                        if (m_seekTarget != null)
                        {
                            if (m_seekTarget.m_SpriteState == SpriteState.Active)
                            {
                                m_velocity_cartesian = Shared.CalculateVelocityToDestination(m_seekTarget.Center_Cartesian, currentPosition);
                                Shared.ApplySpeedToVelocity3(ref m_velocity_cartesian, m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out m_velocity_cartesian);

                            }
                            else
                            {
                                m_seekTarget = null;
                            }
                        }
                        else
                        {
                            float distanceToSeekOrigin3;
                            Vector3.Distance(ref currentPosition, ref seekOrigin, out distanceToSeekOrigin3);
                            if (distanceToSeekOrigin3 > m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                            {
                                float distance = 0;
                                float newDistance = 0;
                                SpriteBase target = null;
                                foreach (SpriteBase sprite in Shared.mCollisionManager.ActiveSprites)
                                {
                                    if ((sprite.m_SpriteState == SpriteState.Active) && (sprite.m_SpriteSettings.m_isWeapon == false) && (sprite.m_SpriteSettings.m_SpriteType != m_SpriteSettings.m_SpriteType) && ((m_SpriteSettings.m_CollidesWith & sprite.m_SpriteSettings.m_SpriteType) == sprite.m_SpriteSettings.m_SpriteType) && (sprite.IsSpriteInBounds3D(Shared.mBounds3D_SafeArea_Cartesian) == true))
                                    {
                                        currentTargetPosition = sprite.Center_Cartesian;
                                        newDistance = Vector3.Distance(currentPosition, currentTargetPosition);
                                        if (newDistance < m_SpriteSettings.m_SeekSettings.m_SeekProximity.X)
                                        {
                                            if ((distance == 0) || (distance > newDistance))
                                            {
                                                distance = newDistance;
                                                target = sprite;
                                            }
                                        }
                                    }
                                }
                                if ((target != null) && (target.m_SpriteState == SpriteState.Active))
                                {
                                    m_seekTarget = target;
                                }
                            }
                        }
                        break;
                    case SeekType.None:
                        break;
                    // Any other seek type throws; the catch below logs it and the acceleration
                    // step is skipped for that frame.
                    default:
                        throw new Exception("SeekType not implimented");
                }
                // Each frame the manager's increment pushes the X speed away from zero until it
                // reaches the manager's maximum, possibly passing it by less than one increment:
                // increment 5 and maximum 300 take -296 to -301, after which it stops. A zero X
                // velocity is never accelerated, and Y is untouched.
                if (m_AllSpriteManagerBaseIndex > -1)
                {
                    SpriteManagerBase manager;
                    Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex, out manager);
                    if (manager.m_Acceleration.m_increment > 0)
                    {
                        if ((m_velocity_cartesian.X < 0) && (m_velocity_cartesian.X > -manager.m_Acceleration.m_max))
                        {
                            m_velocity_cartesian.X -= manager.m_Acceleration.m_increment;
                        }
                        else if ((m_velocity_cartesian.X > 0) && (m_velocity_cartesian.X < manager.m_Acceleration.m_max))
                        {
                            m_velocity_cartesian.X += manager.m_Acceleration.m_increment;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion
        protected void DrawCollisionRectangle()
        {
        }
        /// <summary>
        /// Draws at the screen-space position with the Z rotation. The deactivate animation and
        /// waypoints draw in every state; the update and activate animations draw only while
        /// Active.
        /// </summary>
        public void Draw2DContent()
        {
            try
            {
                Vector2 position = this.Position_Polar;
                if (m_Animation_Deactivate != null)
                {
                    m_Animation_Deactivate.Draw2DContent(position, m_rotation.Z,0);
                }
                if (m_SpriteState == SpriteState.Active)
                {
                    if (m_Animation_Update != null)
                    {
                        m_Animation_Update.Draw2DContent(position, m_rotation.Z,0);
                    }
                    if (m_Animation_Activate != null)
                    {
                        m_Animation_Activate.Draw2DContent(position, m_rotation.Z,0);
                    }
                    this.DrawCollisionRectangle();
                }
                if (m_WaypointManager != null)
                {
                    m_WaypointManager.Draw2DContent();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Draws the particle emitter in every state, so particles outlive the sprite.
        /// </summary>
        public virtual void Draw2DEffects()
        {
            try
            {
                if (m_XMLEmitter_Update != null)
                {
                    m_XMLEmitter_Update.Draw(ref Shared.mSpriteBatch);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Draw2DThrustEffects()
        {
            try
            {
                if ((m_SpriteState == SpriteState.Active) && (m_Thrust2D != null))
                {
                    m_Thrust2D.Draw2DContent(ref Shared.mSpriteBatch);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Lasers draw with Shared.MatProj_Orthographic rather than the projection used for models.
        /// </summary>
        public virtual void Draw3DContentWithInternalShader()
        {
            try
            {
                if ((m_SpriteState == SpriteState.Active) && (m_Laser != null))
                {
                    m_Laser.Draw3DContentWithInternalShader(Shared.MatView, Shared.MatProj_Orthographic);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Draw3DContent(ref Model model)
        {
            this.Draw3DContent(ref model, null);
        }
        /// <summary>
        /// Nothing draws unless the sprite is Active and a model is given. m_matrices must have
        /// been filled by LoadContent from this same model, since every world matrix is the mesh's
        /// parent-bone transform times m_matWorld.
        /// </summary>
        public void Draw3DContent(ref Model model, Texture2D modelTexture)
        {
            try
            {
                if ((m_SpriteState == SpriteState.Active) && (model != null))
                {
                    if (SpriteBase.mBasicEffect != null)
                    {
                        // Shared-effect path: each mesh configures the one static effect, applies
                        // its first pass, and draws every part with primitives through the device
                        // directly, binding the part's vertex and index buffers.
                        for (int i = 0; i < model.Meshes.Count; i++)
                        {
                            if (modelTexture != null)
                            {
                                SpriteBase.mBasicEffect.Texture = modelTexture;
                            }
                            else
                            {
                                // With no texture override, the texture is read from each mesh's
                                // first effect through the "Texture" parameter, so the shared
                                // effect draws the mesh with its own texture.
                                SpriteBase.mBasicEffect.Texture = model.Meshes[i].Effects[0].Parameters["Texture"].GetValueTexture2D();
                            }
                            SpriteBase.mBasicEffect.Alpha = m_SpriteSettings.m_BasicEffectSettings.m_Alpha;
                            SpriteBase.mBasicEffect.AmbientLightColor = m_SpriteSettings.m_BasicEffectSettings.m_AmbientLightColor;
                            SpriteBase.mBasicEffect.DiffuseColor = m_diffuseColor;
                            SpriteBase.mBasicEffect.EmissiveColor = m_SpriteSettings.m_BasicEffectSettings.m_EmissiveColor;
                            SpriteBase.mBasicEffect.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_SpecularColor;
                            SpriteBase.mBasicEffect.SpecularPower = m_SpriteSettings.m_BasicEffectSettings.m_SpecularPower;
                            // Bone transform first, then the sprite's world matrix, so the mesh is
                            // placed inside the model before the whole model is scaled, rotated
                            // and moved.
                            SpriteBase.mBasicEffect.World = m_matrices[model.Meshes[i].ParentBone.Index] * m_matWorld;
                            SpriteBase.mBasicEffect.View = Shared.MatView;
                            SpriteBase.mBasicEffect.Projection = Shared.MatProj;
                            SpriteBase.mBasicEffect.TextureEnabled = m_SpriteSettings.m_BasicEffectSettings.m_TextureEnabled;
                            SpriteBase.mBasicEffect.VertexColorEnabled = m_SpriteSettings.m_BasicEffectSettings.m_VertexColorEnabled;
                            SpriteBase.mBasicEffect.PreferPerPixelLighting = m_SpriteSettings.m_BasicEffectSettings.m_PreferPerPixelLighting;
                            // EnableDefaultLighting replaces the three directional lights;
                            // otherwise each light is set from the settings.
                            if (m_SpriteSettings.m_BasicEffectSettings.m_UseDefaultLighting == true)
                            {
                                SpriteBase.mBasicEffect.EnableDefaultLighting();
                            }
                            else
                            {
                                SpriteBase.mBasicEffect.DirectionalLight0.DiffuseColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_DiffuseColor;
                                SpriteBase.mBasicEffect.DirectionalLight0.Direction = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_Direction;
                                SpriteBase.mBasicEffect.DirectionalLight0.Enabled = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_Enabled;
                                SpriteBase.mBasicEffect.DirectionalLight0.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_SpecularColor;
                                SpriteBase.mBasicEffect.DirectionalLight1.DiffuseColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_DiffuseColor;
                                SpriteBase.mBasicEffect.DirectionalLight1.Direction = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_Direction;
                                SpriteBase.mBasicEffect.DirectionalLight1.Enabled = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_Enabled;
                                SpriteBase.mBasicEffect.DirectionalLight1.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_SpecularColor;
                                SpriteBase.mBasicEffect.DirectionalLight2.DiffuseColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_DiffuseColor;
                                SpriteBase.mBasicEffect.DirectionalLight2.Direction = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_Direction;
                                SpriteBase.mBasicEffect.DirectionalLight2.Enabled = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_Enabled;
                                SpriteBase.mBasicEffect.DirectionalLight2.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_SpecularColor;
                            }
                            // Property changes reach the device only when the pass is applied,
                            // so it has to be applied before the draw calls below.
                            SpriteBase.mBasicEffect.CurrentTechnique.Passes[0].Apply();
                            foreach (ModelMeshPart part in model.Meshes[i].MeshParts)
                            {
                                // Parts without primitives are skipped.
                                if (part.PrimitiveCount > 0)
                                {
                                    Shared.mGame.GraphicsDevice.SetVertexBuffer(part.VertexBuffer);
                                    Shared.mGame.GraphicsDevice.Indices = part.IndexBuffer;
                                    Shared.mGame.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Fallback path when no shared effect is set: the model's own effects,
                        // read as BasicEffect, take the same settings, and ModelMesh.Draw applies
                        // and draws them. The texture changes only when an override is given, so
                        // otherwise each effect keeps its own.
                        for (int i = 0; i < model.Meshes.Count; i++)
                        {
                            for (int j = 0; j < model.Meshes[i].Effects.Count; j++)
                            {
                                BasicEffect be = model.Meshes[i].Effects[j] as BasicEffect;
                                if (modelTexture != null)
                                {
                                    be.Texture = modelTexture;
                                }
                                be.Alpha = m_SpriteSettings.m_BasicEffectSettings.m_Alpha;
                                be.AmbientLightColor = m_SpriteSettings.m_BasicEffectSettings.m_AmbientLightColor;
                                be.DiffuseColor = m_diffuseColor;
                                be.EmissiveColor = m_SpriteSettings.m_BasicEffectSettings.m_EmissiveColor;
                                be.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_SpecularColor;
                                be.SpecularPower = m_SpriteSettings.m_BasicEffectSettings.m_SpecularPower;
                                be.World = m_matrices[model.Meshes[i].ParentBone.Index] * m_matWorld;
                                be.View = Shared.MatView;
                                be.Projection = Shared.MatProj;
                                be.TextureEnabled = m_SpriteSettings.m_BasicEffectSettings.m_TextureEnabled;
                                be.VertexColorEnabled = m_SpriteSettings.m_BasicEffectSettings.m_VertexColorEnabled;
                                be.PreferPerPixelLighting = m_SpriteSettings.m_BasicEffectSettings.m_PreferPerPixelLighting;
                                if (m_SpriteSettings.m_BasicEffectSettings.m_UseDefaultLighting == true)
                                {
                                    be.EnableDefaultLighting();
                                }
                                else
                                {
                                    be.DirectionalLight0.DiffuseColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_DiffuseColor;
                                    be.DirectionalLight0.Direction = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_Direction;
                                    be.DirectionalLight0.Enabled = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_Enabled;
                                    be.DirectionalLight0.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight0_SpecularColor;
                                    be.DirectionalLight1.DiffuseColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_DiffuseColor;
                                    be.DirectionalLight1.Direction = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_Direction;
                                    be.DirectionalLight1.Enabled = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_Enabled;
                                    be.DirectionalLight1.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight1_SpecularColor;
                                    be.DirectionalLight2.DiffuseColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_DiffuseColor;
                                    be.DirectionalLight2.Direction = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_Direction;
                                    be.DirectionalLight2.Enabled = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_Enabled;
                                    be.DirectionalLight2.SpecularColor = m_SpriteSettings.m_BasicEffectSettings.m_DirectionalLight2_SpecularColor;
                                }
                            }
                            model.Meshes[i].Draw();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

        }
        public void Draw3DEffects()
        {
            try
            {
                if ((m_SpriteState == SpriteState.Active) && (m_Thrust3D != null))
                {
                    m_Thrust3D.Draw3DContent();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Passes the Cartesian position to Shared.IsVectorInRectangle with an XNA Rectangle; how
        /// the axes compare is decided there.
        /// </summary>
        public bool IsSpriteInBounds2D(Rectangle bounds)
        {
            return Shared.IsVectorInRectangle(m_position_cartesian, bounds);
        }
        /// <summary>
        /// Tests the top-left position, not the centre, with strict comparisons on a Cartesian
        /// rectangle where Top is greater than Bottom: with bounds from -400 to 400 across and from
        /// 300 down to -300, a position X of exactly 400 is outside.
        /// </summary>
        public bool IsSpriteInBounds3D(Shared.CartesianRectangle bounds)
        {
            return ((m_position_cartesian.X > bounds.Left) && (m_position_cartesian.X < bounds.Right) && (m_position_cartesian.Y < bounds.Top) && (m_position_cartesian.Y > bounds.Bottom));
        }
        /// <summary>
        /// When either sprite has a laser, that sprite's screen rectangle, rotated by the negated
        /// laser angle, is tested against the other's unrotated rectangle; this sprite's laser is
        /// checked first. Otherwise it is a circle test on centres with half-widths as radii:
        /// widths 20 and 30 give radii 10 and 15, so centres 24 apart collide and 25 apart do not.
        /// Both size caches must be filled, as m_dimensions is read directly.
        /// </summary>
        public bool Collide(SpriteBase targetSprite)
        {
            try
            {
                if (m_Laser != null)
                {
                    return Shared.CheckCollisionRotatedRectangles(this.PositionRect_Polar, -(m_SpriteSettings.m_LaserSettings.m_angle), targetSprite.PositionRect_Polar, 0);
                }
                else if (targetSprite.m_Laser != null)
                {
                    return Shared.CheckCollisionRotatedRectangles(targetSprite.PositionRect_Polar, -(targetSprite.m_SpriteSettings.m_LaserSettings.m_angle), this.PositionRect_Polar, 0);
                }
                else
                {
                    Vector3 center = new Vector3((m_position_cartesian.X + (m_dimensions.Width * 0.5f)), (m_position_cartesian.Y - (m_dimensions.Height * 0.5f)), 0);
                    Vector3 targetCenter = new Vector3((targetSprite.m_position_cartesian.X + (targetSprite.m_dimensions.Width * 0.5f)), (targetSprite.m_position_cartesian.Y - (targetSprite.m_dimensions.Height * 0.5f)), 0);
                    if (Vector3.Distance(center, targetCenter) < this.Radius + targetSprite.Radius)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
        /// <summary>
        /// Copies the references in list order into a new array of the same length; an empty list
        /// gives an empty array and the list itself is not changed.
        /// </summary>
        public static void ConvertSpriteBaseListToArray(ref List<SpriteBase> list, out SpriteBase[] array)
        {
            array = new SpriteBase[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                array[i] = list[i];
            }
        }
    }
}
