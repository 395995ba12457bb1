/*
 * Models one paddle, human or CPU, on the left or right edge of the playfield: its movement, its
 * crosshair, its three guns, its weapon energy and overheat cycle, its particle effects and its
 * saved statistics. The constructor picks blue or red templates by side. LoadContent must run
 * before Update or any Draw method, because the emitters, sounds and crosshair texture those
 * methods use are created there. Each frame, HandleInput (human) or UpdateAI (CPU, via Update)
 * moves the paddle and fires; firing spends energy, and a shot by a local gamer is queued as a
 * network message that a peer replays through the _Forced methods. Much state is shared through
 * globals such as Game1.mVariables and Menus; for example, the border colors decide
 * IsSupercharged, and the explosion handler resets them to white.
 */
#region Using Statements
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Pong.Weapons;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedCode;
using SharedCode.Particles2D;
using EZFX;
using EZFX.EZFX2D;
using Microsoft.Xna.Framework.Audio;
#endregion
#pragma warning disable 1591 //ignore 'xml comment not present' warning

namespace Pong
{
    /// <summary>
    /// A paddle sprite for one screen side. Almost every public method catches its own exceptions
    /// and passes them to Error.Write_Ex rather than rethrowing, so callers never see a failure.
    /// </summary>
    public class Paddle : SpriteBase
    {
        /// <summary>
        /// Pixels the crosshair moves per call at full stick deflection, for the human stick and
        /// for the CPU chase step.
        /// </summary>
        private const float mCrosshairSpeed = 8f;
        /// <summary>
        /// Energy spent by one paired bullet shot. The same value is also used as the charge-text
        /// flash period, as the left paddle's X inset from the sprite bounds, as the extra bottom
        /// margin in MoveDown and as the base tile width, so changing it moves all of those too.
        /// </summary>
        private const int mChargePerShot = 20;
        /// <summary>
        /// Base paddle step per move call, before BarSpeed scales it by difficulty.
        /// </summary>
        private const int m_barSpeed = 9;
        /// <summary>
        /// One hundredth of pi radians: the amount AimCorrection eases the gun angle back toward
        /// zero per call.
        /// </summary>
        private const float aimSpeed = 0.03141593f;

        /// <summary>
        /// Cleared by Activate and ResetSpriteState; not incremented in this class.
        /// </summary>
        public int m_goals; /* number of balls scored */
        /// <summary>
        /// Static, so it is one multiplier shared by both paddles; it scales bullet and blaster
        /// speed.
        /// </summary>
        private static Single m_firingSpeed = 1;
        /// <summary>
        /// Gun angle in radians. FireBlaster takes only the X part of the velocity built from it,
        /// and AimCorrection pulls it back toward zero.
        /// </summary>
        private float m_gunAngle;

        /// <summary>
        /// Optional 3D model loaded from the sprite settings; stays null when no model path is
        /// configured.
        /// </summary>
        private Model m_model;
        public Enums.ScreenSide m_side; /* left or right side of the screen */

        /// <summary>
        /// Fires the upper bullet of each paired shot; its Fire result decides whether the lower
        /// bullet fires and whether energy is spent.
        /// </summary>
        private WeaponManager mBulletManager_Top;
        /// <summary>
        /// Fires the lower bullet of each pair, only after the upper manager has accepted its shot.
        /// </summary>
        private WeaponManager mBulletManager_Bottom;
        /// <summary>
        /// Fires the blaster shot that travels horizontally toward the screen center.
        /// </summary>
        private WeaponManager mBulletManager_Center;

        /// <summary>
        /// Written by UpdateAI each frame. Only its Y is compared against the paddle span.
        /// </summary>
        Vector2 m_predictedPosition;	/* where the ball is supposed to end up, if it keeps going as it was */
        /// <summary>
        /// Paces the explosion sequence. Update starts it for 100 ms whenever explosions are
        /// pending and it is idle, and each time it ends the handler draws one explosion.
        /// </summary>
        public Timer m_ExplosionTimer = new Timer();
        /// <summary>
        /// Count of explosions still to start. While it is above zero HandleInput ignores all
        /// input, and when the last one finishes both paddles are told to recenter.
        /// </summary>
        public Int32 m_ExplosionsToDisplay;
        /// <summary>
        /// Fire and smoke emitters both receive particles at the same random point on the paddle
        /// for each explosion.
        /// </summary>
        ParticleEmitter2D m_explosionEmitter_Fire;
        ParticleEmitter2D m_explosionEmitter_Smoke;
        /* round wins and losses, plus additional stats */
        public Int32[] m_Stats_Player = new Int32[(int)Enums.PlayerStats.Length];
        /// <summary>
        /// Explosion sound, played quietly for each explosion in the sequence.
        /// </summary>
        private SoundEffect m_SoundEffect_Explosion;
        /// <summary>
        /// Dry click played when a human pulls a trigger with no energy or during overheat.
        /// </summary>
        private SoundEffect m_SoundEffect_TriggerClick;
        /// <summary>
        /// Set by Initialize_ReCenter and cleared by ReCenterPlayer. While it is true, Update steps
        /// the paddle toward its center point each frame.
        /// </summary>
        bool m_recenterPaddle;


        /// <summary>
        /// Dust along the paddle while it has energy and is not recharging. The supercharged
        /// variants replace these while IsSupercharged is true.
        /// </summary>
        ParticleEmitter2D m_emitter_PaddleDust;
        /// <summary>
        /// Dust filled over ChargeMeterRect while the weapons are idle and charged.
        /// </summary>
        ParticleEmitter2D m_emitter_ChargeBarDust;
        ParticleEmitter2D m_emitter_PaddleDust_Supercharged;
        ParticleEmitter2D m_emitter_ChargeBarDust_Supercharged;

        /// <summary>
        /// Crosshair sprite. Its scaled size is used in all the clamping and offset math, so it
        /// must be loaded before aiming.
        /// </summary>
        public Animation m_crosshairAnimation;
        /// <summary>
        /// Crosshair position in screen coordinates. Bullets are aimed from each paddle edge toward
        /// this point.
        /// </summary>
        Vector2 m_crosshairTarget;
        
        /// <summary>
        /// Null means the paddle is CPU-controlled: Update runs UpdateAI, BarSpeed is slower and
        /// the trigger click is silent.
        /// </summary>
        public PlayerBase m_player;
        /// <summary>
        /// Energy on a 0 to 100 scale. It can drop below zero after a shot, because
        /// DecrementCannonCharge subtracts without clamping, and it is also the pixel width of
        /// ChargeMeterRect.
        /// </summary>
        public float m_WeaponEnergy = 100f;
        /// <summary>
        /// Game time of the last accepted bullet pair, used to throttle the CPU on Easy.
        /// </summary>
        TimeSpan m_LastBulletFired = TimeSpan.Zero;
        /// <summary>
        /// Game time of the last accepted blaster shot, used to decide the supercharged persist
        /// flag.
        /// </summary>
        TimeSpan m_LastBlasterFired = TimeSpan.Zero;
        /// <summary>
        /// Overheat wait of 5000 ms, started when energy reaches zero or below. While it runs every
        /// gun only clicks, and when it ends the handler turns on m_WeaponsRecharging.
        /// </summary>
        Timer m_DualCannonsRechargeTimer = new Timer();
        /// <summary>
        /// Game time of the last shot that actually cost energy; cleared by ResetPlayer.
        /// </summary>
        TimeSpan m_DualCannonsLastShotFired = TimeSpan.Zero;

        public Vector3 m_position_cartesian_lastSent; //cartesian coordinates of the paddle.x and paddle.y are always relative to the centerpoint of the screen
        /// <summary>
        /// Left thumbstick value last sent; not read or written in this class.
        /// </summary>
        public Vector2 m_leftThumbStick_lastSent;

        /// <summary>
        /// Top-left corner of the player icon box. The charge meter is drawn at a fixed offset from
        /// it.
        /// </summary>
        public Vector2 m_IconBoxPosition;
        /// <summary>
        /// While true, IconBox_UpdateAnimation slides the box toward its corner and no charge-bar
        /// dust is emitted.
        /// </summary>
        public Boolean m_ActivateIconBoxAnimation;
        /// <summary>
        /// Fast refill phase after overheat: Update adds 1 energy per call until 100, and every gun
        /// is locked meanwhile.
        /// </summary>
        public Boolean m_WeaponsRecharging;

        /// <summary>
        /// Frame counter that ChargeTextColor advances on each read to make the text flash.
        /// </summary>
        private Int32 m_ChargeTextColorSwitch;

        #region Constructor
        /// <summary>
        /// Sets up side-specific weapons and crosshair, then subscribes the two timer handlers so
        /// they fire for the paddle's whole life. Content is not loaded here; LoadContent must
        /// follow.
        /// </summary>
        public Paddle(Enums.ScreenSide side, SpriteSettings spriteSettings)
            : base(spriteSettings)
        {
            try
            {
                // The side is fixed here. Nearly every method branches on it for color, geometry
                // and the stats slot.
                m_side = side;
                if (m_side == Enums.ScreenSide.Left)
                {
                    // Both bullet managers share one bullet template; the center manager uses the
                    // blaster template.
                    mBulletManager_Top = new WeaponManager(this, ObjectTemplates.WeaponTemplates.Bullet_Blue);
                    mBulletManager_Bottom = new WeaponManager(this, ObjectTemplates.WeaponTemplates.Bullet_Blue);
                    mBulletManager_Center = new WeaponManager(this, ObjectTemplates.WeaponTemplates.Blaster_Blue);
                    m_crosshairAnimation = new Animation(AnimationTemplates.Crosshair_Left);
                }
                else
                {
                    mBulletManager_Top = new WeaponManager(this, ObjectTemplates.WeaponTemplates.Bullet_Red);
                    mBulletManager_Bottom = new WeaponManager(this, ObjectTemplates.WeaponTemplates.Bullet_Red);
                    mBulletManager_Center = new WeaponManager(this, ObjectTemplates.WeaponTemplates.Blaster_Red);
                    m_crosshairAnimation = new Animation(AnimationTemplates.Crosshair_Right);
                }

                // Explosion timer ends drive the explosion sequence; see
                // m_ExplosionTimer_TimerEnded.
                m_ExplosionTimer.TimerEnded += new Timer.TimerEnded_EventHandler(m_ExplosionTimer_TimerEnded);
                m_DualCannonsRechargeTimer.TimerEnded += new Timer.TimerEnded_EventHandler(m_DualCannonsRechargeTimer_TimerEnded);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Runs when the 5000 ms overheat wait ends: it switches to the fast refill handled in
        /// Update.
        /// </summary>
        void m_DualCannonsRechargeTimer_TimerEnded(Timer sender)
        {
            try
            {
                m_WeaponsRecharging = true;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Flashes while the overheat timer runs and is white otherwise. With the 20-frame period,
        /// counter values 0 to 20 give white and 21 to 40 give red; above 40 it resets to 0 and
        /// that read is white, so one cycle lasts about 42 reads. Each read advances the counter,
        /// so reading it twice per frame doubles the flash rate.
        /// </summary>
        public Color ChargeTextColor
        {
            get
            {
                Color color = Color.White;
                try
                {
                    if (m_DualCannonsRechargeTimer.m_Enabled)
                    {
                        Int32 flashRate = mChargePerShot;
                        if (m_ChargeTextColorSwitch > flashRate * 2)
                        {
                            m_ChargeTextColorSwitch = 0;
                        }
                        else if (m_ChargeTextColorSwitch > flashRate)
                        {
                            color = Color.Red;
                        }
                        m_ChargeTextColorSwitch++;
                    }
                }
                catch (Exception e)
                {
                    Error.Write_Ex(e);
                }
                return color;
            }
        }

        /// <summary>
        /// Step size for one paddle move. Humans get 9 times DifficultyAdjustment; a CPU paddle
        /// gets 9 times (DifficultyAdjustment minus 0.2). For an adjustment of 1.0 that is 9 pixels
        /// against 7.2. A null paddle is given the human speed.
        /// </summary>
        public static Single BarSpeed(Paddle paddle)
        {
            Single barSpeed = (m_barSpeed * Variables.DifficultyAdjustment);
            if (paddle != null)
            {
                if (paddle.m_player == null)
                {
                    barSpeed = (m_barSpeed * (Variables.DifficultyAdjustment - 0.2f));
                }
            }
            return barSpeed;
        }

        /// <summary>
        /// Returns the signed-in gamer only when this paddle belongs to a local network gamer, and
        /// null for CPU, remote and non-network players. Rumble and outgoing shot messages depend
        /// on it being non-null.
        /// </summary>
        public SignedInGamer SignedInGamer
        {
            get
            {
                try
                {
                    if (m_player != null)
                    {
                        //show all player notifications, if this is the client's instance
                        if (m_player is NetworkPlayer)
                        {
                            // The as cast cannot fail here, because the is check above has already
                            // passed.
                            NetworkPlayer player = (m_player as NetworkPlayer);
                            if (player.m_NetworkGamer.IsLocal)
                            {
                                // The as cast yields null if the local gamer is not a
                                // LocalNetworkGamer; that case falls through to return null.
                                LocalNetworkGamer localNetworkGamer = (player.m_NetworkGamer as LocalNetworkGamer);
                                if (localNetworkGamer != null)
                                {
                                    return localNetworkGamer.SignedInGamer;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Error.Write_Ex(e);
                }
                return null;
            }
        }

        /* gets the appropriate starting place for the paddle, based on which side and screen dimensions*/
        public Vector2 PlayerCenterPosition
        {
            get
            {
                return GetPlayerCenterPosition(m_side);
            }
        }
        /// <summary>
        /// Start and rest point for the given side: left is 20 pixels inside the sprite bounds'
        /// left edge, right is 35 inside the right edge, and both are vertically centered. For
        /// example, with bounds 0 to 1280 wide and center Y 360, left gives (20,360) and right
        /// gives (1245,360).
        /// </summary>
        public Vector2 GetPlayerCenterPosition(Enums.ScreenSide side)
        {
            Vector2 position;
            if (side == Enums.ScreenSide.Left)
            {
                // The 20-pixel inset comes from mChargePerShot, not from a separate constant.
                position = new Vector2(Game1.mVariables.mSpriteBounds.Left + mChargePerShot,
                                       Game1.mVariables.mSpriteBounds.Center.Y);
            }
            else
            {
                // The right inset of 35 is a fixed literal that differs from the left side's 20.
                position = new Vector2(Game1.mVariables.mSpriteBounds.Right - 35,
                                       Game1.mVariables.mSpriteBounds.Center.Y);
            }
            return position;
        }
        #endregion

        #region Methods

        /* Methods */
        public void ResetPlayer()
        {
            // Restores per-round weapon state without touching goals or the weapon managers;
            // ResetSpriteState calls this as part of a full reset.
            try
            {
                // The crosshair restarts on the center line, shifted half its own width toward
                // this paddle's half of the screen.
                if (m_side == Enums.ScreenSide.Left)
                {
                    m_crosshairTarget = new Vector2(Shared.mBounds2D_Screen.Center.X - (m_crosshairAnimation.Dimensions_Scaled.Width * .5f), Shared.mBounds2D_Screen.Center.Y);
                }
                else
                {
                    m_crosshairTarget = new Vector2(Shared.mBounds2D_Screen.Center.X + (m_crosshairAnimation.Dimensions_Scaled.Width * .5f), Shared.mBounds2D_Screen.Center.Y);
                }
                // Full energy and a stopped overheat timer mean both guns can fire at once after
                // the reset.
                m_WeaponEnergy = 100;
                m_WeaponsRecharging = false;
                m_DualCannonsRechargeTimer.Reset();
                m_DualCannonsLastShotFired = TimeSpan.Zero;
                // Clearing the pending explosions and their timer cancels any explosion sequence
                // still in progress.
                m_ExplosionsToDisplay = 0;
                m_ExplosionTimer.Reset();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Full reset for a fresh match: the sprite state, the activation timer, all three weapon
        /// managers, the per-round player state and the goal count.
        /// </summary>
        public void ResetSpriteState()
        {
            try
            {
                m_SpriteState = SpriteState.Available;
                m_activateTimer.Reset();
                mBulletManager_Top.ResetSpriteState();
                mBulletManager_Bottom.ResetSpriteState();
                mBulletManager_Center.ResetSpriteState();
                ResetPlayer();
                m_ExplosionTimer.Reset();
                m_goals = 0;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /* moves the paddle toward the center of the screen */
        public void Update_ReCenterPlayer()
        {
            try
            {
                // Called each frame while m_recenterPaddle is set. It moves one BarSpeed step
                // toward the center Y and snaps once within a step. With center 360 and a step of
                // 9, a paddle at Y 300 is below 351 and moves down; at 355 it lies inside 351 to
                // 369 and snaps.
                Vector2 position = PlayerCenterPosition;
                if (Position_Polar.Y < position.Y - BarSpeed(this))
                {
                    //above the player's ideal center point
                    MoveDown();
                }
                else if (Position_Polar.Y > position.Y + BarSpeed(this))
                {
                    //below the player's ideal center point
                    MoveUp();
                }
                else
                {
                    // Snapping is what clears m_recenterPaddle; until then Update keeps calling
                    // this method.
                    ReCenterPlayer();
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /* recentered the player */
        public void ReCenterPlayer()
        {
            try
            {
                // Clearing the flag stops Update from calling Update_ReCenterPlayer again.
                m_recenterPaddle = false;
                // Velocity is zeroed so the paddle does not drift away from the snapped point.
                m_velocity_cartesian = Vector3.Zero;
                Position_Polar = PlayerCenterPosition;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Goals are cleared before the base activation runs.
        /// </summary>
        public override void Activate()
        {
            m_goals = 0;
            base.Activate();
        }

        /// <summary>
        /// Handles the end of one 100 ms explosion tick: particles at a random point on the paddle
        /// rectangle, a quiet sound, and rumble for a local gamer. Update decrements
        /// m_ExplosionsToDisplay before starting each tick, so the count is already zero when the
        /// last tick ends. At that point, outside the tutorial, both paddles are flagged to
        /// recenter and both borders turn white.
        /// </summary>
        void m_ExplosionTimer_TimerEnded(Timer sender)
        {
            try
            {
                // A fresh random point per tick spreads the explosions over the paddle's body.
                Vector2 contactPoint = EZFX.SharedCode.Shared.GetRandomPositionOnRectangle(PositionAdjusted_RectanglePolar);
                m_explosionEmitter_Fire.AddParticles(contactPoint);
                m_explosionEmitter_Smoke.AddParticles(contactPoint);

                m_SoundEffect_Explosion.Play(0.3f, 0, 0);

                // The SignedInGamer getter runs twice here; it is null for CPU and remote paddles,
                // so only local players get rumble.
                if (SignedInGamer != null)
                {
                    Game1.mVariables.mRumbleManager.Add(SignedInGamer.PlayerIndex, new Vector2(1, 1), Rumble.Interval.Milliseconds, 175, Rumble.OrderType.asynchronous);
                }

                // Only the tick that ends the sequence resets the play state.
                if (m_ExplosionsToDisplay <= 0)
                {
                    if (Menus.mMainMenu_SelectedItem != Enums.MainMenu.Tutorial)
                    {
                        Game1.mVariables.Paddle_Left.Initialize_ReCenter();
                        Game1.mVariables.Paddle_Right.Initialize_ReCenter();
                        // White borders turn IsSupercharged off for both sides, because it
                        // compares both border colors against the side's own color.
                        Game1.mVariables.mBorderColor_Top = Color.White;
                        Game1.mVariables.mBorderColor_Bottom = Color.White;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Recentering is deferred: this only sets the flag, and Update moves the paddle one step
        /// per frame.
        /// </summary>
        public void Initialize_ReCenter()
        {
            try
            {
                m_recenterPaddle = true;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Paddle box in screen coordinates: height is m_length, width is m_thickness, vertically
        /// centered on Position_Polar.Y. The left box is shifted right by half its width. For
        /// example, length 120, thickness 30 and position (20,360) give (35,300,30,120); the right
        /// paddle at (1245,360) gives (1245,300,30,120). Integer division truncates odd sizes, and
        /// any other side value returns an empty rectangle.
        /// </summary>
        public Rectangle PositionAdjusted_RectanglePolar
        {
            get
            {
                Int32 length = (Int32)m_SpriteSettings.m_LaserSettings.m_length; //the 'thickness' referenced in the settings file refers to the length of the sprite
                Int32 thickness = (Int32)m_SpriteSettings.m_LaserSettings.m_thickness; //the 'length' referenced in the settings file refers to the thickness of the sprite
                Rectangle result = new Rectangle();
                if (m_side == Enums.ScreenSide.Left)
                {
                    result = new Rectangle((Int32)Position_Polar.X + (thickness / 2), //add to the position to correct for the glow around the bullets
                                           (Int32)Position_Polar.Y - (length / 2), thickness, length);
                }
                else if (m_side == Enums.ScreenSide.Right)
                {
                    result = new Rectangle((Int32)Position_Polar.X,
                                           (Int32)Position_Polar.Y - (length / 2), thickness, length);
                }
                return result;
            }
        }

        /// <summary>
        /// Half-width strip of the paddle box on the side facing the screen center: the left paddle
        /// keeps its right half, the right paddle its left half. (35,300,30,120) on the left
        /// becomes (50,300,15,120).
        /// </summary>
        public Rectangle PositionAdjusted_RectanglePolarHalf
        {
            get
            {
                Rectangle result = PositionAdjusted_RectanglePolar;
                if (m_side == Enums.ScreenSide.Left)
                {
                    result.X = result.Center.X;
                    result.Width = (Int32)(result.Width * .5f);
                }
                else if (m_side == Enums.ScreenSide.Right)
                {
                    result.Width = (Int32)(result.Width * .5f);
                }
                return result;
            }
        }
        /// <summary>
        /// Cartesian position with Z forced to zero for the left and right sides; any other side
        /// value returns the position unchanged.
        /// </summary>
        public Vector3 PositionAdjusted_Cartesian
        {
            get
            {
                Vector3 result = m_position_cartesian;
                if (m_side == Enums.ScreenSide.Left)
                {
                    result = new Vector3(result.X, result.Y, 0);
                }
                else if (m_side == Enums.ScreenSide.Right)
                {
                    result = new Vector3(result.X, result.Y, 0);
                }
                return result;
            }
        }

        /// <summary>
        /// Writing this changes shot speed for both paddles at once, because the backing field is
        /// static.
        /// </summary>
        public static Single FiringSpeed
        {
            get
            {
                return Paddle.m_firingSpeed;
            }
            set
            {
                Paddle.m_firingSpeed = value;
            }
        }
        #endregion


        /// <summary>
        /// Loads every asset the paddle needs, choosing blue or red variants by side. It must run
        /// before Update or any Draw method, since those call the emitters, sounds and crosshair
        /// unconditionally and would fail on null fields.
        /// </summary>
        public void LoadContent()
        {
            try
            {
                if (m_side == Enums.ScreenSide.Left)
                {
                    // The first argument is passed as null; the impact particle template follows
                    // the paddle's color.
                    mBulletManager_Top.LoadContent(null, ObjectTemplates.EZFX2DParticleTemplates.FireballImpact_Blue);
                    mBulletManager_Bottom.LoadContent(null, ObjectTemplates.EZFX2DParticleTemplates.FireballImpact_Blue);
                    mBulletManager_Center.LoadContent(null, ObjectTemplates.EZFX2DParticleTemplates.BlasterImpact_Blue);
                }
                else
                {
                    mBulletManager_Top.LoadContent(null, ObjectTemplates.EZFX2DParticleTemplates.FireballImpact_Red);
                    mBulletManager_Bottom.LoadContent(null, ObjectTemplates.EZFX2DParticleTemplates.FireballImpact_Red);
                    mBulletManager_Center.LoadContent(null, ObjectTemplates.EZFX2DParticleTemplates.BlasterImpact_Red);
                }

                // The model is optional; when no path is set, m_model stays null and Draw3DContent
                // passes null on.
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_ModelPath))
                {
                    m_model = Shared.Content.Load<Model>(m_SpriteSettings.m_ModelPath);
                }

                base.LoadContent(null);

                m_explosionEmitter_Fire = new ParticleEmitter2D(
                                               Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\GasExplosion"), 3);
                // Each explosion emitter is loaded through its own InitializeAndLoadContent call,
                // while the dust emitters below take the content manager in their constructor.
                m_explosionEmitter_Fire.InitializeAndLoadContent(Shared.Content);

                m_explosionEmitter_Smoke = new ParticleEmitter2D(
                                                Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\SmokeExplosion"), 3);
                m_explosionEmitter_Smoke.InitializeAndLoadContent(Shared.Content);

                if (m_side == Enums.ScreenSide.Left)
                {
                    m_emitter_PaddleDust =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\BluePaddleDust"), 3, Shared.Content);
                    m_emitter_ChargeBarDust =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\BlueChargeBar"), 2, Shared.Content);
                    m_emitter_PaddleDust_Supercharged =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\BluePaddleDust_Supercharged"), 3, Shared.Content);
                    m_emitter_ChargeBarDust_Supercharged =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\BlueChargeBar_Supercharged"), 2, Shared.Content);
                }
                else
                {
                    m_emitter_PaddleDust =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\RedPaddleDust"), 3, Shared.Content);
                    m_emitter_ChargeBarDust =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\RedChargeBar"), 2, Shared.Content);
                    m_emitter_PaddleDust_Supercharged =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\RedPaddleDust_Supercharged"), 3, Shared.Content);
                    m_emitter_ChargeBarDust_Supercharged =
                        new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\RedChargeBar_Supercharged"), 2, Shared.Content);
                }

                m_SoundEffect_Explosion = Shared.Content.Load<SoundEffect>(@".\Audio\ExplosionClip1");
                m_SoundEffect_TriggerClick = Shared.Content.Load<SoundEffect>(@".\Audio\TriggerClick");

                // The crosshair texture path comes from the animation's own settings, and Reset
                // starts the animation from its beginning.
                m_crosshairAnimation.LoadContent(Shared.Content.Load<Texture2D>(m_crosshairAnimation.AnimationSettings.m_texturePath));
                m_crosshairAnimation.Reset();

                //turn the effects off (only the weapon managers have effects, which will be enabled when fired.
                m_Laser.m_Visible = false;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Moves the paddle up the screen by raising cartesian Y. The move happens only if the
        /// whole step keeps the top edge below the bounds top plus Ball.mBoundsPadding; it never
        /// moves part of a step, so the paddle can stop up to one step short of the limit.
        /// </summary>
        void MoveUp()
        {
            if ((PositionAdjusted_RectanglePolar.Top - BarSpeed(this)) > (Game1.mVariables.mSpriteBounds.Top + Ball.mBoundsPadding))
            {
                m_position_cartesian.Y += BarSpeed(this);
            }
        }

        /// <summary>
        /// Moves down by lowering cartesian Y, with the same all-or-nothing step. The bottom limit
        /// also subtracts mChargePerShot, so the paddle stops 20 pixels farther from the bottom
        /// edge than from the top.
        /// </summary>
        void MoveDown()
        {
            if ((PositionAdjusted_RectanglePolar.Bottom + BarSpeed(this)) < (Game1.mVariables.mSpriteBounds.Bottom - (Ball.mBoundsPadding + mChargePerShot)))
            {
                m_position_cartesian.Y -= BarSpeed(this);
            }
        }

        void AimUp()
        {
            switch (m_side)
            {
                case Enums.ScreenSide.Left:
                    break;
                case Enums.ScreenSide.Right:
                    break;
                default:
                    break;
            }
        }

        void AimDown()
        {
            switch (m_side)
            {
                case Enums.ScreenSide.Left:
                    break;
                case Enums.ScreenSide.Right:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Eases m_gunAngle toward zero by aimSpeed per call and snaps to zero once inside one
        /// step. For example, 0.05 becomes about 0.0186, which is below 0.0314, so the next call
        /// sets it to 0. All three cases run the same steps.
        /// </summary>
        void AimCorrection()
        {
            switch (m_side)
            {
                case Enums.ScreenSide.Left:
                    if (m_gunAngle - aimSpeed > 0)
                    {
                        m_gunAngle -= aimSpeed;
                    }
                    else if (m_gunAngle + aimSpeed < 0)
                    {
                        m_gunAngle += aimSpeed;
                    }
                    else
                    {
                        m_gunAngle = 0;
                    }
                    break;
                case Enums.ScreenSide.Right:
                    if (m_gunAngle - aimSpeed > 0)
                    {
                        m_gunAngle -= aimSpeed;
                    }
                    else if (m_gunAngle + aimSpeed < 0)
                    {
                        m_gunAngle += aimSpeed;
                    }
                    else
                    {
                        m_gunAngle = 0;
                    }
                    break;
                default:
                    if (m_gunAngle - aimSpeed > 0)
                    {
                        m_gunAngle -= aimSpeed;
                    }
                    else if (m_gunAngle + aimSpeed < 0)
                    {
                        m_gunAngle += aimSpeed;
                    }
                    else
                    {
                        m_gunAngle = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies one frame of human input: network gate, then explosion and ball gate, then
        /// triggers, crosshair and movement. Firing happens before the crosshair update, so a shot
        /// uses last frame's crosshair position.
        /// </summary>
        public void HandleInput(ControllerState cState)
        {
            try
            {
                // Nothing happens unless a network session exists and is in the Playing state.
                if (Game1.mNetworkHelper.NetworkSession == null || Game1.mNetworkHelper.NetworkSession.SessionState != NetworkSessionState.Playing)
                {
                    return;
                }
                // Input is frozen while an explosion sequence is pending or running, or when no
                // ball is active.
                if (m_ExplosionsToDisplay > 0 || m_ExplosionTimer.m_Enabled || Game1.mVariables.mBallManager.ActiveBalls <= 0)
                {
                    return;
                }
                // Both triggers are tested on their own, so one frame can fire a bullet pair and a
                // blaster.
                if (cState.IsButtonPressed(Buttons.RightTrigger, false))  //fire bullet
                {
                    FireBullet();
                }
                if (cState.IsButtonPressed(Buttons.LeftTrigger, false))  //fire blaster
                {
                    FireBlaster();
                }
                #region aim crosshair

                Vector2 targetPosition = Vector2.Zero;

                // A centered right stick snaps the target back to the center line at the paddle's
                // height; the right side's target sits half a crosshair width left of center.
                if (cState.CurrentState.ThumbSticks.Right == Vector2.Zero)
                {
                    if (m_side == Enums.ScreenSide.Left)
                    {
                        targetPosition = new Vector2(Shared.mBounds2D_Screen.Center.X, PositionAdjusted_RectanglePolar.Center.Y);
                    }
                    else
                    {
                        targetPosition = new Vector2(Shared.mBounds2D_Screen.Center.X - (m_crosshairAnimation.Dimensions_Scaled.Width * .5f), PositionAdjusted_RectanglePolar.Center.Y);
                    }
                }
                else
                {
                    // The stick moves the target by up to 8 pixels per call. Y is negated because
                    // stick up is positive while screen Y grows downward; for example, a stick of
                    // (0.5,1) moves the target by (4,-8).
                    targetPosition = Vector2.Add(m_crosshairTarget, new Vector2(cState.CurrentState.ThumbSticks.Right.X * mCrosshairSpeed, -cState.CurrentState.ThumbSticks.Right.Y * mCrosshairSpeed));
                }

                if (m_side == Enums.ScreenSide.Left)
                {
                    // The left crosshair's X is kept within its own half: its middle must lie more
                    // than 100 pixels inside the left sprite bound and X must not pass the screen
                    // center. The X and Y tests are separate, so a rejected X still lets Y move.
                    if (((targetPosition.X + (m_crosshairAnimation.Dimensions_Scaled.Width * .5f)) > (Game1.mVariables.mSpriteBounds.Left + 100)) && targetPosition.X <= Shared.mBounds2D_Screen.Center.X)
                    {
                        m_crosshairTarget.X = targetPosition.X;
                    }
                    // Y is accepted while the crosshair's middle stays strictly inside the sprite
                    // bounds' top and bottom.
                    if ((targetPosition.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) > Game1.mVariables.mSpriteBounds.Top && (targetPosition.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) < Game1.mVariables.mSpriteBounds.Bottom)
                    {
                        m_crosshairTarget.Y = targetPosition.Y;
                    }
                }
                else if (m_side == Enums.ScreenSide.Right)
                {
                    // Mirror of the left clamp: X must stay at or right of center minus half a
                    // crosshair width, with its middle more than 100 pixels inside the right
                    // bound.
                    if (((targetPosition.X + (m_crosshairAnimation.Dimensions_Scaled.Width * .5f)) < (Game1.mVariables.mSpriteBounds.Right - 100)) && targetPosition.X >= Shared.mBounds2D_Screen.Center.X - (m_crosshairAnimation.Dimensions_Scaled.Width * .5f))
                    {
                        m_crosshairTarget.X = targetPosition.X;
                    }
                    if ((targetPosition.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) > Game1.mVariables.mSpriteBounds.Top && (targetPosition.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) < Game1.mVariables.mSpriteBounds.Bottom)
                    {
                        m_crosshairTarget.Y = targetPosition.Y;
                    }
                }


                #endregion

                #region move up/down
                // Movement is blocked in a single case: the tutorial is checking the dual-cannons
                // step. Any other menu, unchecked task or step lets the stick move the paddle.
                if (Menus.mMainMenu_SelectedItem != Enums.MainMenu.Tutorial || !Menus.mCheckTutorialTask || Menus.mTutorialStep_SelectedItem != Enums.TutorialStep.FiringDualCannons)
                {
                    // Up is tested first, so a reading that counts as both up and down only moves
                    // the paddle up.
                    if (cState.IsButtonPressed(Buttons.LeftThumbstickUp, true))
                    {
                        MoveUp();
                    }
                    else if (cState.IsButtonPressed(Buttons.LeftThumbstickDown, true))
                    {
                        MoveDown();
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Charge meter drawn 140 right and 38 down from the icon box, 15 pixels tall and as wide
        /// as the energy truncated to whole pixels; 57.9 energy gives width 57. A negative energy
        /// gives a negative width.
        /// </summary>
        public Rectangle ChargeMeterRect
        {
            get
            {
                return new Rectangle((Int32)m_IconBoxPosition.X + 140, (Int32)m_IconBoxPosition.Y + 38, (Int32)m_WeaponEnergy, 15);
            }
        }

        /// <summary>
        /// Per-frame update. Game logic (recentering, AI, energy, dust emission and explosion
        /// scheduling) runs only while the session is Playing. Timers, weapon managers, emitters,
        /// crosshair and base update run on every call, so shots and effects already on screen keep
        /// animating.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            try
            {
                if (Game1.mNetworkHelper.NetworkSession != null && Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                {

                    if (m_recenterPaddle)
                    {
                        // The recenter step runs before the AI, so both can move the paddle in the
                        // same frame.
                        Update_ReCenterPlayer();
                    }

                    // The AI drives only CPU paddles and never in the tutorial.
                    if (Menus.mMainMenu_SelectedItem != Enums.MainMenu.Tutorial)
                    {
                        if (m_player == null)
                        {
                            UpdateAI(elapsedTime);
                        }
                    }

                    // While supercharged, energy is pinned at 100 and any overheat is cancelled
                    // every frame, so shots cost nothing in effect.
                    if (IsSupercharged)
                    {
                        m_WeaponEnergy = 100;
                        m_WeaponsRecharging = false;
                        m_DualCannonsRechargeTimer.Reset();
                    }

                    /* these particles are additive, so we need to make fewer of them
                     * additionally, so we can see the colors, configure the stipple to leave gaps */
                    if (m_WeaponEnergy > 0 && m_WeaponsRecharging == false)
                    {
                        // The dust strip is 6 pixels wide and starts 3 pixels down, ending 3
                        // pixels above the bottom. For example, the left box (35,300,30,120) gives
                        // (50,303,6,114), and the right box (1245,300,30,120) gives
                        // (1238,303,6,114).
                        Int32 stipple = 6;
                        Rectangle rectanglePolar = PositionAdjusted_RectanglePolar;
                        if (m_side == Enums.ScreenSide.Left)
                        {
                            rectanglePolar = new Rectangle(rectanglePolar.X + (Int32)(rectanglePolar.Width * .5f), //shift over to the center of the paddle
                                                               rectanglePolar.Y + 3,
                                                               stipple,
                                                               rectanglePolar.Height - stipple);
                        }
                        else
                        {
                            rectanglePolar = new Rectangle(rectanglePolar.X - (Int32)(rectanglePolar.Width * .25f), //shift over to the center of the paddle
                                                               rectanglePolar.Y + 3,
                                                               stipple,
                                                               rectanglePolar.Height - stipple);
                        }

                        if (IsSupercharged)
                        {
                            m_emitter_PaddleDust_Supercharged.AddParticlesFillRectangle(rectanglePolar);
                        }
                        else
                        {
                            m_emitter_PaddleDust.AddParticlesFillRectangle(rectanglePolar);
                        }
                    }

                    // Fast refill adds 1 per call while below 100. The flag is cleared only on the
                    // next call after reaching 100, so a refill from 0 takes 100 calls plus one to
                    // leave the phase, and one from -10 takes 110 calls plus one.
                    if (m_WeaponsRecharging)
                    {
                        if (m_WeaponEnergy < 100)
                        {
                            m_WeaponEnergy += 1;
                        }
                        else //weapons are fully charged
                        {
                            m_WeaponsRecharging = false;
                        }
                        // The clamp is needed because the refill step can push a fractional energy
                        // such as 99.5 past 100.
                        if (m_WeaponEnergy > 100)
                        {
                            m_WeaponEnergy = 100;
                        }
                    }
                    else if (!m_DualCannonsRechargeTimer.m_Enabled && m_WeaponEnergy < 100)
                    {
                        // Passive regeneration runs only when not refilling and not overheated:
                        // 0.10 per call on Normal and any unlisted difficulty (including Easy),
                        // 0.15 on Hard and 0.20 on Insane. At 0.10, regaining the 20 energy of one
                        // bullet pair takes 200 calls.
                        switch (Menus.mDifficulty_SelectedItem)
                        {
                            case Enums.Difficulty.Normal:
                                m_WeaponEnergy += .10f;
                                break;
                            case Enums.Difficulty.Hard:
                                m_WeaponEnergy += .15f;
                                break;
                            case Enums.Difficulty.Insane:
                                m_WeaponEnergy += .20f;
                                break;
                            default:
                                m_WeaponEnergy += .10f;
                                break;
                        }
                    }

                    // Charge-bar dust appears only when the guns are idle and charged and the icon
                    // box has stopped moving.
                    if (!m_WeaponsRecharging && !m_DualCannonsRechargeTimer.m_Enabled && m_WeaponEnergy > 0 && m_ActivateIconBoxAnimation == false)
                    {
                        if (IsSupercharged)
                        {
                            m_emitter_ChargeBarDust_Supercharged.AddParticlesFillRectangle(ChargeMeterRect);
                        }
                        else
                        {
                            m_emitter_ChargeBarDust.AddParticlesFillRectangle(ChargeMeterRect);
                        }
                    }

                    // Starts the next 100 ms explosion tick and counts it down at once. With three
                    // pending, three ticks run back to back, and the handler sees zero at the end
                    // of the third.
                    if (!m_ExplosionTimer.m_Enabled && m_ExplosionsToDisplay > 0)
                    {
                        m_ExplosionTimer.Start(Shared.mGameTime.TotalGameTime, 100);
                        m_ExplosionsToDisplay -= 1;
                    }
                }

                // Timers update outside the Playing gate, so an explosion or overheat in progress
                // still finishes when play pauses.
                m_ExplosionTimer.Update();
                m_DualCannonsRechargeTimer.Update();

                //make sure the gun angle is correct             
                float gunAngle = m_gunAngle;
                if (m_side == Enums.ScreenSide.Right)
                {
                    gunAngle -= MathHelper.Pi;
                }

                // All three managers move their shots each frame, whichever gun fired them.
                mBulletManager_Top.Update(elapsedTime);
                mBulletManager_Bottom.Update(elapsedTime);
                mBulletManager_Center.Update(elapsedTime);

                //update emitters
                m_explosionEmitter_Fire.Update(Shared.mGameTime);
                m_explosionEmitter_Smoke.Update(Shared.mGameTime);

                m_emitter_ChargeBarDust.Update(Shared.mGameTime);
                m_emitter_ChargeBarDust_Supercharged.Update(Shared.mGameTime);

                Vector3 velocity;
                // Paddle velocity is taken as the difference between the current and previous
                // cartesian positions. Y is negated for the screen-space dust drift, because
                // cartesian Y grows upward.
                Vector3.Subtract(ref m_position_cartesian, ref m_position_cartesian_last, out velocity);
                m_emitter_PaddleDust.Update(Shared.mGameTime, new Vector2(velocity.X, -velocity.Y));
                m_emitter_PaddleDust_Supercharged.Update(Shared.mGameTime, new Vector2(velocity.X, -velocity.Y));

                // The crosshair animation advances every frame even when the paddle is idle.
                m_crosshairAnimation.Update();

                // The base update runs last, after the dust emitters have read this frame's
                // position delta.
                base.Update(elapsedTime);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// CPU reaction range by difficulty. It returns true when the ball is stopped, or when the
        /// ball's center is at most 300 (Easy) or 350 (Normal) pixels ahead of the paddle center on
        /// X; any other difficulty is always in range. For example, a left paddle centered at X 35
        /// and a ball at 400 are 365 apart, so Normal returns false and Easy returns false.
        /// </summary>
        private bool IsBallWithinAIRange()
        {
            try
            {
                Int32 range = 0;
                switch (Menus.mDifficulty_SelectedItem)
                {
                    case Enums.Difficulty.Easy:
                        if (Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian == Vector3.Zero)
                        {
                            return true;
                        }
                        range = 300;
                        if (m_side == Enums.ScreenSide.Left)
                        {
                            // A ball behind the paddle gives a negative difference, which counts
                            // as in range.
                            return (Game1.mVariables.mBallManager.m_Ball.Center_Polar.X - this.Center_Polar.X) <= range;
                        }
                        else if (m_side == Enums.ScreenSide.Right)
                        {
                            return (this.Center_Polar.X - Game1.mVariables.mBallManager.m_Ball.Center_Polar.X) <= range;
                        }
                        // A side that is neither left nor right breaks out here and falls through
                        // to the final true.
                        break;
                    case Enums.Difficulty.Normal:
                        if (Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian == Vector3.Zero)
                        {
                            return true;
                        }
                        range = 350;
                        if (m_side == Enums.ScreenSide.Left)
                        {
                            return (Game1.mVariables.mBallManager.m_Ball.Center_Polar.X - this.Center_Polar.X) <= range;
                        }
                        else if (m_side == Enums.ScreenSide.Right)
                        {
                            return (this.Center_Polar.X - Game1.mVariables.mBallManager.m_Ball.Center_Polar.X) <= range;
                        }
                        break;
                    default:
                        return true;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return true; //always within AI range, if I can't do a check, for some reason...
        }

        /// <summary>
        /// CPU behavior for one frame, run only while a ball is active and in range. It predicts
        /// where the ball reaches the paddle's X, moves to cover that point, steers the crosshair 8
        /// pixels toward the ball, fires bullets when the crosshair is close, and fires the blaster
        /// when the ball is level with this paddle but clear of the opponent's.
        /// </summary>
        private void UpdateAI(TimeSpan elapsedTime)
        {
            try
            {
                if (Game1.mVariables.mBallManager.ActiveBalls > 0 && IsBallWithinAIRange())
                {
                    if (m_side == Enums.ScreenSide.Left)
                    {
                        // The vertical offset is the opposite side of a right triangle built from
                        // the ball's travel angle and the horizontal gap between the paddle center
                        // and the ball's left edge.
                        double angle = Shared.CalculateAngleFromVelocity(Game1.mVariables.mBallManager.m_Ball.Velocity_Polar);
                        float offsetY = Shared.CalculateRightTriangle_OppositeSideFromAngleAndAdjacentSide(PositionAdjusted_RectanglePolar.Center.X - Game1.mVariables.mBallManager.m_Ball.PositionRect_Polar.Left, (float)angle);
                        m_predictedPosition = new Vector2(PositionAdjusted_RectanglePolar.Center.X, Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y + offsetY);


                        // There is a dead zone of one step inside each paddle end: no move while
                        // the prediction lies between top plus BarSpeed and bottom minus BarSpeed.
                        // With top 300, bottom 420 and step 7.2, a prediction of 350 holds still
                        // and one of 305 moves up.
                        if (m_predictedPosition.Y < PositionAdjusted_RectanglePolar.Top + BarSpeed(this))
                        {
                            MoveUp();
                        }
                        else if (m_predictedPosition.Y > PositionAdjusted_RectanglePolar.Bottom - BarSpeed(this))
                        {
                            MoveDown();
                        }

                        //fire at the ball if it is in range
                        Vector2 velocity = Shared.CalculateVelocityToDestination(Game1.mVariables.mBallManager.m_Ball.Center_Polar, m_crosshairTarget);
                        velocity.Normalize();
                        // The crosshair steps 8 pixels per frame toward the ball's center, the
                        // same speed a human gets at full stick deflection.
                        Vector2 position = Vector2.Add(m_crosshairTarget, velocity * mCrosshairSpeed);
                        // The CPU crosshair's middle is kept between the left sprite bound and the
                        // screen center, so it stays on this paddle's half.
                        if (((position.X + (m_crosshairAnimation.Dimensions_Scaled.Width * .5f)) < Shared.mBounds2D_Screen.Center.X) && ((position.X + (m_crosshairAnimation.Dimensions_Scaled.Width * .5f)) > Game1.mVariables.mSpriteBounds.Left))
                        {
                            m_crosshairTarget.X = position.X;
                        }
                        if ((position.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) > Game1.mVariables.mSpriteBounds.Top && (position.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) < Game1.mVariables.mSpriteBounds.Bottom)
                        {
                            m_crosshairTarget.Y = position.Y;
                        }

                        // Bullets fire only while the ball is on this half and the crosshair is
                        // within 25 pixels of its center; FireBullet itself still applies the
                        // energy and Easy throttle checks.
                        if (Game1.mVariables.mBallManager.m_Ball.Center_Polar.X <= Shared.mBounds2D_Screen.Center.X)
                        {
                            if (Vector2.Distance(m_crosshairTarget, Game1.mVariables.mBallManager.m_Ball.Center_Polar) <= 25)
                            {
                                FireBullet();
                            }
                        }
                        if (Game1.mVariables.mBallManager.ActiveBalls > 0)
                        {
                            // The blaster is considered only while the ball's center is level with
                            // this paddle's vertical span.
                            if (Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y > PositionAdjusted_RectanglePolar.Top &&
                                Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y < PositionAdjusted_RectanglePolar.Bottom)
                            {
                                // The ball must also lie more than 50 pixels beyond the top or
                                // bottom of the opposing paddle's span before the blaster fires.
                                Int32 margin = 50;
                                if (m_side == Enums.ScreenSide.Left && (Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y < (Game1.mVariables.Paddle_Right.PositionAdjusted_RectanglePolar.Top - margin)
                                                                        || Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y > (Game1.mVariables.Paddle_Right.PositionAdjusted_RectanglePolar.Bottom + margin)))
                                {
                                    FireBlaster();
                                }
                                else if (m_side == Enums.ScreenSide.Right && (Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y < (Game1.mVariables.Paddle_Left.PositionAdjusted_RectanglePolar.Top - margin)
                                                                        || Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y > (Game1.mVariables.Paddle_Left.PositionAdjusted_RectanglePolar.Bottom + margin)))
                                {
                                    FireBlaster();
                                }
                            }
                        }
                    }

                    else if (m_side == Enums.ScreenSide.Right)
                    {
                        // Same prediction as the left branch, using the same horizontal gap
                        // expression.
                        double angle = Shared.CalculateAngleFromVelocity(Game1.mVariables.mBallManager.m_Ball.Velocity_Polar);
                        float offsetY = Shared.CalculateRightTriangle_OppositeSideFromAngleAndAdjacentSide(PositionAdjusted_RectanglePolar.Center.X - Game1.mVariables.mBallManager.m_Ball.PositionRect_Polar.Left, (float)angle);
                        m_predictedPosition = new Vector2(PositionAdjusted_RectanglePolar.Center.X, Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y + offsetY);

                        if (m_predictedPosition.Y < PositionAdjusted_RectanglePolar.Top + BarSpeed(this))
                        {
                            MoveUp();
                        }
                        else if (m_predictedPosition.Y > PositionAdjusted_RectanglePolar.Bottom - BarSpeed(this))
                        {
                            MoveDown();
                        }

                        //fire at the ball if it is in range
                        Vector2 velocity = Shared.CalculateVelocityToDestination(Game1.mVariables.mBallManager.m_Ball.Center_Polar, m_crosshairTarget);
                        velocity.Normalize();
                        Vector2 position = Vector2.Add(m_crosshairTarget, velocity * mCrosshairSpeed);
                        // The right CPU crosshair's middle is kept between the screen center and
                        // the right sprite bound.
                        if (((position.X + (m_crosshairAnimation.Dimensions_Scaled.Width * .5f)) > Shared.mBounds2D_Screen.Center.X) && ((position.X + (m_crosshairAnimation.Dimensions_Scaled.Width * .5f)) < Game1.mVariables.mSpriteBounds.Right))
                        {
                            m_crosshairTarget.X = position.X;
                        }
                        if ((position.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) > Game1.mVariables.mSpriteBounds.Top && (position.Y + (m_crosshairAnimation.Dimensions_Scaled.Height * .5f)) < Game1.mVariables.mSpriteBounds.Bottom)
                        {
                            m_crosshairTarget.Y = position.Y;
                        }

                        // The right side compares the ball against the safe area's center rather
                        // than the screen's.
                        if (Game1.mVariables.mBallManager.m_Ball.Center_Polar.X >= Shared.mBounds2D_SafeArea.Center.X)
                        {
                            if (Vector2.Distance(m_crosshairTarget, Game1.mVariables.mBallManager.m_Ball.Center_Polar) <= 25)
                            {
                                FireBullet();
                            }
                        }
                        if (Game1.mVariables.mBallManager.ActiveBalls > 0)
                        {
                            if (Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y > PositionAdjusted_RectanglePolar.Top &&
                                Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y < PositionAdjusted_RectanglePolar.Bottom)
                            {
                                Int32 margin = 50;
                                if (m_side == Enums.ScreenSide.Left && (Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y < (Game1.mVariables.Paddle_Right.PositionAdjusted_RectanglePolar.Top - margin)
                                                                        || Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y > (Game1.mVariables.Paddle_Right.PositionAdjusted_RectanglePolar.Bottom + margin)))
                                {
                                    FireBlaster();
                                }
                                else if (m_side == Enums.ScreenSide.Right && (Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y < (Game1.mVariables.Paddle_Left.PositionAdjusted_RectanglePolar.Top - margin)
                                                                        || Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y > (Game1.mVariables.Paddle_Left.PositionAdjusted_RectanglePolar.Bottom + margin)))
                                {
                                    FireBlaster();
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Draw order: shots from all three managers first, then the paddle background over them,
        /// then the base sprite on top.
        /// </summary>
        public void Draw2DContent()
        {
            mBulletManager_Top.Draw2DContent();
            mBulletManager_Bottom.Draw2DContent();
            mBulletManager_Center.Draw2DContent();
            Draw2DPaddle();
            base.Draw2DContent();
        }

        /// <summary>
        /// Widens the paddle box to 1.5 times its width and shifts it left by half a width before
        /// drawing the background texture. For example, (35,300,30,120) is drawn as
        /// (20,300,45,120). The left paddle's texture is flipped horizontally so both sides mirror
        /// each other.
        /// </summary>
        private void Draw2DPaddle()
        {
            try
            {
                Rectangle rectangle = PositionAdjusted_RectanglePolar;
                //extend it to counter for clipping
                rectangle = new Rectangle(rectangle.X - (Int32)(rectangle.Width * .5f),
                                                    rectangle.Y,
                                                    (Int32)(rectangle.Width * 1.5f),
                                                    rectangle.Height);
                Shared.mSpriteBatch.Draw(Textures.mPaddleBG,
                                        rectangle,
                                        null,
                                        Color.White,
                                        0,
                                        Vector2.Zero,
                                        (m_side == Enums.ScreenSide.Left) ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                                        0);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /* this method Is in the game, because it is specific to this game, and we might have to adjust something for this size */
        public void DrawBaseTiles()
        {
            try
            {
                // Tiles are as wide as mChargePerShot, 20 pixels.
                Int32 tileWidth = mChargePerShot;
                Int32 screenPadding = 25; //y-padding from top/bottom of the screen
                // Five tiles share the safe-area height minus 25 pixels top and bottom, using
                // integer division. A 720-pixel height gives (720-50)/5 = 134 per tile, 670 in
                // all, so any remainder is left empty at the bottom.
                Int32 tileHeight = (Shared.mBounds2D_SafeArea.Height - (screenPadding * 2)) / 5;
                Vector2 position = new Vector2(0, Shared.mBounds2D_SafeArea.Top + screenPadding);
                Color color;
                if (m_side == Enums.ScreenSide.Left)
                {
                    position.X = Shared.mBounds2D_SafeArea.Left; //align to the border
                    // Tile tint follows the side: blue on the left, red on the right.
                    color = Color.Blue;
                }
                else
                {
                    position.X = Shared.mBounds2D_SafeArea.Right - tileWidth; //align to the border
                    color = Color.Red;
                }
                // Each tile is drawn directly below the previous one.
                for (int i = 0; i < 5; i++)
                {
                    Shared.mSpriteBatch.Draw(Textures.mPongImages,
                                            new Rectangle((Int32)position.X, (Int32)position.Y, tileWidth, tileHeight),
                                            ImageRectangles.PongImages.Player_Block,
                                            color);
                    position.Y += tileHeight;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Draws the shot effects of all three managers, then fire and smoke explosions, then the
        /// base effects.
        /// </summary>
        public override void Draw2DEffects()
        {
            mBulletManager_Top.Draw2DEffects();
            mBulletManager_Bottom.Draw2DEffects();
            mBulletManager_Center.Draw2DEffects();
            m_explosionEmitter_Fire.Draw(ref Shared.mSpriteBatch);
            m_explosionEmitter_Smoke.Draw(ref Shared.mSpriteBatch);
            base.Draw2DEffects();
        }

        /// <summary>
        /// A separate pass the caller can run before the 2D content, so paddle dust appears
        /// underneath the sprites.
        /// </summary>
        public void Draw2DEffectsBelow2DContent()
        {
            m_emitter_PaddleDust.Draw(ref Shared.mSpriteBatch);
            m_emitter_PaddleDust_Supercharged.Draw(ref Shared.mSpriteBatch);
        }

        /// <summary>
        /// A separate pass the caller can place below the charge meter art.
        /// </summary>
        public void Draw2DEffectsBelowChargeMeter2DContent()
        {
            m_emitter_ChargeBarDust.Draw(ref Shared.mSpriteBatch);
            m_emitter_ChargeBarDust_Supercharged.Draw(ref Shared.mSpriteBatch);
        }

        /// <summary>
        /// Passes the model by reference; it is null when LoadContent found no model path.
        /// </summary>
        public void Draw3DContent()
        {
            try
            {
                base.Draw3DContent(ref m_model);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Charges a shot against weapon energy. Nothing is charged during the tutorial's checked
        /// dual-cannons step or while supercharged. Energy is not clamped at zero: from 30, two
        /// bullet pairs leave 10 and then -10, and reaching zero or below starts the 5000 ms
        /// overheat timer, after which the fast refill climbs from the negative value.
        /// </summary>
        private void DecrementCannonCharge(Int32 amount)
        {
            try
            {
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial && Menus.mCheckTutorialTask && Menus.mTutorialStep_SelectedItem == Enums.TutorialStep.FiringDualCannons)
                {
                    return;
                }
                if (IsSupercharged)
                {
                    return;
                }
                m_WeaponEnergy -= amount; // reduce cannon charge

                // Recorded only when energy is actually spent, after both early returns.
                m_DualCannonsLastShotFired = Shared.mGameTime.TotalGameTime;
                if (m_WeaponEnergy <= 0)
                {
                    m_DualCannonsRechargeTimer.Start(Shared.mGameTime.TotalGameTime, 5000);  //recharge cans, when the cannons overheat
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Fires a pair of bullets from the paddle's top and bottom edges toward the crosshair. The
        /// args array is laid out as [0] top offset, [1] top velocity, [2] top distance, [3] bottom
        /// distance, [4] bottom offset, [5] bottom velocity, which is the layout FireBullet_Forced
        /// reads.
        /// </summary>
        public void FireBullet()
        {
            try
            {
                // In the tutorial, bullets are allowed only on the dual-cannons and supercharged
                // steps.
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial && Menus.mTutorialStep_SelectedItem != Enums.TutorialStep.FiringDualCannons && Menus.mTutorialStep_SelectedItem != Enums.TutorialStep.Supercharged)
                {
                    return;
                }
                // Only a CPU paddle on Easy is throttled, to the top manager's fire delay plus 350
                // since the last accepted pair.
                if (m_player == null)
                {
                    switch (Menus.mDifficulty_SelectedItem)
                    {
                        case Enums.Difficulty.Easy:
                            if (Shared.SubtractTime(m_LastBulletFired) < mBulletManager_Top.m_SpriteSettings.m_fireDelay + 350)
                            {
                                return;
                            }
                            break;
                        default:
                            break;
                    }
                }
                Vector3 velocity = new Vector3();
                Vector2 direction;
                Rectangle rectanglePolar = PositionAdjusted_RectanglePolar;

                float distance1 = 0;
                float distance2 = 0;

                const Single velocityMagnitude = 800; //speed, per ms

                // The six slots are filled as the branches below run; the array is sent only after
                // a successful top shot.
                object[] args = new Object[6];

                // With no energy, during overheat or during refill, the trigger only clicks and no
                // shot or message is produced.
                if (m_WeaponsRecharging == true || m_DualCannonsRechargeTimer.m_Enabled == true || m_WeaponEnergy <= 0)
                {
                    PlayTriggerClick();
                }

                else switch (m_side)
                    {
                        case Enums.ScreenSide.Left:
                            // The distance from each edge muzzle to the crosshair is passed as
                            // Fire's last argument and also sent to the peer.
                            distance1 = Vector2.Distance(new Vector2(rectanglePolar.Center.X, rectanglePolar.Top), new Vector2(m_crosshairTarget.X, m_crosshairTarget.Y));
                            distance2 = Vector2.Distance(new Vector2(rectanglePolar.Center.X, rectanglePolar.Bottom), new Vector2(m_crosshairTarget.X, m_crosshairTarget.Y));
                            args[2] = distance1;
                            args[3] = distance2;
                            // Direction points from the top edge toward the crosshair. Y is
                            // negated to turn screen space into cartesian space, then scaled by
                            // 800 and the shared FiringSpeed.
                            direction = Shared.CalculateVelocityToDestination(m_crosshairTarget, new Vector2(rectanglePolar.Center.X, rectanglePolar.Top));
                            direction.Normalize();
                            velocity = new Vector3(direction.X, -direction.Y, 0) * velocityMagnitude * m_firingSpeed;
                            // The left muzzle offset is (-20, plus or minus half the paddle
                            // length). If the top manager refuses the shot, the bottom bullet, the
                            // charge, the stats and the message are all skipped.
                            if (mBulletManager_Top.Fire(velocity, 1, new Vector3(-20, m_SpriteSettings.m_LaserSettings.m_length * .5f, 0), 0, 0, distance1))
                            {
                                // One charge of 20 covers both bullets of the pair.
                                DecrementCannonCharge(mChargePerShot);
                                m_LastBulletFired = Shared.mGameTime.TotalGameTime;

                                args[0] = new Vector3(-20, m_SpriteSettings.m_LaserSettings.m_length * .5f, 0); //store the bullet position
                                args[1] = velocity;             //store the bullet velocity 

                                direction = Shared.CalculateVelocityToDestination(m_crosshairTarget, new Vector2(rectanglePolar.Center.X, rectanglePolar.Bottom));
                                direction.Normalize();
                                velocity = new Vector3(direction.X, -direction.Y, 0) * velocityMagnitude * m_firingSpeed;
                                mBulletManager_Bottom.Fire(velocity, 1, new Vector3(-20, -m_SpriteSettings.m_LaserSettings.m_length * .5f, 0), 0, 0, distance2);

                                args[4] = new Vector3(-20, -m_SpriteSettings.m_LaserSettings.m_length * .5f, 0); //store the bullet position
                                args[5] = velocity;             //store the bullet velocity

                                if (SignedInGamer != null)
                                {
                                    Game1.mVariables.mRumbleManager.Add(SignedInGamer.PlayerIndex, new Vector2(1, 0), Rumble.Interval.Milliseconds, 100, Rumble.OrderType.asynchronous);
                                }
                                // Shots are counted on the global left paddle, which is this
                                // paddle when this branch runs.
                                Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                                SendFireBulletMessage(Game1.mVariables.Paddle_Left, args);
                            }
                            break;
                        // Same as the left branch except the muzzle offset is -45 on X and stats
                        // go to the right paddle.
                        case Enums.ScreenSide.Right:
                            distance1 = Vector2.Distance(new Vector2(rectanglePolar.Center.X, rectanglePolar.Top), new Vector2(m_crosshairTarget.X, m_crosshairTarget.Y));
                            distance2 = Vector2.Distance(new Vector2(rectanglePolar.Center.X, rectanglePolar.Bottom), new Vector2(m_crosshairTarget.X, m_crosshairTarget.Y));
                            args[2] = distance1;
                            args[3] = distance2;
                            direction = Shared.CalculateVelocityToDestination(m_crosshairTarget, new Vector2(rectanglePolar.Center.X, rectanglePolar.Top));
                            direction.Normalize();
                            velocity = new Vector3(direction.X, -direction.Y, 0) * velocityMagnitude * m_firingSpeed;
                            if (mBulletManager_Top.Fire(velocity, 1, new Vector3(-45, m_SpriteSettings.m_LaserSettings.m_length * .5f, 0), 0, 0, distance1))
                            {
                                DecrementCannonCharge(mChargePerShot);
                                m_LastBulletFired = Shared.mGameTime.TotalGameTime;

                                args[0] = new Vector3(-45, m_SpriteSettings.m_LaserSettings.m_length * .5f, 0); //store the bullet position
                                args[1] = velocity;             //store the bullet velocity

                                direction = Shared.CalculateVelocityToDestination(m_crosshairTarget, new Vector2(rectanglePolar.Center.X, rectanglePolar.Bottom));
                                direction.Normalize();
                                velocity = new Vector3(direction.X, -direction.Y, 0) * velocityMagnitude * m_firingSpeed;
                                mBulletManager_Bottom.Fire(velocity, 1, new Vector3(-45, -m_SpriteSettings.m_LaserSettings.m_length * .5f, 0), 0, 0, distance2);

                                args[4] = new Vector3(-45, -m_SpriteSettings.m_LaserSettings.m_length * .5f, 0); //store the bullet position
                                args[5] = velocity;             //store the bullet velocity

                                if (SignedInGamer != null)
                                {
                                    Game1.mVariables.mRumbleManager.Add(SignedInGamer.PlayerIndex, new Vector2(1, 0), Rumble.Interval.Milliseconds, 100, Rumble.OrderType.asynchronous);
                                }
                                Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                                SendFireBulletMessage(Game1.mVariables.Paddle_Right, args);
                            }
                            break;
                    }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Queues a shot for the peer only in non-local sessions and only for a paddle with a local
        /// signed-in gamer, so CPU and remote shots are not echoed. The host sends a server
        /// message; a client sends a client message tagged with its first local gamer's Id,
        /// reliably.
        /// </summary>
        public void SendFireBulletMessage(Paddle paddle, object[] args)
        {
            try
            {
                if (Game1.mNetworkHelper.NetworkSession != null && Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local &&
                    paddle.SignedInGamer != null)
                {
                    if (Game1.mNetworkHelper.NetworkSession.IsHost)
                    {
                        Game1.mNetworkHelper.ServerMessages.Add(NetworkMessage.MessageType.BulletFired, SendDataOptions.Reliable, args);
                    }
                    else
                    {
                        Game1.mNetworkHelper.ClientMessages.Add(NetworkMessage.MessageType.BulletFired, Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Id, SendDataOptions.Reliable, args);
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Replays a peer's bullet pair from a received args array laid out as in FireBullet.
        /// Unlike FireBullet, the bottom bullet fires whatever the top Fire returns, and no energy,
        /// menu or throttle checks run first. A cast that does not match the boxed types throws and
        /// is logged.
        /// </summary>
        public void FireBullet_Forced(Object[] args)
        {
            try
            {
                mBulletManager_Top.Fire((Vector3)args[1], 1, (Vector3)args[0], 0, 0, (float)args[2]);
                mBulletManager_Bottom.Fire((Vector3)args[5], 1, (Vector3)args[4], 0, 0, (float)args[3]);
                // Energy is still charged, so the local copy of the remote paddle follows the same
                // overheat cycle.
                DecrementCannonCharge(mChargePerShot);
                switch (m_side)
                {
                    case Enums.ScreenSide.Left:
                        Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                        break;
                    case Enums.ScreenSide.Right:
                        Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Only human paddles click; the CPU's empty triggers are silent.
        /// </summary>
        private void PlayTriggerClick()
        {
            try
            {
                if (m_player != null)
                {
                    m_SoundEffect_TriggerClick.Play(.25f, -.5f, 0);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Fires one horizontal blaster shot toward the screen center, costing 40 energy, twice a
        /// bullet pair. packetArgs holds [0] muzzle offset, [1] velocity, [2] travel distance,
        /// which is what FireBlaster_Forced reads.
        /// </summary>
        public void FireBlaster()
        {
            try
            {
                // In the tutorial, the blaster is allowed only on the blaster and supercharged
                // steps.
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial && Menus.mTutorialStep_SelectedItem != Enums.TutorialStep.FiringBlaster && Menus.mTutorialStep_SelectedItem != Enums.TutorialStep.Supercharged)
                {
                    return;
                }
                // Unlike FireBullet, this returns right after the click, so no later step runs.
                if (m_WeaponsRecharging == true || m_DualCannonsRechargeTimer.m_Enabled == true || m_WeaponEnergy <= 0)
                {
                    PlayTriggerClick();
                    return;
                }

                Boolean usePersistTime = false;
                // While supercharged, the persist flag is set when more than half the blaster's
                // fire delay has passed since the last blaster shot.
                if (IsSupercharged)
                {
                    if (Shared.SubtractTime(m_LastBlasterFired) > mBulletManager_Center.m_SpriteSettings.m_fireDelay * .5f)
                    {
                        usePersistTime = true;
                    }
                }
                
                Vector3 velocity = new Vector3();
                const float velocityMagnitude = 1200; //speed, per ms

                object[] packetArgs = new Object[3];
                float distance = 0;
                switch (m_side)
                {
                    case Enums.ScreenSide.Left:
                        // Only the X part of the angle-based velocity is kept, so the shot is
                        // purely horizontal at 1200 times FiringSpeed; the right side negates it
                        // to travel left.
                        velocity = new Vector3((Shared.CalculateVelocityFromAngle(m_gunAngle).X * velocityMagnitude * m_firingSpeed), 0, 0);
                        // Travel distance runs from the paddle center to the screen center. A
                        // center X of 50 on a 640 screen center gives 590, or 1180 when
                        // supercharged.
                        distance = Shared.mBounds2D_Screen.Center.X - this.Center_Polar.X;
                        if (IsSupercharged)
                        {
                            distance *= 2;
                        }
                        if(mBulletManager_Center.Fire(velocity, 1, new Vector3(-20, 0, 0), 0, 0, distance, usePersistTime))
                        {
                            m_LastBlasterFired = Shared.mGameTime.TotalGameTime;
                            DecrementCannonCharge(40);
                            packetArgs[0] = new Vector3(-20, 0, 0);//store the bullet position
                            packetArgs[1] = velocity;              //store the bullet velocity
                            packetArgs[2] = distance;              //store the bullet travel distance

                            if (SignedInGamer != null)
                            {
                                Game1.mVariables.mRumbleManager.Add(SignedInGamer.PlayerIndex, new Vector2(0, 1), Rumble.Interval.Milliseconds, 130, Rumble.OrderType.asynchronous);
                            }
                            Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                            SendFireBlasterMessage(Game1.mVariables.Paddle_Left, packetArgs);
                        }
                        break;
                    case Enums.ScreenSide.Right:
                        velocity = new Vector3((Shared.CalculateVelocityFromAngle(m_gunAngle).X * -velocityMagnitude * m_firingSpeed), 0, 0);
                        // The right side also subtracts a crosshair width: center X 1260, screen
                        // center 640 and width 64 give 556.
                        distance = this.Center_Polar.X - Shared.mBounds2D_Screen.Center.X - m_crosshairAnimation.Dimensions_Scaled.Width;
                        if (IsSupercharged)
                        {
                            distance *= 2;
                        }
                        if(mBulletManager_Center.Fire(velocity, 1, new Vector3(-45, 0, 0), 0, 0, distance, usePersistTime))
                        {
                            m_LastBlasterFired = Shared.mGameTime.TotalGameTime;
                            DecrementCannonCharge(40);
                            packetArgs[0] = new Vector3(-45, 0, 0);     //store the bullet position
                            packetArgs[1] = velocity;                   //store the bullet velocity
                            packetArgs[2] = distance;                   //store the bullet travel distance

                            if (SignedInGamer != null)
                            {
                                Game1.mVariables.mRumbleManager.Add(SignedInGamer.PlayerIndex, new Vector2(0, 1), Rumble.Interval.Milliseconds, 130, Rumble.OrderType.asynchronous);
                            }
                            Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                            SendFireBlasterMessage(Game1.mVariables.Paddle_Right, packetArgs);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Same gating and host or client routing as SendFireBulletMessage, but the message is sent
        /// in order rather than reliably.
        /// </summary>
        private void SendFireBlasterMessage(Paddle paddle, object[] args)
        {
            try
            {
                if (Game1.mNetworkHelper.NetworkSession != null && Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local &&
                    paddle.SignedInGamer != null)
                {
                    if (Game1.mNetworkHelper.NetworkSession.IsHost)
                    {
                        Game1.mNetworkHelper.ServerMessages.Add(NetworkMessage.MessageType.BlasterFired, SendDataOptions.InOrder, args);
                    }
                    else
                    {
                        Game1.mNetworkHelper.ClientMessages.Add(NetworkMessage.MessageType.BlasterFired, Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Id, SendDataOptions.InOrder, args);
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Replays a peer's blaster shot from [0] offset, [1] velocity, [2] distance, without the
        /// persist flag or the menu and energy checks, and still charges 40 energy locally.
        /// </summary>
        public void FireBlaster_Forced(Object[] packetArgs)
        {
            try
            {
                mBulletManager_Center.Fire((Vector3)packetArgs[1], 1, (Vector3)packetArgs[0], 0, 0, (float)packetArgs[2]);
                DecrementCannonCharge(40);
                switch (m_side)
                {
                    case Enums.ScreenSide.Left:
                        Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                        break;
                    case Enums.ScreenSide.Right:
                        Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]++;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #region Icon Box
        /// <summary>
        /// Start point of the icon box near the screen center: 90 below it, or 70 above it in the
        /// tutorial. The left box ends 50 pixels left of center and the right box starts 50 right
        /// of it. With center (640,360) and box width 300, left is (290,450) and right is
        /// (690,450).
        /// </summary>
        public Vector2 IconBox_OriginPosition
        {
            get
            {
                Int32 midScreenOffset = 50;
                Int32 iconBoxOffsetY = 90;
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                {
                    iconBoxOffsetY = -70;
                }
                Vector2 position = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y + iconBoxOffsetY);
                if (m_side == Enums.ScreenSide.Left)
                {
                    position.X -= (Screens.mPlayerIconBoxWidth + midScreenOffset);
                }
                else
                {
                    position.X += midScreenOffset;
                }
                return position;
            }
        }

        /// <summary>
        /// End point of the icon box, 10 pixels in from the safe area's left or right edge and 5
        /// down from its top.
        /// </summary>
        public Vector2 IconBox_TargetPosition
        {
            get
            {
                if (m_side == Enums.ScreenSide.Left)
                {
                    return new Vector2(Shared.mBounds2D_SafeArea.Left + 10, Shared.mBounds2D_SafeArea.Top + 5);
                }
                return new Vector2(Shared.mBounds2D_SafeArea.Right - 10 - Screens.mPlayerIconBoxWidth, Shared.mBounds2D_SafeArea.Top + 5);
            }
        }

        /// <summary>
        /// Puts the box at its start point; IconBox_ActiveAnimation then starts the slide.
        /// </summary>
        public void IconBox_InitializePosition()
        {
            m_IconBoxPosition = IconBox_OriginPosition;
        }

        public void IconBox_ActiveAnimation()
        {
            m_ActivateIconBoxAnimation = true;
        }

        /// <summary>
        /// Slides the box toward its corner at 650 pixels per second along the normalized
        /// direction. It snaps once within 15 pixels; at 60 frames per second a step is about 10.8
        /// pixels, so the threshold is reached before any overshoot. In the tutorial with no step
        /// chosen, arrival starts the Welcome step.
        /// </summary>
        public void IconBox_UpdateAnimation(TimeSpan elapsedTime)
        {
            if (m_ActivateIconBoxAnimation)
            {
                const Single IconBox_Speed = 650;
                Vector2 goalVelocity = Shared.CalculateVelocityToDestination(IconBox_TargetPosition, this.m_IconBoxPosition);
                goalVelocity.Normalize();
                Vector2 result; Vector2.Multiply(ref goalVelocity, IconBox_Speed, out result);
                Vector2.Multiply(ref result, (float)elapsedTime.TotalSeconds, out result);
                Vector2.Add(ref this.m_IconBoxPosition, ref result, out this.m_IconBoxPosition);
                if (Vector2.Distance(IconBox_TargetPosition, this.m_IconBoxPosition) <= 15)
                {
                    m_ActivateIconBoxAnimation = false;
                    this.m_IconBoxPosition = IconBox_TargetPosition;
                    if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial && Menus.mTutorialStep_SelectedItem == Enums.TutorialStep.None)
                    {
                        Menus.Tutorial_SetStep(Enums.TutorialStep.Welcome);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// CPU paddles and sessionless play are always ready. With a session, a human is ready only
        /// if they are a NetworkPlayer whose gamer reports ready; a human that is not a
        /// NetworkPlayer counts as not ready.
        /// </summary>
        public Boolean IsReady
        {
            get
            {
                if (m_player != null)
                {
                    if (Game1.mNetworkHelper.NetworkSession != null && !(m_player is NetworkPlayer && (m_player as NetworkPlayer).m_NetworkGamer.IsReady))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void AddPoints(Int32 points, Vector2 position)
        {
        }

        /// <summary>
        /// Loads this profile's stats from the save file in the storage container, opening the
        /// container on first use. Remote players and the tutorial skip loading, and a missing file
        /// leaves the stats unchanged. A parse error partway leaves the fields read so far assigned
        /// and is logged, and the stream is closed in finally.
        /// </summary>
        public void PlayerStats_Load()
        {
            FileStream stream = null;
            String stringPath = "";
            XmlDocument doc = new XmlDocument();
            // A null resolver stops XmlDocument from fetching external resources referenced by the
            // file.
            doc.XmlResolver = null;
            try
            {
                /* if this is not a local player, we don't need to load anything */
                if (m_player is NetworkPlayer && (m_player as NetworkPlayer).m_NetworkGamer.IsLocal == false)
                {
                    return;
                }
                //we should'nt load stats during the tutorial
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                {
                    return;
                }

                if (Variables.mStorageContainer == null)
                {
                    Variables.mStorageContainer = Variables.mStorageDevice.OpenContainer("InfernoBall");
                }
                stringPath = Path.Combine(Variables.mStorageContainer.Path, "savegame.sav");

                if (File.Exists(stringPath))
                {
                    stream = File.Open(stringPath, FileMode.OpenOrCreate, FileAccess.Read);

                    doc.Load(stream);
                    // The profile path is used as an XPath relative to the document element.
                    XmlNode statsNode = doc.DocumentElement.SelectSingleNode(PlayerStats_ProfilePath);
                    // Exactly ten children, the ten elements PlayerStats_Save writes, are
                    // required; any other shape resets all stats to zero.
                    if (statsNode != null && statsNode.ChildNodes.Count == 10)
                    {
                        m_Stats_Player[(int)Enums.PlayerStats.MatchesPlayed] = Int32.Parse(statsNode.SelectSingleNode("MatchesPlayed").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.MatchesWon] = Int32.Parse(statsNode.SelectSingleNode("MatchesWon").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.RoundsPlayed] = Int32.Parse(statsNode.SelectSingleNode("RoundsPlayed").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.RoundsWon] = Int32.Parse(statsNode.SelectSingleNode("RoundsWon").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.ShotsFired] = Int32.Parse(statsNode.SelectSingleNode("ShotsFired").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.ShotsHit] = Int32.Parse(statsNode.SelectSingleNode("ShotsHit").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.Deflections] = Int32.Parse(statsNode.SelectSingleNode("Deflections").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.Score] = Int32.Parse(statsNode.SelectSingleNode("Score").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.LongestRoundSurvived] = Int32.Parse(statsNode.SelectSingleNode("LongestRoundSurvived").InnerText);
                        m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon] = Int32.Parse(statsNode.SelectSingleNode("FastestRoundwon").InnerText);
                    }
                    else
                    {
                        m_Stats_Player = new Int32[(int)Enums.PlayerStats.Length];
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Saves this profile's stats. It reads the whole file, or starts from an empty Stats root
        /// if the file is empty or unreadable, then fills or creates the node at the profile path
        /// and rewrites the file. Remote players and the tutorial skip saving.
        /// </summary>
        public void PlayerStats_Save()
        {
            FileStream stream = null;
            String stringPath = "";
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                /* if this is not a local player, we don't need to load anything */
                if (m_player is NetworkPlayer && (m_player as NetworkPlayer).m_NetworkGamer.IsLocal == false)
                {
                    return;
                }
                //we can't save progress to the tutorial
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                {
                    return;
                }

                if (Variables.mStorageContainer == null)
                {
                    Variables.mStorageContainer = Variables.mStorageDevice.OpenContainer("InfernoBall");
                }
                stringPath = Path.Combine(Variables.mStorageContainer.Path, "savegame.sav");

                // OpenOrCreate creates an empty file when none exists; loading it then throws,
                // which the inner catch turns into a new root.
                stream = File.Open(stringPath, FileMode.OpenOrCreate, FileAccess.Read);
                try
                {
                    doc.Load(stream);
                }
                catch
                {
                    doc.LoadXml("<Stats/>");
                }
                // Closed before the rewrite below, which deletes and reopens the same path.
                stream.Close();

                XmlNode statsNode = doc.DocumentElement.SelectSingleNode(PlayerStats_ProfilePath);
                if (statsNode != null && statsNode.ChildNodes.Count == 10)
                {
                    statsNode.SelectSingleNode("MatchesPlayed").InnerText = m_Stats_Player[(int)Enums.PlayerStats.MatchesPlayed].ToString();
                    statsNode.SelectSingleNode("MatchesWon").InnerText = m_Stats_Player[(int)Enums.PlayerStats.MatchesWon].ToString();
                    statsNode.SelectSingleNode("RoundsPlayed").InnerText = m_Stats_Player[(int)Enums.PlayerStats.RoundsPlayed].ToString();
                    statsNode.SelectSingleNode("RoundsWon").InnerText = m_Stats_Player[(int)Enums.PlayerStats.RoundsWon].ToString();
                    statsNode.SelectSingleNode("ShotsFired").InnerText = m_Stats_Player[(int)Enums.PlayerStats.ShotsFired].ToString();
                    statsNode.SelectSingleNode("ShotsHit").InnerText = m_Stats_Player[(int)Enums.PlayerStats.ShotsHit].ToString();
                    statsNode.SelectSingleNode("Deflections").InnerText = m_Stats_Player[(int)Enums.PlayerStats.Deflections].ToString();
                    statsNode.SelectSingleNode("Score").InnerText = m_Stats_Player[(int)Enums.PlayerStats.Score].ToString();
                    statsNode.SelectSingleNode("LongestRoundSurvived").InnerText = m_Stats_Player[(int)Enums.PlayerStats.LongestRoundSurvived].ToString();
                    statsNode.SelectSingleNode("FastestRoundwon").InnerText = m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon].ToString();
                }
                else
                {
                    // The node is missing or has the wrong shape, so the path is built and its
                    // contents replaced with the ten empty elements before filling them.
                    statsNode = AppendElementsRecursively(ref doc, PlayerStats_ProfilePath);
                    statsNode.InnerXml = "<MatchesPlayed/><MatchesWon/><RoundsPlayed/><RoundsWon/><ShotsFired/><ShotsHit/><Deflections/><Score/><LongestRoundSurvived/><FastestRoundwon/>";
                    statsNode.SelectSingleNode("MatchesPlayed").InnerText = m_Stats_Player[(int)Enums.PlayerStats.MatchesPlayed].ToString();
                    statsNode.SelectSingleNode("MatchesWon").InnerText = m_Stats_Player[(int)Enums.PlayerStats.MatchesWon].ToString();
                    statsNode.SelectSingleNode("RoundsPlayed").InnerText = m_Stats_Player[(int)Enums.PlayerStats.RoundsPlayed].ToString();
                    statsNode.SelectSingleNode("RoundsWon").InnerText = m_Stats_Player[(int)Enums.PlayerStats.RoundsWon].ToString();
                    statsNode.SelectSingleNode("ShotsFired").InnerText = m_Stats_Player[(int)Enums.PlayerStats.ShotsFired].ToString();
                    statsNode.SelectSingleNode("ShotsHit").InnerText = m_Stats_Player[(int)Enums.PlayerStats.ShotsHit].ToString();
                    statsNode.SelectSingleNode("Deflections").InnerText = m_Stats_Player[(int)Enums.PlayerStats.Deflections].ToString();
                    statsNode.SelectSingleNode("Score").InnerText = m_Stats_Player[(int)Enums.PlayerStats.Score].ToString();
                    statsNode.SelectSingleNode("LongestRoundSurvived").InnerText = m_Stats_Player[(int)Enums.PlayerStats.LongestRoundSurvived].ToString();
                    statsNode.SelectSingleNode("FastestRoundwon").InnerText = m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon].ToString();
                }

                // The file is written only if the profile node ends up with exactly ten children.
                if (doc.DocumentElement.SelectSingleNode(PlayerStats_ProfilePath).ChildNodes.Count == 10)
                {
                    // Deleting first means the reopened file starts empty, since OpenOrCreate
                    // alone would leave old bytes past the end of shorter new content.
                    File.Delete(stringPath);
                    stream = File.Open(stringPath, FileMode.OpenOrCreate);
                    doc.Save(stream);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Builds the gamer tag (or CPU), the selected main menu item and the difficulty joined by
        /// slashes, so stats are kept per player, mode and difficulty.
        /// </summary>
        public String PlayerStats_ProfilePath
        {
            get
            {
                return ((m_player != null) ? m_player.GamerTag : "CPU") + "/" + Menus.mMainMenu_SelectedItem.ToString() + "/" + Menus.mDifficulty_SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Updates round records after a round. Longest survived updates on any round longer than
        /// the stored value. Fastest win updates only when the other side was the one scored on,
        /// and a stored 0 counts as no record. For example, stored 45 and a 30 win store 30, place
        /// 45 in Ball.mRoundTime_PersonalBest and queue the record notice. Each record queues a
        /// 2000 ms notice that calls PlayRecordBang.
        /// </summary>
        public void PlayerStats_UpdateRoundTime(Int32 roundTime, Enums.ScreenSide scoreeSide)
        {
            try
            {
                //this is the longest round this player has survived as the scorer
                Boolean newLongestRound = false;
                if (roundTime > m_Stats_Player[(int)Enums.PlayerStats.LongestRoundSurvived])
                {
                    m_Stats_Player[(int)Enums.PlayerStats.LongestRoundSurvived] = roundTime;
                    newLongestRound = true;
                }
                if (scoreeSide != this.m_side)
                {
                    if (m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon] == 0 || roundTime < m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon])
                    {
                        // The old best is copied out before it is overwritten so the notice can
                        // show both values.
                        Ball.mRoundTime_PersonalBest = m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon];
                        m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon] = roundTime;
                        Game1.mQueueManager.AddSequential(Enums.GameQueueTarget.ShowNewRecord_FastestWin, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds, 2000, 1, PlayRecordBang, SignedInGamer, roundTime, Ball.mRoundTime_PersonalBest);
                    }
                }
                if (newLongestRound)
                {
                    Game1.mQueueManager.AddSequential(Enums.GameQueueTarget.ShowNewRecord_LongestRound, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds, 2000, 1, PlayRecordBang, SignedInGamer, roundTime);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// True when both borders match this side's color (blue for left, red for right). The
        /// explosion sequence turns both borders white, which ends it for both sides.
        /// </summary>
        public Boolean IsSupercharged
        {
            get
            {
                if (m_side == Enums.ScreenSide.Left)
                {
                    if (Game1.mVariables.mBorderColor_Top == Color.Blue && Game1.mVariables.mBorderColor_Bottom == Color.Blue)
                    {
                        return true;
                    }
                }
                else if (m_side == Enums.ScreenSide.Right)
                {
                    if (Game1.mVariables.mBorderColor_Top == Color.Red && Game1.mVariables.mBorderColor_Bottom == Color.Red)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Callback handed to the record-notice queue entries in PlayerStats_UpdateRoundTime.
        /// </summary>
        public void PlayRecordBang()
        {
            try
            {
                Sounds.mCannonClip.Play(.1f, -.5f, 0);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Walks a slash-separated path from the document element, descending into an existing
        /// child or creating and appending a missing one, and returns the deepest node. Empty
        /// segments from leading or doubled slashes are skipped. For example, on a bare Stats root,
        /// "A/B/C" creates Stats/A/B/C and returns C. If an exception is logged partway, the node
        /// reached so far is returned.
        /// </summary>
        public static XmlNode AppendElementsRecursively(ref XmlDocument doc, string path)
        {
            XmlNode parentNode = doc.DocumentElement;

            try
            {
                string[] nodes = path.Split('/');
                XmlElement updateNode = null;

                foreach (string s in nodes)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        // Each segment is evaluated as an XPath relative to the current node, so
                        // the first matching child is used.
                        if ((parentNode.SelectSingleNode(s) != null))
                        {
                            parentNode = parentNode.SelectSingleNode(s);
                        }
                        else
                        {
                            updateNode = doc.CreateElement(s);
                            parentNode.AppendChild(updateNode);
                            parentNode = updateNode;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return parentNode;
        }
    }
}
