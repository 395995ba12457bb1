/*
 * Runs a two-player paddle game on the XNA Game loop: the constructor sets shared bounds, camera
 * and projection, LoadContent loads assets, and Update and Draw run once per frame. Update has
 * three paths. While a modal message is set, only that box's buttons are read. With no network
 * session, menus, the session search and storage selection are driven. With a session,
 * NetworkHelper brackets gameplay input. Sessions are created, joined, searched and torn down
 * here, and their events assign paddles and start rounds. Most state lives in static fields of
 * Game1, Variables, Menus and Shared, so the order of calls within a frame matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using System.IO;
using SharedCode;

namespace Pong
{

    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Used both for Shared.Bounds_Set and the preferred back buffer size, so the drawing
        /// bounds and the back buffer are both 1024 by 768.
        /// </summary>
        private const int FixedDrawingWidth = 1024;
        private const int FixedDrawingHeight = 768;
        private const int Schema = 1;

        /// <summary>
        /// Cue names passed to Sound_StartMusic, which fetches them from the sound bank with
        /// GetCue.
        /// </summary>
        private const string mMusic_MenuSong1 = "Menu Song 1";
        private const string mMusic_LobbySong = "Lobby Drums";
        
        /// <summary>
        /// Static so that the static Draw_MenuCaption and the other classes can reach the same
        /// instance; it is assigned in the constructor and read by nearly every method here.
        /// </summary>
        public static Variables mVariables;
        /// <summary>
        /// Whether its NetworkSession is null is the main switch in Update between menu handling
        /// and in-session handling.
        /// </summary>
        public static NetworkHelper mNetworkHelper = new NetworkHelper();
        /// <summary>
        /// Holds timed entries keyed by GameQueueTarget; Update and HandleInput_AllControllers skip
        /// button handling while a HaltButtonInput entry exists, and Draw reads the gamertag
        /// argument of the ShowGamerJoined and ShowGamerLeft entries.
        /// </summary>
        public static QueueManager mQueueManager = new QueueManager(30);
        /// <summary>
        /// Passed with Shared.Interval.Milliseconds when a message box is dismissed, so the
        /// HaltButtonInput entry added then is built from 200.
        /// </summary>
        public static int mIntInputDelay = 200;
        /// <summary>
        /// Set by Round_Start to the total game time at which the ball was spawned.
        /// </summary>
        public static TimeSpan mRoundStartTime = TimeSpan.Zero;
        
        /// <summary>
        /// Bounds_Set must come before the orthographic projection, which reads mBounds2D_Screen.
        /// The whole body is in one try, so a failure is logged and the game continues with
        /// whatever was set up before the exception.
        /// </summary>
        public Game1()
        {
            try
            {
                Shared.Bounds_Set(FixedDrawingWidth, FixedDrawingHeight);
                Shared.mCollisionManager = new CollisionManager();

                #region Camera and Projection
                float fieldOfView = (float)Math.PI / 4;// 45 degree field of view
                // 800 / 600 is about 1.333, the same ratio as the 1024 by 768 back buffer, so the
                // perspective projection is not stretched.
                float aspectRatio = (float)800 / (float)600;
                // The camera sits at z = 1000, so objects near the origin lie about 1000 units
                // away, inside the 10 to 10000 range between these two planes.
                float nearPlane = 10;
                float farPlane = 10000; 
                
                Shared.mCamera = new Camera(fieldOfView, aspectRatio, nearPlane, farPlane);
                Shared.mCamera.ViewPosition = new Vector3(0, 0, 1000);

                // Copied into Shared once here; later changes to the camera are not reflected in
                // these matrices unless they are copied again.
                Shared.MatProj = Shared.mCamera.Projection;
                Shared.MatView = Shared.mCamera.View;

                // Built from the screen bounds set on the first line of the try block, with the
                // same near and far planes as the perspective camera.
                Shared.MatProj_Orthographic = Matrix.CreateOrthographic(Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height, nearPlane, farPlane);
                #endregion Camera and Projection

                mVariables = new Variables(this);

                // In XNA the GraphicsDeviceManager has to be created in the Game constructor so
                // the device exists by the time Initialize and LoadContent run.
                mVariables.graphics = new GraphicsDeviceManager(this);
                Content.RootDirectory = "Content";

                // Gamer services must be running for Gamer.SignedInGamers, Guide and
                // NetworkSession, all of which this class uses from the first Update on.
                Components.Add(new GamerServicesComponent(this));

                mVariables.graphics.PreferredBackBufferWidth = FixedDrawingWidth;
                mVariables.graphics.PreferredBackBufferHeight = FixedDrawingHeight;

                Shared.mGame = this;
                Shared.mZTranslation = 75;

                Window.Title = "Pong Solitare";
              
                mVariables.mPegManager = new PegManager(30, SpriteTemplates.PegSettings); 

                mVariables.CreateSprites();
                // These events are static, so the handlers fire for sign-in changes and accepted
                // invites in any game state, including during a match.
                NetworkSession.InviteAccepted += NetworkSession_InviteAccepted;
                SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
                SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

                mVariables.mBloom.Enabled = false;
            }
            catch (Exception ex)
            {
                // Each method here uses this same pattern: an exception is logged through
                // Error.Write_Ex and the rest of the method is skipped.
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Unlinks any paddle bound to the leaving gamer's LocalPlayer, then quits the game if no
        /// local players remain flagged as playing and the leaving gamer's tag, LocalPlayer or
        /// NetworkPlayer, was flagged as playing.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            try
            {
                if (mVariables.Paddle_Left.m_player == e.Gamer.Tag as LocalPlayer) { mVariables.Paddle_Left.m_player = null; }
                if (mVariables.Paddle_Right.m_player == e.Gamer.Tag as LocalPlayer) { mVariables.Paddle_Right.m_player = null; }

                // QuitGame is reached only when the count is zero; if another local player is
                // still flagged as playing, the session is left running.
                if (CountLocalPlayersPlaying() < 1)
                {
                    if (e.Gamer.Tag is NetworkPlayer && (e.Gamer.Tag as NetworkPlayer).m_IsPlaying)
                    {
                        QuitGame();
                    }
                    else if (e.Gamer.Tag is LocalPlayer && (e.Gamer.Tag as LocalPlayer).m_IsPlaying)
                    {
                        QuitGame();
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Every newly signed-in gamer gets a fresh LocalPlayer tag, which ListLocalPlayersPlaying,
        /// CountProfilesForSide and the menu loop in Update read by casting Tag.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            try
            {
                e.Gamer.Tag = new LocalPlayer(e.Gamer);
                // Drop-in for local play: with a Local session already playing and fewer than the
                // 2 gamers the session was created for, the new gamer is flagged as playing and
                // added at once.
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Local && mNetworkHelper.NetworkSession != null && mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing
                    && mNetworkHelper.NetworkSession.AllGamers.Count < 2)
                {
                    (e.Gamer.Tag as LocalPlayer).m_IsPlaying = true;
                    mNetworkHelper.NetworkSession.AddLocalGamer(e.Gamer);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }


        /// <summary>
        /// Trial mode only sets a message. Otherwise any current game is torn down first, then the
        /// invited session is joined and set up like a joined session from the menu.
        /// </summary>
        void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            try
            {
                if (Guide.IsTrialMode)
                {
                    Variables.mErrorMessage = "Not available in Trial mode.";
                }
                else
                {
                    // QuitGame disposes any session, saves stats and calls
                    // ResetLocalPlayersPlaying before the player count below is read.
                    QuitGame();

                    if (CountLocalPlayersPlaying() > 0)
                    {
                        Variables.mErrorMessage = "There are too many local players to join this game.\nSwitch the second player to \"Not Playing\" on the side selection screen and try again.";
                    }
                    else
                    {
                        Variables.mShowJoining = true;
                        NetworkSession_AbortSearch();

                        // The argument is the maximum number of local gamers, so only one profile
                        // from this console joins the invited session.
                        mNetworkHelper.NetworkSession = NetworkSession.JoinInvited(1);
                        // Sessions are created with AllowJoinInProgress, so a join can land in a
                        // game already in the Playing state; IsJoiningMachine records that case.
                        if (mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                        {
                            mNetworkHelper.IsJoiningMachine = true;
                        }
                        Variables.mPaused = false;
                        Variables.mShowPauseMenu = false;
                        // Switching the selection to XboxLive makes later code, such as QuitGame,
                        // treat this as a networked game and return to NetworkMenu.
                        Menus.mMainMenu_SelectedItem = Enums.MainMenu.XboxLive;
                        // Must follow the assignment above, because it subscribes to events on
                        // whatever instance NetworkSession currently holds.
                        NetworkSession_HookEvents();
         
                        //Change Music
                        Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                        Sound_StartMusic(mMusic_LobbySong);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                // Clearing the flag stops the joining overlay from staying on screen after a
                // failed join.
                Variables.mShowJoining = false;
            }
        }

        /// <summary>
        /// Goals are zeroed before base.Initialize, which in XNA calls LoadContent, so the paddles
        /// start from 0 before their content and players are reset.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                mVariables.Paddle_Left.m_goals = 0;
                mVariables.Paddle_Right.m_goals = 0;

                base.Initialize();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Order matters: the sprite batch exists before anything draws, Sound.Initialize loads the
        /// audio engine before Sounds.LoadContent and before Sound_StartMusic uses the sound bank,
        /// and each paddle loads content before ResetPlayer runs on it.
        /// </summary>
        protected override void LoadContent()
        {
            try
            {

                Shared.mSpriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(GraphicsDevice);
                // Loads the XACT global settings file from the content folder.
                Sound.Initialize("Content\\Audio\\pong.xgs");
                Sounds.LoadContent();
                Debugging.LoadContent(Shared.Content);

                mVariables.spriteFont_Arial = Content.Load<SpriteFont>("Arial");

                mVariables.Paddle_Left.LoadContent();
                mVariables.Paddle_Right.LoadContent();
                mVariables.mBallManager.LoadContent();
                mVariables.LoadContent();

                mVariables.Paddle_Left.ResetPlayer();
                mVariables.Paddle_Right.ResetPlayer();

                Textures.LoadContent();

                mVariables.mRefraction.LoadContent();
                mVariables.mNormalMapping.LoadContent();
                mVariables.controls = Content.Load<Texture2D>("Textures\\Controls");

                // Shown until InitializeMatch clears it to an empty string.
                mVariables.mainMessage = "Press Enter to Begin";

                mVariables.mPegManager.LoadContent();

                // No music cue exists yet, so Sound_StartMusic creates and plays the menu song.
                Sound_StartMusic(mMusic_MenuSong1);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            try
            {
                // Stored first so that every queue entry added during this frame is stamped with
                // the current TotalGameTime.
                Shared.mGameTime = gameTime;

                // Modal message mode: while an error or trial message is set, menu and session
                // input is not read at all; only mControllers2 is checked for the keys that close
                // the box. The scene update further down still runs.
                if (!string.IsNullOrEmpty(Variables.mErrorMessage) || !string.IsNullOrEmpty(Variables.mTrialMessage))
                {
                    // Controller state is read at the start and equalized at the end, the same
                    // bracket used for each controller set in this class.
                    Variables.mControllers2.SetState();
                    foreach (KeyValuePair<PlayerIndex, ControllerState> pair in Variables.mControllers2.mKeyValuePairs)
                    {
                        // Each dismissal adds a HaltButtonInput entry; because
                        // HandleInput_AllControllers checks the same entry, the press that closed
                        // the box is not taken as menu input until the entry ends.
                        if (!mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput))
                        {
                            // The error message is checked first, so when both messages are set,
                            // the trial message waits until the error box is closed.
                            if (!string.IsNullOrEmpty(Variables.mErrorMessage))
                            {
                                if (pair.Value.IsButtonPressed(Buttons.A))
                                {
                                    Variables.mErrorMessage = "";
                                    mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds,
                                        mIntInputDelay, 1);
                                }
                            }
                            else if (!string.IsNullOrEmpty(Variables.mTrialMessage))
                            {
                                // Guide calls throw while the Guide is already open, so the
                                // marketplace is only requested when it is hidden.
                                if (pair.Value.IsButtonPressed(Buttons.A) && !Guide.IsVisible)
                                {
                                    // The marketplace is opened for the profile on the pad that
                                    // pressed A; if that pad has no Live-enabled profile, the
                                    // trial box is swapped for an error box, which the error
                                    // branch handles from the next frame.
                                    SignedInGamer sig = GetSignedInGamerForPlayerIndex(pair.Key);
                                    if (sig != null && sig.IsSignedInToLive)
                                    {
                                        Variables.mTrialMessage = "";
                                        Guide.ShowMarketplace(sig.PlayerIndex);
                                        mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds,
                                                mIntInputDelay, 1);
                                    }
                                    else
                                    {
                                        Variables.mErrorMessage = "You must be signed in to an XBOX Live enabled profile to access the marketplace.";
                                        Variables.mTrialMessage = "";
                                        mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds,
                                            mIntInputDelay, 1);
                                    }
                                }
                                else if (pair.Value.IsButtonPressed(Buttons.B))
                                {
                                    Variables.mTrialMessage = "";
                                    mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds,
                                                mIntInputDelay, 1);
                                }
                            }
                        }
                    }
                    Variables.mControllers2.EqualizeStates();
                }
                else
                {
                    
                    // A session that shows no remote gamers while the matchmaking menu is open is
                    // treated as a failed join: KillSearch disposes it, a new search starts and
                    // the menu music returns. Because KillSearch sets the session to null, this
                    // runs once.
                    if (mNetworkHelper.NetworkSession != null && mVariables.mGameState == Enums.GameState.MatchmakingMenu &&
                        mNetworkHelper.NetworkSession.RemoteGamers.Count == 0 )
                    {
                        Variables.mErrorMessage = "An error occurred while attempting to join this session.\nThe session may have ended or the host may have lost connection.";
                        NetworkSession_KillSearch();
                        NetworkSession_SearchAvailable();

                        Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                        Sound_StartMusic(mMusic_MenuSong1);
                    }

                    // No session: advance any pending search, then drive the menus from each
                    // signed-in profile and from all controllers.
                    if (mNetworkHelper.NetworkSession == null)
                    {
                        NetworkSession_UpdateSearch(gameTime);

                        // While the Guide is open, menu input is skipped entirely for this frame.
                        if (!Guide.IsVisible)
                        {
                            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                            {
                                // Relies on every signed-in gamer carrying a LocalPlayer tag; a
                                // gamer with no tag or another type gives null here, the next line
                                // throws, and the rest of this frame's Update is skipped by the
                                // outer catch.
                                LocalPlayer player = gamer.Tag as LocalPlayer;
                                player.m_ControllerState.SetState_Current();

                                switch (mVariables.mGameState)
                                {
                                    case Enums.GameState.Splash:
                                        {
                                            if (!mQueueManager.QueueExists(Enums.GameQueueTarget.SplashToCopyright))
                                            {
                                                mQueueManager.Add(Enums.GameQueueTarget.SplashToCopyright, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 5, 1);
                                            }

                                            break;
                                        }
                                    case Enums.GameState.Copyright:
                                        {
                                            if (!mQueueManager.QueueExists(Enums.GameQueueTarget.CopyrightToMainMenu))
                                            {
                                                mQueueManager.Add(Enums.GameQueueTarget.CopyrightToMainMenu, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 5, 1);
                                            }

                                            break;
                                        }
                                    case Enums.GameState.SidesMenu:
                                        {
                                            // The sides menu is read per profile, so each player
                                            // picks a side with their own controller state.
                                            Menus.HandleInput_SideMenu(player, this);
                                            break;
                                        }
                                    case Enums.GameState.Initialize:
                                        {
                                            break;
                                        }
                                }
                                player.m_ControllerState.EqualizeStates();
                            }
                            // Called once per frame after the per-profile loop, for menus that are
                            // read from every connected controller and not per profile.
                            HandleInput_AllControllers();
                        }
                    }
                    else
                    {
                        // Session mode: NetworkHelper's Update_Begin and Update_End bracket all
                        // in-session input handling for this frame.
                        mNetworkHelper.Update_Begin(gameTime, this);

                        // Opening the Guide during a playing Local session pauses it and records
                        // when; networked sessions keep running while the Guide is open.
                        if (Guide.IsVisible)
                        {
                            if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Local && !Variables.mPaused &&
                                    mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                            {
                                Variables.mShowPauseMenu = true;
                                Variables.mPaused = true;
                                mVariables.mPauseTime = Shared.mGameTime.TotalGameTime;
                            }
                        }
                        else
                        {
                            // Each local gamer in the session carries a NetworkPlayer tag, set in
                            // NetworkSession_GamerJoined; only the GamePlay state reads their
                            // input, and RoundOver takes none.
                            foreach (NetworkGamer gamer in mNetworkHelper.NetworkSession.LocalGamers)
                            {
                                NetworkPlayer player = gamer.Tag as NetworkPlayer;

                                switch (mVariables.mGameState)
                                {
                                        
                                    case Enums.GameState.GamePlay:
                                        Menus.HandleInput_GamePlay(player, gamer, this);
                                        break;
                                    case Enums.GameState.RoundOver:
                                        break;
                                }
                            }
                            HandleInput_AllControllers();
                        }
                        mNetworkHelper.Update_End();
                    }
                }
                #region Update Scene
                // Simulation runs only when not paused, joining or loading, and only in GamePlay
                // or RoundOver. Paddles move before CollisionManager.Update, so collisions are
                // tested against this frame's positions.
                if (!Variables.mPaused && !Variables.mShowJoining && !Variables.mShowLoading)
                {
                    if (mVariables.mGameState == Enums.GameState.GamePlay || mVariables.mGameState == Enums.GameState.RoundOver)
                    {
                        mVariables.Paddle_Left.Update(gameTime.ElapsedGameTime);
                        mVariables.Paddle_Right.Update(gameTime.ElapsedGameTime);

                        Shared.mCollisionManager.Update();

                        if ( Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                        {
                            Menus.Update_TutorialScrollingText(); 
                        }
                    }
                }
                #endregion

                // Screens and the steps after it run every frame, whichever input path was taken
                // above.
                Screens.Update(gameTime);

                if (mNetworkHelper.NetworkSession != null)
                {
                    // XNA sessions must be updated each frame to send and receive data; session
                    // events such as GamerJoined and GameStarted are raised during this call.
                    mNetworkHelper.NetworkSession.Update();
                }

                mQueueManager.Update(this, gameTime);
                mVariables.mRumbleManager.Update(gameTime);
                Sound.Update();

                mVariables.mTextSpriteManager.Update(gameTime.ElapsedGameTime, gameTime);

                Shared.FrameRate_Update(gameTime);

                // Compares the enum's underlying integers, so any state declared at or after
                // MainMenu polls the storage device, and the earlier states do not.
                if ((int)mVariables.mGameState >= (int)Enums.GameState.MainMenu) { StorageDevice_Update(); }

                base.Update(gameTime);

            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            // Outside the try, so it runs even on frames where the body threw.
            Debugging.UpdateExceptions();
        }

        /// <summary>
        /// Reads Variables.mControllers keyed by PlayerIndex instead of signed-in profiles. The
        /// menu switch runs only without a session; local drop-in and the sign-in shortcut are
        /// checked for each pad; credits scrolling runs even while button input is halted.
        /// </summary>
        private void HandleInput_AllControllers()
        {
            try
            {
                Variables.mControllers.SetState();

                // While a HaltButtonInput entry exists, no menu, drop-in or sign-in input is acted
                // on, but the credits scroll below and the state equalizing at the end still run.
                if (!mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput))
                {
                    foreach (KeyValuePair<PlayerIndex, ControllerState> pair in Variables.mControllers.mKeyValuePairs)
                    {
                        if (mNetworkHelper.NetworkSession == null)
                        {
                            switch (mVariables.mGameState)
                            {
                                case Enums.GameState.MainMenu:
                                    {
                                        if (Variables.mShowExitPrompt)
                                        {
                                            Menus.HandleInput_ExitPrompt(pair.Value, this);
                                        }
                                        else
                                        {
                                            Menus.HandleInput_MainMenu(pair.Value, this);
                                        }
                                        break;
                                    }
                                case Enums.GameState.CreditsScreen:
                                    {
                                        Menus.HandleInput_CreditsScreen(pair.Value, this);
                                        break;
                                    }
                                case Enums.GameState.DifficultyMenu:
                                    {
                                        Menus.HandleInput_DifficultyMenu(pair.Value, this);
                                        break;
                                    }
                                case Enums.GameState.NetworkMenu:
                                    {
                                        Menus.HandleInput_NetworkMenu(pair.Value, this);
                                        break;
                                    }
                                case Enums.GameState.NetworkMatchTypeMenu:
                                    {
                                        Menus.HandleInput_NetworkMatchTypeMenu(pair.Value, this);
                                        break;
                                    }
                                case Enums.GameState.MatchmakingMenu:
                                    {
                                        Menus.HandleInput_MatchmakingMenu(pair.Value, this);
                                        break;
                                    }
                                case Enums.GameState.SidesMenu:
                                    {
                                        // B on the sides menu goes back to NetworkMenu for System
                                        // Link and Xbox Live, and to MainMenu for the other modes.
                                        if (pair.Value.IsButtonPressed(Buttons.B))
                                        {
                                            if ((Menus.mMainMenu_SelectedItem == Enums.MainMenu.XboxLive ||
                                                Menus.mMainMenu_SelectedItem == Enums.MainMenu.SystemLink))
                                            {
                                                mVariables.mGameState = Enums.GameState.NetworkMenu;
                                            }
                                            else
                                            {
                                                mVariables.mGameState = Enums.GameState.MainMenu;
                                            }
                                        }
                                        break;
                                    }
                            }
                        }

                        // Local drop-in: during a Local session with fewer than 2 gamers, a pad
                        // that no local gamer in the session uses can press Start to join.
                        if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Local && mNetworkHelper.NetworkSession != null &&
                            mNetworkHelper.NetworkSession.AllGamers.Count < 2 && !Guide.IsVisible)
                        {

                            // Skips pads that already belong to a local gamer in the session, so
                            // one pad cannot join twice.
                            bool bPlayerIndexUsed = false;
                            foreach (LocalNetworkGamer gamer in mNetworkHelper.NetworkSession.LocalGamers)
                            {
                                if (gamer.SignedInGamer.PlayerIndex == pair.Key)
                                {
                                    bPlayerIndexUsed = true;
                                    break;
                                }
                            }
                            if (!bPlayerIndexUsed && pair.Value.IsButtonPressed(Buttons.Start))
                            {
                                bool bPlayerExists = false;
                                // The pad's profile is re-tagged with a fresh LocalPlayer flagged
                                // as playing and added, and a HaltButtonInput entry keeps the same
                                // Start press from being read again. A pad with no profile opens
                                // the sign-in Guide instead.
                                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                                {
                                    if (gamer.PlayerIndex == pair.Key)
                                    {
                                        bPlayerExists = true;
                                        gamer.Tag = new LocalPlayer(gamer);
                                        (gamer.Tag as LocalPlayer).m_IsPlaying = true;
                                        mNetworkHelper.NetworkSession.AddLocalGamer(gamer);
                                        mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1);
                                        break;
                                    }
                                }
                                if (!bPlayerExists)
                                {
                                    // This branch only runs in Local mode, so the onlineOnly
                                    // argument is always false here; 4 is the number of sign-in
                                    // panes.
                                    Guide.ShowSignIn(4, Menus.mMainMenu_SelectedItem == Enums.MainMenu.XboxLive);
                                }
                            }
                        }
                        // X on the sides menu opens the sign-in Guide; online-only profiles are
                        // required just when Xbox Live is the selected mode.
                        if (mVariables.mGameState == Enums.GameState.SidesMenu && !Guide.IsVisible && pair.Value.IsButtonPressed(Buttons.X))
                        {
                            Guide.ShowSignIn(4, Menus.mMainMenu_SelectedItem == Enums.MainMenu.XboxLive);
                        }
                    }
                }

                #region Credits Scrolling
                // Credits scroll on their own while no pad holds up on either thumbstick or the
                // D-pad and the offset is below its maximum; the timer is started once with 30 and
                // then updated each frame.
                if (mVariables.mGameState == Enums.GameState.CreditsScreen)
                {
                    bool bInput = false;
                    foreach (KeyValuePair<PlayerIndex, ControllerState> pair in Variables.mControllers.mKeyValuePairs)
                    {
                        if (pair.Value.IsButtonPressed(Buttons.LeftThumbstickUp, true) ||
                            pair.Value.IsButtonPressed(Buttons.RightThumbstickUp, true) ||
                            pair.Value.IsButtonPressed(Buttons.DPadUp, true))
                        {
                            bInput = true;
                        }
                    }

                    if (!bInput && Menus.mCreditsYPosition_Offset < Menus.mCreditsYPosition_MaxOffset)
                    {
                        if (!Variables.mTimer_UpdateCreditsScroll.m_Enabled) { Variables.mTimer_UpdateCreditsScroll.Start(30); }
                        Variables.mTimer_UpdateCreditsScroll.Update();
                    }
                }
                #endregion
                // Runs even when input was halted, so the stored previous state still advances and
                // a held button is not seen as a new press once the halt ends.
                Variables.mControllers.EqualizeStates();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }


        /// <summary>
        /// Clears to black, draws the no-profile notice or the current screens, then text sprites,
        /// then at most one overlay. Priority: error, trial, joining, gamer joined, gamer left,
        /// loading, exit prompt.
        /// </summary>
        protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            try
            {
                mVariables.graphics.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

                if (Gamer.SignedInGamers.Count == 0)
                {
                    Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    string str = "No profile signed in!  \nPress the Xbox Guide Button on the controller to sign in.";
                    // Centred by taking half the screen width and subtracting half the measured
                    // text width; on a 1024-wide screen a 400-pixel line starts at x = 512 - 200 =
                    // 312. The text starts at the vertical centre.
                    Vector2 posString = new Vector2(Shared.mBounds2D_Screen.Width * .5F, Shared.mBounds2D_Screen.Height * .5F);
                    posString.X -= mVariables.spriteFont_Arial.MeasureString(str).X * .5F;
                    Shared.mSpriteBatch.DrawString(mVariables.spriteFont_Arial, str, posString, Color.White);
                    Shared.mSpriteBatch.End();
                }
                else
                {
                   Screens.Draw();
                }

                #region Draw Text Content
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                mVariables.mTextSpriteManager.Draw2DContent();
                Shared.mSpriteBatch.End();
                #endregion

                if (!string.IsNullOrEmpty(Variables.mErrorMessage))
                {
                    Draw_UserError();
                }
                else if (!string.IsNullOrEmpty(Variables.mTrialMessage))
                {
                    Draw_TrialError();
                }
                else if (Variables.mShowJoining)
                {
                    Screens.Draw_JoiningScreen();
                }
                else if (mQueueManager.QueueExists(Enums.GameQueueTarget.ShowGamerJoined))
                {
                    // m_args[0] holds the gamertag passed as the last argument when
                    // NetworkSession_GamerJoined or NetworkSession_GamerLeft added the entry.
                    Screens.Draw_GamerJoined(mQueueManager.GetQueue(Enums.GameQueueTarget.ShowGamerJoined).m_args[0].ToString());
                }
                else if (mQueueManager.QueueExists(Enums.GameQueueTarget.ShowGamerLeft))
                {
                    Screens.Draw_GamerLeft(mQueueManager.GetQueue(Enums.GameQueueTarget.ShowGamerLeft).m_args[0].ToString());
                }
                else if (Variables.mShowLoading)
                {
                    Screens.Draw_LoadingScreen();
                }
                else if (Variables.mShowExitPrompt)
                {
                    Draw_ExitPrompt();
                }

                base.Draw(gameTime);

            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// A translucent full-screen box dims the scene, then a black band holds the centred lines.
        /// With centre Y = 384 and two lines, the band runs from 329 to 429 (50 + 25 * 2 = 100),
        /// lines sit at 354 and 379, and the button is drawn at 394.
        /// </summary>
        public void Draw_UserError()
        {
            try
            {
                string[] strLines = Variables.mErrorMessage.Split('\n');
                Vector2 vTextPosition = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y);

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Black with alpha 150 under NonPremultiplied blending lets the scene show through
                // at roughly 150/255 opacity.
                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 50 + (25 * strLines.Length)), ImageRectangles.PongImages.WhiteBox, Color.Black);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, ((int)vTextPosition.Y - 55) + (50 + (25 * strLines.Length)), Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));

                vTextPosition.Y -= 30;
                foreach (string strLine in strLines)
                {
                    // The origin is half the measured string size, so each line is centred on
                    // vTextPosition both horizontally and vertically.
                    Shared.mSpriteBatch.DrawString(mVariables.spriteFont_Arial, strLine, vTextPosition, Color.White, 0F, (mVariables.spriteFont_Arial.MeasureString(strLine) * .5F), 1F, SpriteEffects.None, 0F);
                    vTextPosition.Y += 25;
                }

                vTextPosition.Y -= 10;
                Screens.Draw_Button(Buttons.A, new Vector2(Shared.mBounds2D_Screen.Center.X - 45, vTextPosition.Y), " Ok", Color.White, .8F);

                Shared.mSpriteBatch.End();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Uses the same band layout as Draw_UserError; the A and B buttons match the Purchase and
        /// Back handling of the trial branch in Update.
        /// </summary>
        public void Draw_TrialError()
        {
            try
            {
                string[] strLines = Variables.mTrialMessage.Split('\n');
                Vector2 vTextPosition = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y);

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 50 + (25 * strLines.Length)), ImageRectangles.PongImages.WhiteBox, Color.Black);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, ((int)vTextPosition.Y - 55) + (50 + (25 * strLines.Length)), Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));

                vTextPosition.Y -= 30;
                foreach (string strLine in strLines)
                {
                    Shared.mSpriteBatch.DrawString(mVariables.spriteFont_Arial, strLine, vTextPosition, Color.White, 0F, (mVariables.spriteFont_Arial.MeasureString(strLine) * .5F), 1F, SpriteEffects.None, 0F);
                    vTextPosition.Y += 25;
                }

                vTextPosition.Y -= 10;
                Screens.Draw_Button(Buttons.A, new Vector2(Shared.mBounds2D_Screen.Center.X - 145, vTextPosition.Y), " Purchase", Color.White, .8F);
                Screens.Draw_Button(Buttons.B, new Vector2(Shared.mBounds2D_Screen.Center.X + 45, vTextPosition.Y), " Back", Color.White, .8F);

                Shared.mSpriteBatch.End();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// One line, so the band is 75 pixels tall, from 55 above the centre to 20 below it; with
        /// centre Y = 384 the text sits at 354 and the three buttons at 369. Input for this prompt
        /// is read by Menus.HandleInput_ExitPrompt.
        /// </summary>
        public void Draw_ExitPrompt()
        {
            try
            {
                string[] strLines = "Are you sure you want to exit the Game?".Split('\n');
                Vector2 vTextPosition = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y);

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 50 + (25 * strLines.Length)), ImageRectangles.PongImages.WhiteBox, Color.Black);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, ((int)vTextPosition.Y - 55) + (50 + (25 * strLines.Length)), Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));

                vTextPosition.Y -= 30;
                foreach (string strLine in strLines)
                {
                    Shared.mSpriteBatch.DrawString(mVariables.spriteFont_Arial, strLine, vTextPosition, Color.White, 0F, (mVariables.spriteFont_Arial.MeasureString(strLine) * .5F), 1F, SpriteEffects.None, 0F);
                    vTextPosition.Y += 25;
                }

                vTextPosition.Y -= 10;
                Screens.Draw_Button(Buttons.Y, new Vector2(Shared.mBounds2D_Screen.Center.X - 205, vTextPosition.Y), " Exit", Color.White, .8F);
                Screens.Draw_Button(Buttons.A, new Vector2(Shared.mBounds2D_Screen.Center.X - 90, vTextPosition.Y), " Purchase", Color.White, .8F);
                Screens.Draw_Button(Buttons.B, new Vector2(Shared.mBounds2D_Screen.Center.X + 85, vTextPosition.Y), " Cancel", Color.White, .8F);

                Shared.mSpriteBatch.End();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Unlike the other overlays it calls neither Begin nor End, so the caller must have begun
        /// the sprite batch. The text block is raised by 15 per line: three lines at centre 384
        /// start at 339 and are drawn at 339, 364 and 389.
        /// </summary>
        public static void Draw_MenuCaption(string strCaption)
            {
            try
            {
                string[] strLines = strCaption.Split('\n');
                Vector2 vTextPosition = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 50 + (25 * strLines.Length)), ImageRectangles.PongImages.WhiteBox, Color.Black);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)vTextPosition.Y - 55, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, ((int)vTextPosition.Y - 55) + (50 + (25 * strLines.Length)), Shared.mBounds2D_Screen.Width, 2), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));

                vTextPosition.Y -= 15 * strLines.Length;
                foreach (string strLine in strLines)
                {
                    Shared.mSpriteBatch.DrawString(mVariables.spriteFont_Arial, strLine, vTextPosition, Color.White, 0F, (mVariables.spriteFont_Arial.MeasureString(strLine) * .5F), 1F, SpriteEffects.None, 0F);
                    vTextPosition.Y += 25;
                }

                vTextPosition.Y -= 10;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Resets sprites, rumble, pause flags, border colours and both players, activates both
        /// paddles and ends in the GamePlay state. Icon boxes are repositioned only when forced,
        /// with no session, or while the session is still in the lobby.
        /// </summary>
        public void InitializeMatch(bool bForceReset)
        {
            try
            {
                mVariables.mainMessage = "";
                mVariables.mPegManager.ResetSpriteState();
                mVariables.mBallManager.ResetSpriteState();
                mVariables.mRumbleManager.Reset();
                mVariables.Paddle_Left.ResetSpriteState();
                mVariables.Paddle_Right.ResetSpriteState();

                Variables.mPaused = false;
                Variables.mShowPauseMenu = false;

                mVariables.mBorderColor_Top = Color.White;
                mVariables.mBorderColor_Bottom = Color.White;

                mVariables.Paddle_Left.ResetPlayer();
                mVariables.Paddle_Right.ResetPlayer();
                mVariables.Paddle_Left.Activate();
                mVariables.Paddle_Right.Activate();

                if (bForceReset || mNetworkHelper.NetworkSession == null || mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                {
                    mVariables.Paddle_Left.IconBox_InitializePosition();
                    mVariables.Paddle_Right.IconBox_InitializePosition();
                }
                mVariables.mGameState = Enums.GameState.GamePlay;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Clears balls, resets and recentres both paddles, spawns one ball and stamps
        /// mRoundStartTime with the current total game time.
        /// </summary>
        public void Round_Start()
        {
            try
            {
                mVariables.mBallManager.ResetSpriteState();

                mVariables.Paddle_Left.ResetPlayer();
                mVariables.Paddle_Right.ResetPlayer();
                mVariables.Paddle_Left.ReCenterPlayer();
                mVariables.Paddle_Right.ReCenterPlayer();

                mVariables.mRumbleManager.Reset();

                mVariables.mBorderColor_Top = Color.White;
                mVariables.mBorderColor_Bottom = Color.White;

                mVariables.mBallManager.SpawnBall();

                mRoundStartTime = Shared.mGameTime.TotalGameTime;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// The tutorial starts a round at once. Local sessions, or sessions holding a single gamer,
        /// queue StartRound with Seconds, 6, 1. Other sessions leave the countdown to the host's
        /// reliable in-order QueueCountdown message, so a client does nothing here. Outside the
        /// tutorial, a null session throws and is logged.
        /// </summary>
        public void Round_QueueCountdown()
        {
            try
            {
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                {
                    Round_Start(); 
                }
                else if (mNetworkHelper.NetworkSession.SessionType == NetworkSessionType.Local || mNetworkHelper.NetworkSession.AllGamers.Count == 1)
                {
                    mQueueManager.Add(Enums.GameQueueTarget.StartRound, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 6, 1);
                }
                else
                {
                    if (mNetworkHelper.NetworkSession.IsHost)
                    {
                        mNetworkHelper.ServerMessages.Add(NetworkMessage.MessageType.QueueCountdown, SendDataOptions.ReliableInOrder);
                    }
                }


            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Moves to RoundOver and saves both paddles' stats.
        /// </summary>
        public void Match_End()
        {
            try
            {
                
                mVariables.mGameState = Enums.GameState.RoundOver;

                mVariables.Paddle_Left.PlayerStats_Save();
                mVariables.Paddle_Right.PlayerStats_Save();
            
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Tears down any session and returns to the menus. Stats are saved only when a session
        /// existed. Play state, tutorial state, player flags and queues are reset, and the menu
        /// music restarts. Network modes return to NetworkMenu, others to SidesMenu. A 50 ms
        /// HaltButtonInput entry follows, added after mQueueManager.Reset so it survives.
        /// </summary>
        public void QuitGame()
        {
            try
            {
                if (mNetworkHelper.NetworkSession != null)
                {
                    mNetworkHelper.NetworkSession.Dispose();
                    mVariables.Paddle_Left.PlayerStats_Save();
                    mVariables.Paddle_Right.PlayerStats_Save();
                }
                mNetworkHelper.NetworkSession = null;

                Variables.mPaused = false;
                Variables.mShowPauseMenu = false;

                mVariables.mPegManager.ResetSpriteState();
                mVariables.mBallManager.ResetSpriteState();
                mVariables.mRumbleManager.Reset();

                mVariables.Paddle_Left.ResetSpriteState();
                mVariables.Paddle_Right.ResetSpriteState();
                mVariables.Paddle_Left.m_player = null;
                mVariables.Paddle_Right.m_player = null;

                Menus.mTutorialStep_SelectedItem = Enums.TutorialStep.None;
                Menus.mTutorial_CountDownSeconds = 0;
                Menus.mCheckTutorialTask = false;

                ResetLocalPlayersPlaying();
                mQueueManager.Reset();
                mVariables.mRumbleManager.Reset();

                Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                Sound_StartMusic(mMusic_MenuSong1);

                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.SystemLink || Menus.mMainMenu_SelectedItem == Enums.MainMenu.XboxLive)
                {
                    mVariables.mGameState = Enums.GameState.NetworkMenu;
                }
                else
                {
                    mVariables.mGameState = Enums.GameState.SidesMenu;
                }

                // Ends any pending session search; the session itself has already been set to null
                // above.
                NetworkSession_AbortSearch();

                mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds, 50, 1);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Storage selection as a polled state machine: with no device and no request, the selector
        /// is opened asynchronously without a callback; once IsCompleted, the device is read and
        /// the flag cleared. A disconnected device is dropped so the next call asks again.
        /// </summary>
        private void StorageDevice_Update()
        {
            try
            {
                if (Variables.mStorageDevice == null)
                {
                    // A new request waits while the Guide is open, since the selector is itself a
                    // Guide screen.
                    if (!Guide.IsVisible && !Variables.mStorageDevice_LoadRequested)
                    {
                        Variables.mStorageDevice_LoadRequested = true;
                        Variables.mResult_StorageDevice = Guide.BeginShowStorageDeviceSelector(Variables.mStorageDevice_PlayerIndex, null, null);
                    }
                    else
                    {
                        if (Variables.mStorageDevice_LoadRequested && Variables.mResult_StorageDevice.IsCompleted)
                        {
                            Variables.mStorageDevice = Microsoft.Xna.Framework.GamerServices.Guide.EndShowStorageDeviceSelector(Variables.mResult_StorageDevice);
                            Variables.mStorageDevice_LoadRequested = false;

                        }
                    }
                }
                else
                {
                    if (!Variables.mStorageDevice.IsConnected)
                    {
                        Variables.mStorageDevice = null;
                    }
                    else
                    {
                        Variables.mStorageDevice_LoadRequested = false;
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Creates a Local session for up to 2 gamers with no private slots. Slot 0 is the property
        /// that SearchAvailable also sets, and the HostSide slot comes from the first playing local
        /// player's side. With no player flagged as playing, the [0] index throws and the catch
        /// clears the joining and loading flags.
        /// </summary>
        public void NetworkSession_CreateLocal()
        {
            try
            {
                NetworkSessionProperties properties = new NetworkSessionProperties();
                
                properties[0] = (int)Enums.SearchProperties.LocalMultiPlayer;
                properties[1] = 0;
                properties[(int)Enums.SearchProperties.Difficulty] = (int)Menus.mDifficulty_SelectedItem;
                // NetworkSession_GamerJoined reads this slot back to decide which paddle the host
                // takes and which the other gamer takes.
                properties[(int)Enums.SearchProperties.HostSide] = (short)(ListLocalPlayersPlaying(true)[0].Tag as LocalPlayer).m_side;

                mNetworkHelper.NetworkSession = NetworkSession.Create(NetworkSessionType.Local, GetLocalPlayersPlaying(), 2, 0, properties);
                // Join-in-progress is why joiners check for a Playing state and set
                // IsJoiningMachine.
                mNetworkHelper.NetworkSession.AllowHostMigration = true;
                mNetworkHelper.NetworkSession.AllowJoinInProgress = true;

                Variables.mPaused = false;
                Variables.mShowPauseMenu = false;

                NetworkSession_HookEvents();

                //Change Music
                Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                Sound_StartMusic(mMusic_LobbySong);

                // Halts button input after creation so the press that confirmed the menu is not
                // read again in the lobby.
                mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                Variables.mShowJoining = false;
                Variables.mShowLoading = false;
            }
            finally { Menus.mSelectedSessionIndex = 0; }
        }

        /// <summary>
        /// Same properties as the local session; the session type is SystemLink or PlayerMatch
        /// according to the main menu selection, again with room for 2 gamers.
        /// </summary>
        public void NetworkSession_CreateXboxLive()
        {
            try
            {
                NetworkSessionProperties properties = new NetworkSessionProperties();

                properties[0] = (int)Enums.SearchProperties.LocalMultiPlayer;
                properties[1] = 0;
                properties[(int)Enums.SearchProperties.Difficulty] = (int)Menus.mDifficulty_SelectedItem;
                properties[(int)Enums.SearchProperties.HostSide] = (short)(ListLocalPlayersPlaying(true)[0].Tag as LocalPlayer).m_side;

                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.SystemLink)
                {
                    mNetworkHelper.NetworkSession = NetworkSession.Create(NetworkSessionType.SystemLink, GetLocalPlayersPlaying(), 2, 0, properties);
                }
                else
                {
                    mNetworkHelper.NetworkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, GetLocalPlayersPlaying(), 2, 0, properties);
                }

                mNetworkHelper.NetworkSession.AllowHostMigration = true;
                mNetworkHelper.NetworkSession.AllowJoinInProgress = true;
                
                // With 2 gamers and the host in the first slot, one private slot reserves the only
                // other place for invited gamers.
                if (Menus.mNetworkMatchTypeMenu_SelectedItem == Enums.NetworkMatchTypeMenu.InviteOnly)
                {
                    mNetworkHelper.NetworkSession.PrivateGamerSlots = 1;
                }

                Variables.mPaused = false;
                Variables.mShowPauseMenu = false;

                NetworkSession_HookEvents();

                //Change Music
                Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                Sound_StartMusic(mMusic_LobbySong);

                mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                Variables.mShowJoining = false;
                Variables.mShowLoading = false;
            }
            finally { Menus.mSelectedSessionIndex = 0; }
        }

        /// <summary>
        /// Joins the entry at mSelectedSessionIndex when the list holds it. A failed join shows an
        /// error and starts a fresh search. The finally block always resets the index and disposes
        /// the list, so another join needs a new search.
        /// </summary>
        public void NetworkSession_JoinSelectedSession()
        {
            try
            {
                if (mNetworkHelper.AvailableSessions != null && mNetworkHelper.AvailableSessions.Count > 0 &&
                    Menus.mSelectedSessionIndex < mNetworkHelper.AvailableSessions.Count)
                {
                    try
                    {
                        mNetworkHelper.NetworkSession = NetworkSession.Join(mNetworkHelper.AvailableSessions[Menus.mSelectedSessionIndex]);
                        // A session already in the Playing state means this console joined a game
                        // in progress.
                        if (mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                        {
                            mNetworkHelper.IsJoiningMachine = true;
                        }
                        Variables.mPaused = false;
                        Variables.mShowPauseMenu = false;

                        NetworkSession_HookEvents();

                        //Change Music
                        Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                        Sound_StartMusic(mMusic_LobbySong);
                    }
                    catch (Exception ex)
                    {
                        Error.Write_Ex(ex);
                        Variables.mErrorMessage = "An error occurred while attempting to join this session.\nThe session may have ended or the host may have lost connection.";
                        
                        NetworkSession_KillSearch();
                        NetworkSession_SearchAvailable();
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                Variables.mShowJoining = false;
                Variables.mShowLoading = false;
            }
            finally
            {
                Menus.mSelectedSessionIndex = 0;
                if (mNetworkHelper.AvailableSessions != null) { mNetworkHelper.AvailableSessions.Dispose(); }
                mNetworkHelper.AvailableSessions = null;
            }
        }

        /// <summary>
        /// Clears the selection, disposes any current session and results list, and starts a search
        /// that filters only on property slot 0, the slot both create methods set to
        /// LocalMultiPlayer.
        /// </summary>
        public void NetworkSession_SearchAvailable()
        {
            try
            {
                Menus.mSelectedSessionIndex = 0;
                Variables.mResult_SessionSearch = null;

                if (mNetworkHelper.NetworkSession != null)
                {
                    mNetworkHelper.NetworkSession.Dispose();
                    mNetworkHelper.NetworkSession = null;
                }
                if (mNetworkHelper.AvailableSessions != null)
                {
                    mNetworkHelper.AvailableSessions.Dispose();
                    mNetworkHelper.AvailableSessions = null;
                }

                NetworkSessionProperties properties = new NetworkSessionProperties();
                properties[0] = (int)Enums.SearchProperties.LocalMultiPlayer;

                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.SystemLink)
                {
                    NetworkSession_BeginSearch(properties, NetworkSessionType.SystemLink);
                }
                else
                {
                    NetworkSession_BeginSearch(properties, NetworkSessionType.PlayerMatch);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); NetworkSession_KillSearch(); }
        }

        /// <summary>
        /// The properties are kept in Variables.mSearchProperties so NetworkSession_UpdateSearch
        /// can repeat the same search; the find has no callback and is polled each frame.
        /// </summary>
        private void NetworkSession_BeginSearch(NetworkSessionProperties properties, NetworkSessionType type)
        {
            try
            {
                if (mNetworkHelper.AvailableSessions != null) { mNetworkHelper.AvailableSessions.Dispose(); }
                mNetworkHelper.AvailableSessions = null;

                Variables.mSearchProperties = properties;
                Variables.mSearching = true;
                Variables.mResult_SessionSearch = NetworkSession.BeginFind(type, GetLocalPlayersPlaying(), properties, null, null);
            }
            catch (Exception ex) { Error.Write_Ex(ex); NetworkSession_KillSearch(); }
        }

        /// <summary>
        /// Called every frame while there is no session. When the find finishes with no sessions, a
        /// new find starts at once with the saved properties, so searching repeats until at least
        /// one session is listed; then mSearching is cleared and the list stays for the menu.
        /// </summary>
        private void NetworkSession_UpdateSearch(GameTime gameTime)
        {
            try
            {
                if (Variables.mSearching && Menus.mMainMenu_SelectedItem != Enums.MainMenu.Local &&
                    Variables.mResult_SessionSearch != null && Variables.mResult_SessionSearch.IsCompleted)
                {
                    mNetworkHelper.AvailableSessions = NetworkSession.EndFind(Variables.mResult_SessionSearch);
                    Variables.mResult_SessionSearch = null;

                    if (mNetworkHelper.AvailableSessions != null && mNetworkHelper.AvailableSessions.Count <= 0)
                    {
                        if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.SystemLink)
                        {
                            NetworkSession_BeginSearch(Variables.mSearchProperties, NetworkSessionType.SystemLink);
                        }
                        else
                        {
                            NetworkSession_BeginSearch(Variables.mSearchProperties, NetworkSessionType.PlayerMatch);
                        }
                    }
                    else
                        if (mNetworkHelper.AvailableSessions != null && mNetworkHelper.AvailableSessions.Count > 0)
                        {
                            Variables.mSearching = false;
                        }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); NetworkSession_KillSearch(); }
        }

        /// <summary>
        /// Completes any outstanding find with EndFind, then disposes the session and results and
        /// clears every search and overlay flag. It differs from NetworkSession_AbortSearch only in
        /// also clearing the joining and loading flags.
        /// </summary>
        private void NetworkSession_KillSearch()
        {
            try
            {
                if (Variables.mResult_SessionSearch != null)
                {
                    mNetworkHelper.AvailableSessions = NetworkSession.EndFind(Variables.mResult_SessionSearch);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally
            {
                if (mNetworkHelper.NetworkSession != null) { mNetworkHelper.NetworkSession.Dispose(); }
                if (mNetworkHelper.AvailableSessions != null) { mNetworkHelper.AvailableSessions.Dispose(); }
                mNetworkHelper.NetworkSession = null;
                mNetworkHelper.AvailableSessions = null;
                Variables.mResult_SessionSearch = null;
                Variables.mSearching = false;

                Variables.mShowJoining = false;
                Variables.mShowLoading = false;
            }
        }

        /// <summary>
        /// The same teardown as NetworkSession_KillSearch but leaving the joining and loading flags
        /// alone; QuitGame and the invite handler call it, and the invite handler sets mShowJoining
        /// just before.
        /// </summary>
        public void NetworkSession_AbortSearch()
        {
            try
            {
                if (Variables.mResult_SessionSearch != null)
                {
                    mNetworkHelper.AvailableSessions = NetworkSession.EndFind(Variables.mResult_SessionSearch);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally
            {
                if (mNetworkHelper.NetworkSession != null) { mNetworkHelper.NetworkSession.Dispose(); }
                mNetworkHelper.NetworkSession = null;
                if (mNetworkHelper.AvailableSessions != null) { mNetworkHelper.AvailableSessions.Dispose(); }
                mNetworkHelper.AvailableSessions = null;
                Variables.mResult_SessionSearch = null;
                Variables.mSearching = false;
            }
        }

        IEnumerable<SignedInGamer> GetLocalPlayersPlaying() { return GetLocalPlayersPlaying(false); }
        IEnumerable<SignedInGamer> GetLocalPlayersPlaying(bool returnFirstGamer) { return ListLocalPlayersPlaying(returnFirstGamer); }
        /// <summary>
        /// Keeps signed-in gamers whose tag is a LocalPlayer flagged as playing, in SignedInGamers
        /// order; with returnFirstGamer it stops at the first match, giving at most one entry. The
        /// list is empty when nobody is playing.
        /// </summary>
        List<SignedInGamer> ListLocalPlayersPlaying(bool returnFirstGamer)
        {
            List<SignedInGamer> gamerList = new List<SignedInGamer>();

            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.Tag is LocalPlayer && (gamer.Tag as LocalPlayer).m_IsPlaying)
                {
                    gamerList.Add(gamer);

                    if (returnFirstGamer) { return gamerList; }

                }
            }
            return gamerList;
        }

        /// <summary>
        /// Returns the first signed-in gamer on that pad, or null when the pad has no profile.
        /// </summary>
        public SignedInGamer GetSignedInGamerForPlayerIndex(PlayerIndex index)
        {
            try
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == index) { return gamer; }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            return null;
        }

        public int CountLocalPlayersPlaying()
        {
            return ListLocalPlayersPlaying(false).Count;
        }

        /// <summary>
        /// Counts the playing local profiles that are not signed in to Live.
        /// </summary>
        public int CountNonLivePlayersPlaying()
        {
            int iReturnValue = 0;
            List<SignedInGamer> gamers = ListLocalPlayersPlaying(false);
            foreach (SignedInGamer signedInGamer in gamers)
            {
                if (!signedInGamer.IsSignedInToLive) { iReturnValue++; }
            }
            return iReturnValue;
        }

        /// <summary>
        /// Clears the playing flag and side of every playing local profile and unlinks both
        /// paddles; profiles that were not playing keep their side.
        /// </summary>
        public void ResetLocalPlayersPlaying()
        {
            try
            {
                List<SignedInGamer> gamers = ListLocalPlayersPlaying(false);
                foreach (SignedInGamer signedInGamer in gamers)
                {
                    (signedInGamer.Tag as LocalPlayer).m_IsPlaying = false;
                    (signedInGamer.Tag as LocalPlayer).m_side = Enums.ScreenSide.None;
                }
                mVariables.Paddle_Left.m_player = null;
                mVariables.Paddle_Right.m_player = null;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Counts every signed-in profile on that side, playing or not. A profile whose tag is not
        /// a LocalPlayer throws, and the count reached so far is returned.
        /// </summary>
        public int CountProfilesForSide(Enums.ScreenSide side)
        {
            int iReturnvalue = 0;
            try
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if ((gamer.Tag as LocalPlayer).m_side == side) { iReturnvalue++; }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            return iReturnvalue;
        }

        #region Networking
        /// <summary>
        /// Has to run once for each new session instance, because the handlers are attached to the
        /// object in mNetworkHelper.NetworkSession at the time of the call.
        /// </summary>
        private void NetworkSession_HookEvents()
        {
            try
            {
                mNetworkHelper.NetworkSession.GamerJoined += NetworkSession_GamerJoined;
                mNetworkHelper.NetworkSession.GameStarted += NetworkSession_GameStarted;
                mNetworkHelper.NetworkSession.GameEnded += NetworkSession_GameEnded;
                mNetworkHelper.NetworkSession.SessionEnded += NetworkSession_SessionEnded;
                mNetworkHelper.NetworkSession.GamerLeft += NetworkSession_GamerLeft;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// A remote leaver gets a one-second ShowGamerLeft entry carrying their gamertag. The
        /// paddle tied to the leaver is unlinked and its stats reloaded with no player. If a single
        /// local gamer remains, HostSide is set to that gamer's side for the next joiner, and play
        /// resumes with a countdown when no round is in progress.
        /// </summary>
        private void NetworkSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            try
            {
                if (!e.Gamer.IsLocal)
                {
                    mQueueManager.Add(Enums.GameQueueTarget.ShowGamerLeft, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1, e.Gamer.Gamertag);
                }
                if (mVariables.Paddle_Left.m_player == e.Gamer.Tag as NetworkPlayer)
                {
                    mVariables.Paddle_Left.m_player = null;
                    mVariables.Paddle_Left.PlayerStats_Load();
                }
                else
                    if (mVariables.Paddle_Right.m_player == e.Gamer.Tag as NetworkPlayer)
                    {
                        mVariables.Paddle_Right.m_player = null;
                        mVariables.Paddle_Right.PlayerStats_Load();
                    }

                if (!e.Gamer.IsLocal && mNetworkHelper.NetworkSession.LocalGamers.Count == 1)
                {
                    mNetworkHelper.NetworkSession.SessionProperties[(int)Enums.SearchProperties.HostSide] = (short)(mNetworkHelper.NetworkSession.LocalGamers[0].Tag as NetworkPlayer).m_side;

                    // A countdown is queued only when no ball is active, no StartRound is already
                    // queued, neither paddle has explosions left to show and the session is still
                    // Playing, so a round in progress is not restarted.
                    if (mVariables.mBallManager.ActiveBalls == 0 && !mQueueManager.QueueExists(Enums.GameQueueTarget.StartRound) &&
                        mVariables.Paddle_Left.m_ExplosionsToDisplay <= 0 && mVariables.Paddle_Right.m_ExplosionsToDisplay <= 0 &&
                        mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                    {
                        mVariables.mGame.Round_QueueCountdown();
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        private void NetworkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
        }

        /// <summary>
        /// The host clears every gamer's ready flag, as ResetReady may only be called by the host.
        /// Queues, rumble and overlays are cleared and the match reinitialized. Sound_StartMusic is
        /// called without stopping first, so the lobby song starts only if no cue is still playing.
        /// </summary>
        private void NetworkSession_GameEnded(object sender, GameEndedEventArgs e)
        {
            try
            {
                if (mNetworkHelper.NetworkSession.IsHost) { mNetworkHelper.NetworkSession.ResetReady(); }
                mQueueManager.Reset();
                mVariables.mRumbleManager.Reset();

                Variables.mShowJoining = false;
                Variables.mShowLoading = false;

                Sound_StartMusic(mMusic_LobbySong);

                mVariables.mGame.InitializeMatch(true);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Stops the music and reinitializes the match. Only when the first local gamer is ready is
        /// the countdown queued, MatchesPlayed raised by one for both paddles and the paddles
        /// recentred. With no local gamers, LocalGamers[0] throws and the rest is skipped.
        /// </summary>
        private void NetworkSession_GameStarted(object sender, GameStartedEventArgs e)
        {
            try
            {
                Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);

                mVariables.mGame.InitializeMatch(true);
                Menus.mCheckTutorialTask = false;

                if (mNetworkHelper.NetworkSession.LocalGamers[0].IsReady)
                {
                    mVariables.mGame.Round_QueueCountdown();

                    mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.MatchesPlayed]++;
                    mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.MatchesPlayed]++;
                    mVariables.Paddle_Left.IconBox_ActiveAnimation();
                    mVariables.Paddle_Right.IconBox_ActiveAnimation();
                    mVariables.Paddle_Left.ReCenterPlayer();
                    mVariables.Paddle_Right.ReCenterPlayer();

                    Menus.mTutorialStep_SelectedItem = Enums.TutorialStep.None;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Runs for each gamer the session reports, local or remote. Every gamer adopts the
        /// session's difficulty and gets a NetworkPlayer tag, and the host takes the HostSide
        /// paddle while the other gamer takes the opposite one; with HostSide Left the host drives
        /// Paddle_Left and the joiner Paddle_Right. Any other HostSide value throws and the handler
        /// stops.
        /// </summary>
        private void NetworkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            try
            {
                NetworkSessionProperties properties = e.Gamer.Session.SessionProperties;
                Menus.mDifficulty_SelectedItem = (Enums.Difficulty)properties[(int)Enums.SearchProperties.Difficulty].Value;

                e.Gamer.Tag = new NetworkPlayer(e.Gamer);

                if ((short)properties[(int)Enums.SearchProperties.HostSide].Value == (int)Enums.ScreenSide.Left)
                {
                    if (e.Gamer.IsHost)
                    {
                        (e.Gamer.Tag as NetworkPlayer).m_side = Enums.ScreenSide.Left; //Host Side
                        mVariables.Paddle_Left.m_player = e.Gamer.Tag as NetworkPlayer;
                        mVariables.Paddle_Left.PlayerStats_Load();
                    }
                    else
                    {
                        (e.Gamer.Tag as NetworkPlayer).m_side = Enums.ScreenSide.Right;
                        mVariables.Paddle_Right.m_player = e.Gamer.Tag as NetworkPlayer;
                        mVariables.Paddle_Right.PlayerStats_Load();
                    }
                }
                else
                    if ((short)properties[(int)Enums.SearchProperties.HostSide].Value == (int)Enums.ScreenSide.Right)
                    {
                        if (e.Gamer.IsHost)
                        {
                            (e.Gamer.Tag as NetworkPlayer).m_side = Enums.ScreenSide.Right;
                            mVariables.Paddle_Right.m_player = e.Gamer.Tag as NetworkPlayer;
                            mVariables.Paddle_Right.PlayerStats_Load();
                        }
                        else
                        {
                            (e.Gamer.Tag as NetworkPlayer).m_side = Enums.ScreenSide.Left;
                            mVariables.Paddle_Left.m_player = e.Gamer.Tag as NetworkPlayer;
                            mVariables.Paddle_Left.PlayerStats_Load();
                        }
                    }
                    else
                    { throw new Exception("(Enums.ScreenSide)properties[(int)Enums.SearchProperties.HostSide] == Enums.ScreenSide.None\nThis should never happen"); }

                // The host announces remote joiners for one second. A client waits until every
                // gamer in the session has a tag, then sends ClientConsoleReady with the joined
                // gamer's id.
                if (mNetworkHelper.NetworkSession.IsHost)
                {
                    if (!e.Gamer.IsLocal)
                    {
                        mQueueManager.Add(Enums.GameQueueTarget.ShowGamerJoined, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1, e.Gamer.Gamertag);
                    }
                }
                else
                {
                    foreach (NetworkGamer gamer in mNetworkHelper.NetworkSession.AllGamers)
                    {
                        if (gamer.Tag == null) { return; }
                    }
                    mNetworkHelper.ClientMessages.Add(NetworkMessage.MessageType.ClientConsoleReady, e.Gamer.Id, SendDataOptions.Reliable);
                }

                // The rest runs only once every gamer in AllGamers has a tag, so for a pair of
                // joins it happens on the event that tags the last gamer.
                foreach (NetworkGamer gamer in mNetworkHelper.NetworkSession.AllGamers)
                {
                    if (gamer.Tag == null) { return; }
                }

                if (!mNetworkHelper.NetworkSession.IsHost)
                {
                    // A client sends its first local gamer's stats to the server so both consoles
                    // hold the same figures.
                    mNetworkHelper.ClientMessages.Add(NetworkMessage.MessageType.PlayerStats_SendClientStatsToServer, mNetworkHelper.NetworkSession.LocalGamers[0].Id, SendDataOptions.Reliable,
                        (mNetworkHelper.NetworkSession.LocalGamers[0].Tag as NetworkPlayer).Paddle.m_Stats_Player);
                }

                // One second after everyone is tagged, the ClearLoadingScreens entry fires.
                mQueueManager.Add(Enums.GameQueueTarget.ClearLoadingScreens, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1);

                // A paddle still without a player has its stats loaded with none; the left one is
                // checked first, so the right one is only loaded when the left one is filled.
                if (mVariables.Paddle_Left.m_player == null)
                {
                    mVariables.Paddle_Left.PlayerStats_Load();
                }
                else
                    if (mVariables.Paddle_Right.m_player == null)
                    {
                        mVariables.Paddle_Right.PlayerStats_Load();
                    }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        #endregion Networking

        /// <summary>
        /// A new cue starts only when none exists or the current one has stopped; while any cue is
        /// playing the request is ignored, which is why most callers stop the music first.
        /// </summary>
        private void Sound_StartMusic(string strFile)
        {
            try
            {
                if (SharedCode.Sound.m_cueIntroMusic == null)
                {
                    SharedCode.Sound.m_cueIntroMusic = SharedCode.Sound.soundBank.GetCue(strFile);
                    SharedCode.Sound.m_cueIntroMusic.Play();
                }
                else if (!SharedCode.Sound.m_cueIntroMusic.IsPlaying)
                {
                    SharedCode.Sound.m_cueIntroMusic = SharedCode.Sound.soundBank.GetCue(strFile);
                    SharedCode.Sound.m_cueIntroMusic.Play();
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Stops the current cue only when it exists and is playing; the cue object is kept, so
        /// Sound_StartMusic sees it as stopped and replaces it.
        /// </summary>
        private void Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions stopOptions)
        {
            try
            {
                if (SharedCode.Sound.m_cueIntroMusic != null)
                {
                    if (SharedCode.Sound.m_cueIntroMusic.IsPlaying) { SharedCode.Sound.m_cueIntroMusic.Stop(stopOptions); }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
    }


}
