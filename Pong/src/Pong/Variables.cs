/*
 * Holds the game-wide state that other code reads and writes, split into static fields and fields
 * on one instance owned by Game1. The constructor registers the bloom component, works out the
 * sprite bounds from the safe area, and creates the credits timer and the new-record animations.
 * LoadContent must run after that, because it loads content into those same animations and builds
 * the particle emitters and fonts from Shared.Content. PlayerBase and its network and local
 * subclasses wrap a gamer: each starts an asynchronous profile fetch, and its Paddle property maps
 * a screen side to one of the two paddles stored here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedCode;
using SharedCode.Texture2DEffects;
using ImageRectangles;
using FontShared;
using EZFX.EZFX2D;
using Pong.ObjectTemplates;

namespace Pong
{
    // This class should hold all variables that are to be shared throughout the game
    public class Variables
    {
        #region Game Control Variables
        public static Controllers mControllers = new Controllers();
        public static Controllers mControllers2 = new Controllers();
        public static string mErrorMessage = "";
        public static string mTrialMessage = "";
        /// <summary>
        /// While true, QueueManager.Update returns at once, so no event timers advance.
        /// </summary>
        public static bool mPaused = false;
        public static bool mShowPauseMenu = false;
        public static bool mShowJoining = false;
        public static bool mShowLoading = false;
        public static bool mShowExitPrompt = false;
        public static int mLastBeepedSecond = 0;
        /// <summary>
        /// Set by the constructor. QueueManager calls Round_QueueCountdown and Match_End through
        /// this reference.
        /// </summary>
        public Game1 mGame = null;
        public GraphicsDeviceManager graphics;
        /// <summary>
        /// PlayerBase.Paddle returns one of these two by screen side.
        /// </summary>
        public Paddle Paddle_Left = new Paddle(Enums.ScreenSide.Left, SpriteTemplates.PaddleSettings_Left);
        public Paddle Paddle_Right = new Paddle(Enums.ScreenSide.Right, SpriteTemplates.PaddleSettings_Right);
        public SpriteFont spriteFont_Arial;
        public Texture2D controls;
        public BloomComponent mBloom;
        public Refraction mRefraction = new Refraction();
        public NormalMapping mNormalMapping = new NormalMapping();
        public Camera mCamera;
        public float mBallScale = 0.8f;
        public Vector2 barScale = new Vector2(1.0f);
        public string mainMessage = "";
        public TimeSpan clearMessage = new TimeSpan();
        public Enums.GameState mGameState = Enums.GameState.Splash;
        public TextSpriteManager mTextSpriteManager;
        /// <summary>
        /// QueueManager.Update moves this forward by the length of each pause, as it does with
        /// active event timers.
        /// </summary>
        public TimeSpan mRoundTime;
        public KeyboardState lastState;
        public static IAsyncResult mResult_SessionSearch = null;
        public static IAsyncResult mResult_StorageDevice = null;
        public static bool mStorageDevice_LoadRequested = false;
        public static StorageDevice mStorageDevice = null;
        public static StorageContainer mStorageContainer = null;
        public static PlayerIndex mStorageDevice_PlayerIndex = PlayerIndex.One;
        public PegManager mPegManager;
        public int mRoundCountdown_Milliseconds = 0;
        public TimeSpan mRoundCountdown_Started = new TimeSpan(0);
        /// <summary>
        /// A nonzero value marks the game time a pause began. QueueManager.Update applies the gap
        /// and then sets this back to zero.
        /// </summary>
        public TimeSpan mPauseTime = TimeSpan.Zero;
        public BallManager mBallManager;
        public static int mBounceHit = 0;
        /// <summary>
        /// QueueManager compares each paddle's goals with this value to decide whether a match is
        /// over.
        /// </summary>
        public static int mGoalsPerRound = 5;
        public SharedCode.RumbleManager mRumbleManager = new SharedCode.RumbleManager(30);

        public static bool mSearching = false;
        public static NetworkSessionProperties mSearchProperties = null;

        public int mBouncesThisRound = 0;
        #endregion

        #region Animation Variables
        public static Animation mNewRecordAnimation_Left;
        public static Animation mNewRecordAnimation_Right;

        public ParticleEmitter2D mMenuEffect1;
        public ParticleEmitter2D mMenuEffect2;
        #endregion

        #region Font Variables
        public Fonts.Felix_Titling_48 mFont_Felix_Titling_48;
        public Fonts.Digital_Readout_CondUpright_24 mFont_Digital_Readout_CondUpright_24;
        public Fonts.Lucida_Console_20 mFont_Lucida_Console_20;
        public static Timer mTimer_UpdateCreditsScroll;
        #endregion

        /// <summary>
        /// Maps the chosen difficulty to a ball speed, rising from Easy to Insane. Any value
        /// outside these four cases falls back to 15.
        /// </summary>
        public static float BallSpeed
        {
            get
            {
                switch (Menus.mDifficulty_SelectedItem)
                {
                    case Enums.Difficulty.Easy:
                        return 9;
                    case Enums.Difficulty.Normal:
                        return 14;
                    case Enums.Difficulty.Hard:
                        return 17;
                    case Enums.Difficulty.Insane:
                        return 22;
                }

                return 15f;
            }
        }
        /// <summary>
        /// This multiplier also rises with difficulty. Any value outside the four cases gets 1.
        /// </summary>
        public static float DifficultyAdjustment
        {
            get
            {
                switch (Menus.mDifficulty_SelectedItem)
                {
                    case Enums.Difficulty.Easy:
                        return 0.8f;
                    case Enums.Difficulty.Normal:
                        return 1.25f;
                    case Enums.Difficulty.Hard:
                        return 1.45f;
                    case Enums.Difficulty.Insane:
                        return 1.7f;
                }

                return 1f;
            }
        }

        public Rectangle mSpriteBounds = new Rectangle();

        public Color mBorderColor_Top = Color.White;
        public Color mBorderColor_Bottom = Color.White;


        /// <summary>
        /// Must run before LoadContent, because LoadContent uses the animations created here. Any
        /// exception is logged, and the fields set after the failing step keep their defaults.
        /// </summary>
        public Variables(Game1 game)
        {
            try
            {
                mBloom = new BloomComponent(game);
                // Adding the bloom object to game.Components lets the framework update and draw it
                // with the game's other components.
                game.Components.Add(mBloom);

                mGame = game;

                // The safe area is inset by 20 on every side and then shifted down by 40 more. The
                // net result is X+20, Y+60, Width-40 and Height-40. The extra 40 moves the
                // rectangle down without shortening it.
                int indent = 20;
                mSpriteBounds = Shared.mBounds2D_SafeArea;
                mSpriteBounds.X = mSpriteBounds.X + indent;
                mSpriteBounds.Y = mSpriteBounds.Y + indent;
                mSpriteBounds.Width = mSpriteBounds.Width - (indent * 2);
                mSpriteBounds.Height = mSpriteBounds.Height - (indent * 2);
                mSpriteBounds.Y = mSpriteBounds.Y + 40;

                mTextSpriteManager = new TextSpriteManager(50);

                // Each time this timer ends, the credits scroll offset grows by one.
                mTimer_UpdateCreditsScroll = new Timer(true);
                mTimer_UpdateCreditsScroll.TimerEnded += mTimer_UpdateCreditsScroll_TimerEnded;

                // These are static, so building another Variables replaces the animations for all
                // code.
                mNewRecordAnimation_Left = new Animation(AnimationTemplates.NewRecord);
                mNewRecordAnimation_Right = new Animation(AnimationTemplates.NewRecord);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        void mTimer_UpdateCreditsScroll_TimerEnded(Timer sender)
        {
            Menus.mCreditsYPosition_Offset++;
        }

        /// <summary>
        /// Depends on Shared.Content and Shared.mSpriteBatch already existing. The fonts receive
        /// the sprite batch by ref.
        /// </summary>
        public void LoadContent()
        {
            try
            {
                mMenuEffect1 = new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\MenuEffect2"), 15, Shared.Content);
                mMenuEffect2 = new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\SpinningSpots"), 20, Shared.Content);
                mFont_Felix_Titling_48 = new Fonts.Felix_Titling_48(Shared.Content.Load<Texture2D>(".\\Textures\\Font_FT48"), ref Shared.mSpriteBatch, null);
                mFont_Digital_Readout_CondUpright_24 = new Fonts.Digital_Readout_CondUpright_24(Shared.Content.Load<Texture2D>(".\\Textures\\Font_DRCU24"), ref Shared.mSpriteBatch, null);
                mFont_Lucida_Console_20 = new Fonts.Lucida_Console_20(Shared.Content.Load<Texture2D>(".\\Textures\\Font_LC20"), ref Shared.mSpriteBatch, null);

                mNewRecordAnimation_Left.LoadContent(Shared.Content);
                mNewRecordAnimation_Right.LoadContent(Shared.Content);

                // The animations are reset after their content loads, so each starts from its
                // initial state.
                mNewRecordAnimation_Left.Reset();
                mNewRecordAnimation_Right.Reset();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void CreateSprites()
        {
            try
            {
                // Builds the ball manager from the shared ball settings. Until this runs,
                // mBallManager is null.
                mBallManager = new BallManager(5, SpriteTemplates.BallSettings);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }

    /// <summary>
    /// Common player data: a controller, a gamer tag, and profile results that arrive from an
    /// asynchronous fetch.
    /// </summary>
    public class PlayerBase
    {
        public ControllerState m_ControllerState;

        public Microsoft.Xna.Framework.GamerServices.GamerProfile m_gamerProfile;
        public Texture2D m_gamerPicture;

        /// <summary>
        /// Falls back to the CPU icon until a profile picture has arrived, or when none ever does.
        /// </summary>
        public Texture2D Picture
        {
            get
            {
                if (m_gamerPicture != null)
                    return m_gamerPicture;

                return Textures.mCPUIcon;
            }
        }

        public bool m_IsPlaying;

        public Enums.ScreenSide m_side;

        /// <summary>
        /// Left and Right map to the two paddles in Game1.mVariables. Any other side gives null.
        /// </summary>
        public Paddle Paddle
        {
            get
            {
                if (m_side == Enums.ScreenSide.Left)
                    return Game1.mVariables.Paddle_Left;
                else if (m_side == Enums.ScreenSide.Right)
                    return Game1.mVariables.Paddle_Right;

                return null;
            }
        }

        public string m_GamerTag = "";
        /// <summary>
        /// The base value is whatever endGetProfile stored. The subclasses override this to read
        /// the tag straight from their gamer object.
        /// </summary>
        public virtual string GamerTag
        {
            get
            {
                return m_GamerTag;
            }
        }

        public void SetPlayerIndex(PlayerIndex index)
        {
            m_ControllerState = new ControllerState(index);
        }

        /// <summary>
        /// Callback for BeginGetProfile. AsyncState must be the Gamer whose fetch was started. Any
        /// exception is swallowed, leaving the tag and picture as they were, so Picture keeps
        /// falling back to the CPU icon.
        /// </summary>
        public void endGetProfile(IAsyncResult result)
        {
            try
            {
                m_GamerTag = (result.AsyncState as Microsoft.Xna.Framework.GamerServices.Gamer).Gamertag;
                m_gamerProfile = (result.AsyncState as Microsoft.Xna.Framework.GamerServices.Gamer).EndGetProfile(result);

                m_gamerPicture = m_gamerProfile.GamerPicture;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Wraps a network gamer. The profile fetch starts from the constructor.
    /// </summary>
    public class NetworkPlayer : PlayerBase
    {
        public NetworkPlayer(Microsoft.Xna.Framework.Net.NetworkGamer gamer)
        {
            try
            {
                // A local gamer takes its controller from its signed-in player index and its side
                // from the LocalPlayer stored in the signed-in gamer's Tag. A remote gamer gets a
                // default ControllerState.
                if (gamer.IsLocal)
                {
                    m_ControllerState = new ControllerState((gamer as LocalNetworkGamer).SignedInGamer.PlayerIndex);
                    m_side = (((LocalNetworkGamer)gamer).SignedInGamer.Tag as LocalPlayer).m_side;
                }
                else
                    m_ControllerState = new ControllerState();


                // If the local branch above throws, this field is never assigned and LoadProfile
                // is not called, because the catch skips both steps.
                m_NetworkGamer = gamer;
                LoadProfile();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public Microsoft.Xna.Framework.Net.NetworkGamer m_NetworkGamer;
        public override string GamerTag
        {
            get
            {
                return m_NetworkGamer.Gamertag;
            }
        }

        /// <summary>
        /// Starts the asynchronous profile fetch. The gamer is passed as the state object, which is
        /// what endGetProfile expects.
        /// </summary>
        public void LoadProfile()
        {
            try
            {
                m_NetworkGamer.BeginGetProfile(new AsyncCallback(endGetProfile), m_NetworkGamer);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }

    /// <summary>
    /// Wraps a signed-in gamer on this console. The controller and the profile fetch are set up
    /// from that gamer.
    /// </summary>
    public class LocalPlayer : PlayerBase
    {
        public LocalPlayer(Microsoft.Xna.Framework.GamerServices.SignedInGamer gamer)
        {
            try
            {
                m_ControllerState = new ControllerState(gamer.PlayerIndex);
                m_SignedInGamer = gamer;
                LoadProfile();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public Microsoft.Xna.Framework.GamerServices.SignedInGamer m_SignedInGamer;
        public override string GamerTag
        {
            get
            {
                return m_SignedInGamer.Gamertag;
            }
        }

        /// <summary>
        /// Read live from the signed-in gamer, not from a stored copy.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get
            {
                return m_SignedInGamer.PlayerIndex;
            }
        }

        public void LoadProfile()
        {
            try
            {
                m_SignedInGamer.BeginGetProfile(new AsyncCallback(endGetProfile), m_SignedInGamer);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
