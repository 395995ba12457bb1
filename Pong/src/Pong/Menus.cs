/*
 * Drives the game's menu screens and its tutorial dialog. Each screen pairs a Draw_ method, which
 * renders through the shared Shared.mSpriteBatch, with a HandleInput_ method that reads one
 * controller's state and changes the highlighted item or Game1's game state. All state sits in
 * public static fields, so a choice made on one screen steers later ones. Above all,
 * mMainMenu_SelectedItem keeps recording the chosen mode (Local, Xbox Live, System Link or
 * Tutorial) long after the main menu is left. Delayed work goes through Game1.mQueueManager: input
 * halts, session creation, joining and the local-player limit message. Some handlers read values
 * that the same frame's draw computed, such as mEnableJoin, and every method catches its own
 * exceptions and logs them through Error.Write_Ex, so a failing step ends only that call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Fonts;
using FontShared;
using EZFX;
using SharedCode;

namespace Pong
{
    /// <summary>
    /// Holds only static members, so there is a single shared set of menu selections and tutorial
    /// progress for the whole game, whichever controller is driving a screen.
    /// </summary>
    public class Menus
    {
        /// <summary>
        /// Records the main-menu choice. It is not cleared when the player leaves the main menu,
        /// and the difficulty, sides, pause, gameplay and tutorial code reads it as the current
        /// mode, so writing it anywhere changes how those screens behave.
        /// </summary>
        public static Enums.MainMenu mMainMenu_SelectedItem = Enums.MainMenu.Local;
        /// <summary>
        /// Highlighted network-menu entry; backing out of the matchmaking list sets it to
        /// Matchmaking again.
        /// </summary>
        public static Enums.NetworkMenu mNetworkMenu_SelectedItem = Enums.NetworkMenu.Matchmaking;
        /// <summary>
        /// Highlighted match type. Public and Invite Only both lead to the difficulty menu, so the
        /// choice survives only in this field.
        /// </summary>
        public static Enums.NetworkMatchTypeMenu mNetworkMatchTypeMenu_SelectedItem = Enums.NetworkMatchTypeMenu.Public;
        public static Enums.SidesMenu mSidesMenu_SelectedItem = Enums.SidesMenu.Left;
        /// <summary>
        /// Highlighted pause-menu row. Each opening of the pause menu resets it to Resume, and
        /// HandleInput_PauseMenu moves it off rows that PauseMenu_HideInvite or
        /// PauseMenu_HideDifficulty hide.
        /// </summary>
        public static Enums.PauseMenu mPauseMenu_SelectedItem = Enums.PauseMenu.Resume;
        /// <summary>
        /// Chooses which pause sub-screen is shown and gets input: Main, Difficulty or Controls.
        /// Draw_PauseMenu and HandleInput_PauseMenu both branch on it before anything else.
        /// </summary>
        public static Enums.PauseMenuScreen mPauseMenuScreen = Enums.PauseMenuScreen.Main;
        /// <summary>
        /// Round-end selection, toggled between Play Again and Quit with wraparound.
        /// </summary>
        public static Enums.RoundEndMenu mRoundEndMenu_SelectedItem = Enums.RoundEndMenu.PlayAgain;

        /// <summary>
        /// The difficulty in force. It is set to Normal when a mode is chosen on the main menu,
        /// moved by the difficulty menu's navigation, and replaced when a different value is
        /// confirmed on the pause menu's Difficulty screen. The enum's MainMenu value doubles as
        /// the Back row.
        /// </summary>
        public static Enums.Difficulty mDifficulty_SelectedItem = Enums.Difficulty.Normal;
        /// <summary>
        /// Pause-menu draft of the difficulty. It is copied from mDifficulty_SelectedItem when the
        /// Difficulty screen opens, and it is written back only when A confirms a value that is
        /// neither Back nor the current difficulty.
        /// </summary>
        public static Enums.Difficulty mPauseMenu_Difficulty_SelectedItem = Enums.Difficulty.Normal;
        /// <summary>
        /// Current tutorial step. None means no tutorial is running, and
        /// Update_TutorialScrollingText returns at once in that case. Steps are normally changed
        /// through Tutorial_SetStep so the reveal counters and task flag change with them.
        /// </summary>
        public static Enums.TutorialStep mTutorialStep_SelectedItem = Enums.TutorialStep.None;

        /// <summary>
        /// Slide-out offset of the highlighted menu row. It grows by 0.005 per drawn frame until it
        /// reaches 0.1, and the row is shifted left by fifty times this value. Each navigation key
        /// sets it back to 0 so the new highlight slides out again.
        /// </summary>
        public static float mFluctuatingMenuItemScale = 0.0f;
        public static bool mIncreasing = true;
        /// <summary>
        /// Absolute index into Game1.mNetworkHelper.AvailableSessions of the highlighted session;
        /// the page of ten rows that is drawn is derived from it.
        /// </summary>
        public static int mSelectedSessionIndex = 0;
        /// <summary>
        /// Number of dots drawn after Searching, cycling 0, 1, 2, 3, 0 with one step per 500 ms
        /// timer period.
        /// </summary>
        public static int mPeriods = 0;
        /// <summary>
        /// Paces the Searching dots; the matchmaking draw restarts it for 500 ms whenever it has
        /// stopped.
        /// </summary>
        public static Timer mPeriodTimer = new Timer();

        /// <summary>
        /// True only when this frame drew the highlighted session row with open public slots.
        /// Draw_MatchmakingMenu recomputes it every frame and HandleInput_MatchmakingMenu joins
        /// only when it is set, so joining depends on a draw having run for the current list.
        /// </summary>
        public static bool mEnableJoin = false;

        /// <summary>
        /// Number of characters of the current tutorial message that are shown.
        /// Update_TutorialScrollingText raises it, Draw_TutorialDialog cuts the message to it, and
        /// Tutorial_SetStep and met tasks reset it to 0.
        /// </summary>
        public static int mTutorial_DisplayedChars = 0;
        /// <summary>
        /// Full length of the message from the last Draw_TutorialDialog call; the reveal stops once
        /// the shown count passes it.
        /// </summary>
        public static int mTutorial_DisplayedCharsTotalLength = 0;
        /// <summary>
        /// Game time of the last revealed character. TimeSpan.Zero means the next update reveals a
        /// character without waiting.
        /// </summary>
        public static TimeSpan mTutorial_LastCharAdded = TimeSpan.Zero;

        /// <summary>
        /// True while the player must perform a task for the current step. Tutorial_SetStep sets it
        /// for the task steps and HandleInput_Tutorial clears it when the goal is met. While it is
        /// set, the dialog shows red instructions with no Next prompt and A does not advance.
        /// </summary>
        public static bool mCheckTutorialTask = false;
        /// <summary>
        /// Game time at which the current countdown second began. Zero makes the next update start
        /// timing from that moment.
        /// </summary>
        public static TimeSpan mTutorial_CountDownStarted = TimeSpan.Zero;
        /// <summary>
        /// Seconds left on the tutorial countdown; the update that brings it to 0 fires the step's
        /// countdown event.
        /// </summary>
        public static int mTutorial_CountDownSeconds = 0;

        /// <summary>
        /// Scroll offset subtracted from the credits text's start position. Choosing Credits on the
        /// main menu sets it to 0, and Up lowers it by one per call while it is above 0.
        /// </summary>
        public static int mCreditsYPosition_Offset = 0;
        public static int mCreditsYPosition_MaxOffset = 510;

        /// <summary>
        /// Counter that runs while the tutorial message is fully shown: it is set back to 0 when it
        /// reaches 121, and Tutorial_SetStep also resets it.
        /// </summary>
        public static Int32 mTutorial_FlashingTextSwitch = 0;

        #region Title Menu

        /// <summary>
        /// Draws the title image centred horizontally, 150 px below the top of the safe area. It
        /// draws into a batch that is already open; every caller in this file wraps it in Begin and
        /// End.
        /// </summary>
        public static void Draw_Title()
        {
            try
            {
                // Centring subtracts half the source rectangle's width from the screen centre,
                // which is correct because the image is drawn at scale 1.
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Vector2(Shared.Center2D_Screen.X - ImageRectangles.PongImages.TitleFinal3.Width * 0.5f, Shared.mBounds2D_SafeArea.Top + 150), ImageRectangles.PongImages.TitleFinal3, Color.White);
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }

        }

        #endregion

        #region MainMenu

        /// <summary>
        /// Renders the main menu: the title, a translucent strip, then one row per entry with the
        /// selected row in yellow. The Purchase row is drawn only in trial mode, which pushes every
        /// later row down by one 38 px spacing.
        /// </summary>
        public static void Draw_MainMenu()
        {
            try
            {
                Vector2 _pos;
                int _ySpacing = 38;
                String _text = "";

                // NonPremultiplied blending applies the alpha in the colours passed to Draw as
                // plain transparency: 150 on the strip and 100 on the item bars.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Draw_Title();

                // Rows start 115 px in from the safe area's left edge and 20 px below screen
                // centre. The black strip at alpha 150 spans the full screen width and runs 230 px
                // down from the same Y, room for six rows of 38 px.
                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, Shared.mBounds2D_Screen.Center.Y + 20);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y, Shared.mBounds2D_Screen.Width, 230), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                // Purchase appears only in trial mode. HandleInput_MainMenu moves the selection
                // off Purchase outside trial mode so the highlight does not rest on a row that is
                // not drawn.
                if (Guide.IsTrialMode)
                {
                    _text = "Purchase";
                    Draw_MainMenuItem(_pos, _text, mMainMenu_SelectedItem == Enums.MainMenu.Purchase ? Color.Yellow : Color.White);
                    _pos.Y += _ySpacing;
                }

                _text = "Local Game";
                Draw_MainMenuItem(_pos, _text, mMainMenu_SelectedItem == Enums.MainMenu.Local ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Xbox Live";
                Draw_MainMenuItem(_pos, _text, mMainMenu_SelectedItem == Enums.MainMenu.XboxLive ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "System Link";
                Draw_MainMenuItem(_pos, _text, mMainMenu_SelectedItem == Enums.MainMenu.SystemLink ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Tutorial";
                Draw_MainMenuItem(_pos, _text, mMainMenu_SelectedItem == Enums.MainMenu.Tutorial ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Credits";
                Draw_MainMenuItem(_pos, _text, mMainMenu_SelectedItem == Enums.MainMenu.Credits ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Exit Game";
                Draw_MainMenuItem(_pos, _text, mMainMenu_SelectedItem == Enums.MainMenu.Exit ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;

                Shared.mSpriteBatch.End();

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Draws one menu row: a bar tinted with the row colour at alpha 100, and the caption 22 px
        /// right and 3 px down inside the bar at scale 1.1. Yellow marks the highlight, and only a
        /// yellow row grows and applies the shared slide-out offset, so each frame with a
        /// highlighted row advances mFluctuatingMenuItemScale once.
        /// </summary>
        private static void Draw_MainMenuItem(Vector2 position, String caption, Color color)
        {
            try
            {
                // The bar is drawn at 90% of its source width and 70% of its source height.
                Vector2 _scale = new Vector2(0.9f, 0.7f);

                if (color == Color.Yellow)
                {
                    // Trace: from 0 the value rises by 0.005 per frame and stops after about
                    // twenty frames near 0.1, when the left shift is about 0.1 × 50 = 5 px.
                    if (mFluctuatingMenuItemScale < 0.1f)
                    {
                        mFluctuatingMenuItemScale += 0.005f;
                    }
                    position.X -= (mFluctuatingMenuItemScale * 50);
                }

                Shared.mSpriteBatch.Draw(Textures.mPongImages, position, ImageRectangles.PongImages.MenuBar, new Color(color, 100), 0.0f, Vector2.Zero, _scale, SpriteEffects.None, 0.0f);
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption, new Vector2(position.X + 22, position.Y + 3), color, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Handles one controller on the main menu: Up and Down move the highlight with wraparound,
        /// and A or Start acts on it. Moving uses ++ and -- on the enum, so the enum values must
        /// run in the order the rows are drawn, with Purchase before Local. The lower bound is
        /// Purchase in trial mode and Local otherwise.
        /// </summary>
        public static void HandleInput_MainMenu(ControllerState cState, Game1 game)
        {
            try
            {
                // If the game is no longer in trial mode while Purchase is highlighted, the hidden
                // row is replaced by Local before any key is handled.
                if (!Guide.IsTrialMode && mMainMenu_SelectedItem == Enums.MainMenu.Purchase)
                {
                    mMainMenu_SelectedItem = Enums.MainMenu.Local;
                }

                if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                {
                    if (Guide.IsTrialMode)
                    {
                        // Trace: in trial mode Down on Exit wraps to Purchase; in the full version
                        // the same press wraps to Local, and Up on Local wraps to Exit.
                        if (mMainMenu_SelectedItem < Enums.MainMenu.Exit)
                            mMainMenu_SelectedItem++;
                        else
                            mMainMenu_SelectedItem = Enums.MainMenu.Purchase;
                    }
                    else
                    {
                        if (mMainMenu_SelectedItem < Enums.MainMenu.Exit)
                            mMainMenu_SelectedItem++;
                        else
                            mMainMenu_SelectedItem = Enums.MainMenu.Local;
                    }

                    // Restarts the slide-out for the newly highlighted row.
                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                {
                    if (Guide.IsTrialMode)
                    {
                        if (mMainMenu_SelectedItem > Enums.MainMenu.Purchase)
                            mMainMenu_SelectedItem--;
                        else
                            mMainMenu_SelectedItem = Enums.MainMenu.Exit;
                    }
                    else
                    {
                        if (mMainMenu_SelectedItem > Enums.MainMenu.Local)
                            mMainMenu_SelectedItem--;
                        else
                            mMainMenu_SelectedItem = Enums.MainMenu.Exit;
                    }

                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.A) || cState.IsButtonPressed(Buttons.Start))
                {
                    // Exit is the only choice that skips the confirmation sound.
                    if (mMainMenu_SelectedItem != Enums.MainMenu.Exit) Sounds.mCannonClip.Play(0.1f, 0f, 0f);

                    // The gamer signed in on the pressing controller, or null if there is none;
                    // only the Purchase case reads it.
                    SignedInGamer _signedInGamer = game.GetSignedInGamerForPlayerIndex(cState.PlayerIndex);

                    switch (mMainMenu_SelectedItem)
                    {
                        case Enums.MainMenu.Purchase:
                            // The marketplace needs a Live-enabled profile; without one an error
                            // message is set instead. Both branches queue HaltButtonInput for
                            // Game1.mIntInputDelay milliseconds, and HandleInput_SideMenu and
                            // HandleInput_GamePlay ignore buttons while such an entry exists.
                            if (_signedInGamer != null && _signedInGamer.IsSignedInToLive)
                            {
                                Variables.mTrialMessage = "";
                                Guide.ShowMarketplace(_signedInGamer.PlayerIndex);
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, Game1.mIntInputDelay);
                            }
                            else
                            {
                                Variables.mErrorMessage = "You must be signed in to an XBOX Live enabled profile to access the marketplace.";
                                Variables.mTrialMessage = "";
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, Game1.mIntInputDelay);
                            }
                            break;
                        case Enums.MainMenu.Local:
                            // The pressing controller becomes the storage-device player, and
                            // difficulty starts again at Normal each time a mode is chosen.
                            Variables.mStorageDevice_PlayerIndex = cState.PlayerIndex;
                            mDifficulty_SelectedItem = Enums.Difficulty.Normal;

                            Game1.mVariables.mGameState = Enums.GameState.DifficultyMenu;
                            break;
                        case Enums.MainMenu.XboxLive:
                        case Enums.MainMenu.SystemLink:

                            // Network modes are refused in trial mode. The return skips the state
                            // change, so the main menu stays up with the trial message and input
                            // halted.
                            if (Guide.IsTrialMode)
                            {
                                Variables.mTrialMessage = "Not available in Trial mode!\nPlease purchase the full version to access this feature.";
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, Game1.mIntInputDelay);

                                return;
                            }                           

                            Variables.mStorageDevice_PlayerIndex = cState.PlayerIndex;
                            mDifficulty_SelectedItem = Enums.Difficulty.Normal;

                            Game1.mVariables.mGameState = Enums.GameState.NetworkMenu;
                            break;
                        case Enums.MainMenu.Tutorial:
                            // The tutorial skips the difficulty menu and goes straight to side
                            // selection with the local players' playing flags reset.
                            Variables.mStorageDevice_PlayerIndex = cState.PlayerIndex;
                            mTutorialStep_SelectedItem = Enums.TutorialStep.None;

                            Game1.mVariables.mGameState = Enums.GameState.SidesMenu;
                            game.ResetLocalPlayersPlaying();
                            break;
                        case Enums.MainMenu.Credits:
                            Game1.mVariables.mGameState = Enums.GameState.CreditsScreen;
                            // The credits start from their initial position each time the screen
                            // opens.
                            mCreditsYPosition_Offset = 0;
                            break;
                        case Enums.MainMenu.Exit:

                            // In trial mode Exit raises the exit prompt, handled by
                            // HandleInput_ExitPrompt, instead of quitting at once.
                            if (Guide.IsTrialMode)
                            {
                                Variables.mShowExitPrompt = true;
                            }
                            else
                            {
                                game.Exit();
                            }

                            break;
                        default:
                            // Reached only for an enum value with no case; the catch below logs it
                            // and no state changes.
                            throw new Exception("Menu item not implemented");
                    }
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Handles the trial-mode exit prompt. A opens the marketplace for a Live-enabled profile
        /// and closes the prompt, B closes the prompt, and Y quits the game. A is ignored while the
        /// Guide is already visible, so a repeated press does not reopen it.
        /// </summary>
        public static void HandleInput_ExitPrompt(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.A) && !Guide.IsVisible)
                {
                    SignedInGamer _signedInGamer = game.GetSignedInGamerForPlayerIndex(cState.PlayerIndex);
    
                    if (_signedInGamer != null && _signedInGamer.IsSignedInToLive)
                    {
                        Guide.ShowMarketplace(cState.PlayerIndex);
                        Variables.mShowExitPrompt = false;
                    }
                    else
                    {
                        // Without a Live profile the prompt stays open, an error is shown and
                        // buttons are halted for the usual delay.
                        Variables.mErrorMessage = "You must be signed in to an XBOX Live enabled profile to access the marketplace.";
                        Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, Game1.mIntInputDelay);
                    }
                }
                else if (cState.IsButtonPressed(Buttons.B))
                {
                    Variables.mShowExitPrompt = false;
                }
                else if (cState.IsButtonPressed(Buttons.Y))
                {
                    game.Exit();
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        } 

        #endregion

        #region NetworkMenu

        /// <summary>
        /// Uses the same layout as Draw_MainMenu with three rows: Matchmaking, Create Match and
        /// Main Menu. Draw_MainMenuItem supplies the highlight slide-out.
        /// </summary>
        public static void Draw_NetworkMenu()
        {
            try
            {
                Vector2 _pos;
                int _ySpacing = 38;
                String _text = "";

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Draw_Title();

                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, Shared.mBounds2D_Screen.Center.Y + 20);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y, Shared.mBounds2D_Screen.Width, 230), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                _text = "Matchmaking";
                Draw_MainMenuItem(_pos, _text, mNetworkMenu_SelectedItem == Enums.NetworkMenu.Matchmaking ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Create Match";
                Draw_MainMenuItem(_pos, _text, mNetworkMenu_SelectedItem == Enums.NetworkMenu.CreateMatch ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Main Menu";
                Draw_MainMenuItem(_pos, _text, mNetworkMenu_SelectedItem == Enums.NetworkMenu.MainMenu ? Color.Yellow : Color.White);

                Shared.mSpriteBatch.End();

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Handles the submenu reached from Xbox Live or System Link. Matchmaking starts a session
        /// search for the pressing controller's gamer, Create Match goes to the match-type menu,
        /// and Main Menu or B goes back. Which network mode applies is still read from
        /// mMainMenu_SelectedItem.
        /// </summary>
        public static void HandleInput_NetworkMenu(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                {
                    if (mNetworkMenu_SelectedItem < Enums.NetworkMenu.MainMenu)
                        mNetworkMenu_SelectedItem++;
                    else
                        mNetworkMenu_SelectedItem = Enums.NetworkMenu.Matchmaking;

                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                {
                    if (mNetworkMenu_SelectedItem > Enums.NetworkMenu.Matchmaking)
                        mNetworkMenu_SelectedItem--;
                    else
                        mNetworkMenu_SelectedItem = Enums.NetworkMenu.MainMenu;

                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.A) || cState.IsButtonPressed(Buttons.Start))
                {
                    Sounds.mCannonClip.Play(0.1f, 0f, 0f);

                    switch (mNetworkMenu_SelectedItem)
                    {
                        case Enums.NetworkMenu.Matchmaking:
                            // ResetLocalPlayersPlaying runs before the pressing gamer is marked
                            // playing, so the Xbox Live checks below see that mark.
                            game.ResetLocalPlayersPlaying();
                            SignedInGamer _signedInGamer = game.GetSignedInGamerForPlayerIndex(cState.PlayerIndex);
                            if (_signedInGamer != null)
                            {
                                // The gamer's Tag is expected to hold its LocalPlayer; the as cast
                                // gives null for any other object.
                                LocalPlayer _player = _signedInGamer.Tag as LocalPlayer;
                                _player.m_IsPlaying = true;

                                // Xbox Live matchmaking refuses when any playing profile lacks
                                // Live or when more than one local player is playing. Each refusal
                                // sets an error, halts input and returns, so the state stays on
                                // the network menu.
                                if (mMainMenu_SelectedItem == Enums.MainMenu.XboxLive)
                                {
                                    if (game.CountNonLivePlayersPlaying() > 0)
                                    {
                                        Variables.mErrorMessage = "You must be signed in to xbox live to proceed with this profile.";
                                        Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, Game1.mIntInputDelay);
                                        return;
                                    }
                                    else if (game.CountLocalPlayersPlaying() > 1)
                                    {
                                        Variables.mErrorMessage = "A maximum of Only one local player is is allowed in Xbox Live matches.";
                                        Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, Game1.mIntInputDelay);
                                        return;
                                    }
                                }

                                // The state switches to the matchmaking screen, then the search
                                // starts; Draw_MatchmakingMenu lists its results from
                                // AvailableSessions.
                                Game1.mVariables.mGameState = Enums.GameState.MatchmakingMenu;
                                game.NetworkSession_SearchAvailable();
                            }
                            else
                            {
                                Variables.mErrorMessage = "You must be signed in on this controller to proceed.";
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, Game1.mIntInputDelay);
                            }                            
                            break;
                        case Enums.NetworkMenu.CreateMatch:
                            Game1.mVariables.mGameState = Enums.GameState.NetworkMatchTypeMenu;
                            break;
                        case Enums.NetworkMenu.MainMenu:
                            Game1.mVariables.mGameState = Enums.GameState.MainMenu;
                            break;
                        default:
                            throw new Exception("Menu item not implemented");
                    }
                }
                else if (cState.IsButtonPressed(Buttons.B))
                {
                   Game1.mVariables.mGameState = Enums.GameState.MainMenu;
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }
        #endregion

        #region NetworkMatchTypeMenu

        /// <summary>
        /// Shows Public Match, Invite Only and Back in the shared main-menu layout.
        /// </summary>
        public static void Draw_NetworkMatchTypeMenu()
        {
            try
            {
                Vector2 _pos;
                int _ySpacing = 38;
                String _text = "";

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Draw_Title();

                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, Shared.mBounds2D_Screen.Center.Y + 20);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y, Shared.mBounds2D_Screen.Width, 230), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                _text = "Public Match";
                Draw_MainMenuItem(_pos, _text, mNetworkMatchTypeMenu_SelectedItem == Enums.NetworkMatchTypeMenu.Public ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Invite Only";
                Draw_MainMenuItem(_pos, _text, mNetworkMatchTypeMenu_SelectedItem == Enums.NetworkMatchTypeMenu.InviteOnly ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Back";
                Draw_MainMenuItem(_pos, _text, mNetworkMatchTypeMenu_SelectedItem == Enums.NetworkMatchTypeMenu.NetworkMenu ? Color.Yellow : Color.White);

                Shared.mSpriteBatch.End();

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Both match types lead to the difficulty menu with the local players' playing flags
        /// reset, and the chosen type stays in mNetworkMatchTypeMenu_SelectedItem. Back and B
        /// return to the network menu. Navigation wraps between Public and the Back row as in the
        /// other menus.
        /// </summary>
        public static void HandleInput_NetworkMatchTypeMenu(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                {
                    if (mNetworkMatchTypeMenu_SelectedItem < Enums.NetworkMatchTypeMenu.NetworkMenu)
                        mNetworkMatchTypeMenu_SelectedItem++;
                    else
                        mNetworkMatchTypeMenu_SelectedItem = Enums.NetworkMatchTypeMenu.Public;

                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                {
                    if (mNetworkMatchTypeMenu_SelectedItem > Enums.NetworkMatchTypeMenu.Public)
                        mNetworkMatchTypeMenu_SelectedItem--;
                    else
                        mNetworkMatchTypeMenu_SelectedItem = Enums.NetworkMatchTypeMenu.NetworkMenu;

                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.A) || cState.IsButtonPressed(Buttons.Start))
                {
                    Sounds.mCannonClip.Play(0.1f, 0f, 0f);

                    switch (mNetworkMatchTypeMenu_SelectedItem)
                    {
                        case Enums.NetworkMatchTypeMenu.Public:
                        case Enums.NetworkMatchTypeMenu.InviteOnly:
                            Game1.mVariables.mGameState = Enums.GameState.DifficultyMenu;
                            game.ResetLocalPlayersPlaying();
                            break;
                        case Enums.NetworkMatchTypeMenu.NetworkMenu:
                            Game1.mVariables.mGameState = Enums.GameState.NetworkMenu;
                            break;
                        default:
                            throw new Exception("Menu item not implemented");
                    }
                }
                else if (cState.IsButtonPressed(Buttons.B))
                {
                    Game1.mVariables.mGameState = Enums.GameState.NetworkMenu;
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        #endregion

        #region DifficultyMenu

        /// <summary>
        /// Five rows: the four difficulties, then Main Menu, which is the MainMenu value of the
        /// same Difficulty enum. Five rows of 38 px fit within the 230 px strip.
        /// </summary>
        public static void Draw_DifficultyMenu()
        {
            try
            {
                Vector2 _pos;
                int _ySpacing = 38;
                String _text = "";

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Draw_Title();

                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, Shared.mBounds2D_Screen.Center.Y + 20);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y, Shared.mBounds2D_Screen.Width, 230), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                _text = "Easy";
                Draw_MainMenuItem(_pos, _text, mDifficulty_SelectedItem == Enums.Difficulty.Easy ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Normal";
                Draw_MainMenuItem(_pos, _text, mDifficulty_SelectedItem == Enums.Difficulty.Normal ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Hard";
                Draw_MainMenuItem(_pos, _text, mDifficulty_SelectedItem == Enums.Difficulty.Hard ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Insane";
                Draw_MainMenuItem(_pos, _text, mDifficulty_SelectedItem == Enums.Difficulty.Insane ? Color.Yellow : Color.White);
                _pos.Y += _ySpacing;
                _text = "Main Menu";
                Draw_MainMenuItem(_pos, _text, mDifficulty_SelectedItem == Enums.Difficulty.MainMenu ? Color.Yellow : Color.White);

                Shared.mSpriteBatch.End();

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Picking any difficulty moves on to side selection, but only for the Local, Xbox Live and
        /// System Link modes. Navigation has already stored the value in mDifficulty_SelectedItem,
        /// so A needs no assignment. Main Menu and B return to the main menu.
        /// </summary>
        public static void HandleInput_DifficultyMenu(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                {
                    if (mDifficulty_SelectedItem < Enums.Difficulty.MainMenu)
                        mDifficulty_SelectedItem++;
                    else
                        mDifficulty_SelectedItem = Enums.Difficulty.Easy;

                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                {
                    if (mDifficulty_SelectedItem > Enums.Difficulty.Easy)
                        mDifficulty_SelectedItem--;
                    else
                        mDifficulty_SelectedItem = Enums.Difficulty.MainMenu;

                    mFluctuatingMenuItemScale = 0.0f;
                    mIncreasing = false;

                    Sounds.mMenuSwitch.Play();
                }
                else if (cState.IsButtonPressed(Buttons.A) || cState.IsButtonPressed(Buttons.Start))
                {
                    Sounds.mCannonClip.Play(0.1f, 0f, 0f);

                    switch (mDifficulty_SelectedItem)
                    {
                        case Enums.Difficulty.Easy:
                        case Enums.Difficulty.Normal:
                        case Enums.Difficulty.Hard:
                        case Enums.Difficulty.Insane:
                            // Any other recorded mode reaches the throw, which is logged, and the
                            // state does not change.
                            switch (mMainMenu_SelectedItem)
                            {
                                case Enums.MainMenu.Local:
                                case Enums.MainMenu.XboxLive:
                                case Enums.MainMenu.SystemLink:
                                    Game1.mVariables.mGameState = Enums.GameState.SidesMenu;
                                    game.ResetLocalPlayersPlaying();
                                    break;
                                default:
                                    throw new Exception("Menu item not implemented");
                            }
                            break;
                        case Enums.Difficulty.MainMenu:
                            Game1.mVariables.mGameState = Enums.GameState.MainMenu;
                            break;
                        default:
                            throw new Exception("Menu item not implemented");
                    }
                }
                else if (cState.IsButtonPressed(Buttons.B))
                {
                    // B goes straight to the main menu, even when this menu was reached from the
                    // network match-type menu.
                    Game1.mVariables.mGameState = Enums.GameState.MainMenu;
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        #endregion

        #region MatchmakingMenu
        /// <summary>
        /// Draws the session browser. It shows a header row, an animated Searching message while
        /// Variables.mSearching is set, up to ten sessions of the current page with status, host
        /// gamertag, host side and difficulty, and a footer of button hints. It also recomputes
        /// mEnableJoin, which HandleInput_MatchmakingMenu depends on.
        /// </summary>
        public static void Draw_MatchmakingMenu()
        {
            try
            {
                String _text = "";
                float _xFactor;
                float _scale;
                int _ySpacing;

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Each column starts _xFactor of the table width after the previous one. With four
                // columns, 3 × 0.29 = 0.87 of the width is used by the offsets, leaving the last
                // column 13%.
                _xFactor = 0.29f;
                _scale = 0.9f;
                _ySpacing = 23;

                Draw_Title();

                Vector2 _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, Shared.mBounds2D_Screen.Center.Y - 50);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y, Shared.mBounds2D_Screen.Width, 230), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                // The table is 70% of the screen width and centred. On a 1280 px wide screen that
                // is 896 px starting at x 192, with columns about 260 px apart.
                int _width = (int)(Shared.mBounds2D_Screen.Width * 0.7f);
                Vector2 _tempPos = new Vector2(Shared.mBounds2D_Screen.Center.X - _width * 0.5f, _pos.Y);
                // Two thin white rules, 25 px apart, frame the header row.
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)_tempPos.X, (int)_tempPos.Y, _width, 3), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)_tempPos.X, (int)_tempPos.Y + 25, _width, 3), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                // _origPos keeps the table's left edge and top for the session rows, because
                // _tempPos is advanced across the header columns.
                Vector2 _origPos = _tempPos;

                _tempPos.X += 5;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Status", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);
                _tempPos.X += _width * _xFactor;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Host", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);
                _tempPos.X += _width * _xFactor;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Side", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);
                _tempPos.X += _width * _xFactor;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Difficulty", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);

                if (Variables.mSearching)
                {
                    // Each time the timer reports that it is no longer enabled, it is restarted
                    // for 500 ms and the dot count advances, so the dots change about twice a
                    // second.
                    mPeriodTimer.Update();
                    if (!mPeriodTimer.m_Enabled)
                    {
                        mPeriodTimer.Start(Shared.mGameTime.TotalGameTime, 500);
                        if (mPeriods < 3)
                        {
                            mPeriods++;
                        }
                        else
                        {
                            mPeriods = 0;
                        }
                    }
                    Vector2 _searchMsgPos = new Vector2(Shared.mBounds2D_Screen.Center.X, (Shared.mBounds2D_Screen.Center.Y + 70));
                    // Centring measures the word without dots, so the dots grow to the right and
                    // the word itself stays in place.
                    _searchMsgPos.X -= (Game1.mVariables.mFont_Felix_Titling_48.MeasureText("Searching", new Vector2(0.5f), Fonts.Felix_Titling_48.FontStyle.Regular).X * 0.5f);
                    Game1.mVariables.mFont_Felix_Titling_48.DrawText("Searching" + new String('.', mPeriods), _searchMsgPos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Left, new Vector2(0.5f));
                }

                #region session list
                // Page size: at most ten sessions are drawn.
                int _limit = 10;

                int _vStartIndex;
                float _xStart = _origPos.X;
                _origPos.Y += 10;
                // Cleared before the list is drawn, so join is enabled only when this frame shows
                // a joinable highlighted row.
                mEnableJoin = false;
                if (Game1.mNetworkHelper.AvailableSessions != null && Game1.mNetworkHelper.AvailableSessions.Count > 0)
                {
                    Color _color;
                    _vStartIndex = 0;
                    // Page start is the selected index rounded down to a multiple of ten. Index 13
                    // gives 10 and shows sessions 10 to 19; index 9 gives 0.
                    if (mSelectedSessionIndex >= _limit)
                    {
                        _vStartIndex = (mSelectedSessionIndex / _limit) * _limit;
                    }

                    // The loop ends at the end of the list or after ten rows, whichever comes
                    // first; _limit counts the rows still allowed.
                    for (int i = _vStartIndex; i < Game1.mNetworkHelper.AvailableSessions.Count && _limit > 0; i++)
                    {
                        _limit--;

                        _origPos.Y += _ySpacing;
                        _origPos.X = _xStart;

                        _color = Color.White;
                        if (mSelectedSessionIndex == i)
                            _color = Color.Yellow;

                        // A session is Joinable while it has open public gamer slots, and only
                        // that status on the highlighted row enables join.
                        if (Game1.mNetworkHelper.AvailableSessions[i].OpenPublicGamerSlots > 0)
                        {
                            _text = "Joinable";
                            if (mSelectedSessionIndex == i)
                            {
                                mEnableJoin = true;
                            }
                        }
                        else
                        {
                            _text = "Full";
                        }

                        _origPos.X += 5;
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);

                        _origPos.X += _width * _xFactor;
                        _text = Game1.mNetworkHelper.AvailableSessions[i].HostGamertag;
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);

                        _origPos.X += _width * _xFactor;
                        // The host-side property maps Left to Blue and any other value to Red, the
                        // same colours the side menu uses for its columns.
                        _text = Game1.mNetworkHelper.AvailableSessions[i].SessionProperties[(int)Enums.SearchProperties.HostSide].Value == (int)Enums.ScreenSide.Left ? "Blue" : "Red";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);

                        _origPos.X += _width * _xFactor;
                        // The difficulty property is cast back to the Difficulty enum and shown by
                        // its enum name.
                        _text = ((Enums.Difficulty)Game1.mNetworkHelper.AvailableSessions[i].SessionProperties[(int)Enums.SearchProperties.Difficulty].Value).ToString();
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);
                    }
                }
                else
                {
                    // The empty-list message appears only when no search is running, so an empty
                    // list during a search shows just the animation.
                    if (!Variables.mSearching)
                    {
                        _origPos.Y += _ySpacing;
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "No sessions found", new Vector2(_origPos.X + 5, _origPos.Y), Color.White, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);
                    }
                }

                #endregion

                #region footer
                // Footer hints sit 45 px in from the safe area's left and 75 px above its bottom,
                // 200 px apart with small nudges per button. Join is grey unless mEnableJoin is
                // set and Refresh is grey without sessions, the same conditions the input handler
                // uses.
                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 45, Shared.mBounds2D_SafeArea.Bottom - 75);

                float _z = 200;
                Screens.Draw_Button(Buttons.Y, _pos, " Create");

                _pos.X += _z;
                Screens.Draw_Button(Buttons.A, new Vector2(_pos.X + 10, _pos.Y), " Join", mEnableJoin ? Color.White : Color.Gray);

                _pos.X += _z;
                Screens.Draw_Button(Buttons.X, new Vector2(_pos.X - 20, _pos.Y), " Refresh", (Game1.mNetworkHelper.AvailableSessions != null && Game1.mNetworkHelper.AvailableSessions.Count > 0) ? Color.White : Color.Gray);

                _pos.X += _z;
                Screens.Draw_Button(Buttons.B, _pos, " Back", Color.White);

                _pos.X += _z;
                #endregion

                Shared.mSpriteBatch.End();
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }
        /// <summary>
        /// A five-column form of the session browser that adds a Connection column. Columns are
        /// 0.21 of the table width apart so five fit. It shares mPeriods, mPeriodTimer and
        /// mEnableJoin with Draw_MatchmakingMenu and uses the same paging and join rules.
        /// </summary>
        public static void Draw_MatchmakingMenu_old()
        {
            try
            {
                String _text = "";
                float _xFactor;
                float _scale;
                int _ySpacing;

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                _xFactor = 0.21f;
                _scale = 0.9f;
                _ySpacing = 23;

                Draw_Title();

                Vector2 _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, Shared.mBounds2D_Screen.Center.Y - 50);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y, Shared.mBounds2D_Screen.Width, 230), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                int _width = (int)(Shared.mBounds2D_Screen.Width * 0.7f);
                Vector2 _tempPos = new Vector2(Shared.mBounds2D_Screen.Center.X - _width * 0.5f, _pos.Y);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)_tempPos.X, (int)_tempPos.Y, _width, 3), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)_tempPos.X, (int)_tempPos.Y + 25, _width, 3), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Vector2 _origPos = _tempPos;

                _tempPos.X += 5;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Status", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);
                _tempPos.X += _width * _xFactor;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Host", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);
                _tempPos.X += _width * _xFactor;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Side", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);
                _tempPos.X += _width * _xFactor;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Difficulty", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);
                _tempPos.X += _width * _xFactor;
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Connection", new Vector2(_tempPos.X, _tempPos.Y), Color.White, 0f, Vector2.Zero, 1.1f, SpriteEffects.None, 0f);

                if (Variables.mSearching)
                {
                    mPeriodTimer.Update();
                    if (!mPeriodTimer.m_Enabled)
                    {
                        mPeriodTimer.Start(Shared.mGameTime.TotalGameTime, 500);
                        if (mPeriods < 3)
                        {
                            mPeriods++;
                        }
                        else
                        {
                            mPeriods = 0;
                        }
                    }
                    Vector2 _searchMsgPos = new Vector2(Shared.mBounds2D_Screen.Center.X, (Shared.mBounds2D_Screen.Center.Y + 70));
                    _searchMsgPos.X -= (Game1.mVariables.mFont_Felix_Titling_48.MeasureText("Searching", new Vector2(0.5f), Fonts.Felix_Titling_48.FontStyle.Regular).X * 0.5f);
                    Game1.mVariables.mFont_Felix_Titling_48.DrawText("Searching" + new String('.', mPeriods), _searchMsgPos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Left, new Vector2(0.5f));
                }

                #region session list
                int _limit = 10;

                int _vStartIndex;
                float _xStart = _origPos.X;
                _origPos.Y += 10;
                mEnableJoin = false;
                if (Game1.mNetworkHelper.AvailableSessions != null && Game1.mNetworkHelper.AvailableSessions.Count > 0)
                {
                    Color _color;
                    _vStartIndex = 0;
                    if (mSelectedSessionIndex >= _limit)
                    {
                        _vStartIndex = (mSelectedSessionIndex / _limit) * _limit;
                    }

                    for (int i = _vStartIndex; i < Game1.mNetworkHelper.AvailableSessions.Count && _limit > 0; i++)
                    {
                        _limit--;

                        _origPos.Y += _ySpacing;
                        _origPos.X = _xStart;

                        _color = Color.White;
                        if (mSelectedSessionIndex == i)
                            _color = Color.Yellow;

                        if (Game1.mNetworkHelper.AvailableSessions[i].OpenPublicGamerSlots > 0)
                        {
                            _text = "Joinable";
                            if (mSelectedSessionIndex == i)
                            {
                                mEnableJoin = true;
                            }
                        }
                        else
                        {
                            _text = "Full";
                        }

                        _origPos.X += 5;
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);

                        _origPos.X += _width * _xFactor;
                        _text = Game1.mNetworkHelper.AvailableSessions[i].HostGamertag;
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);

                        _origPos.X += _width * _xFactor;
                        _text = Game1.mNetworkHelper.AvailableSessions[i].SessionProperties[(int)Enums.SearchProperties.HostSide].Value == (int)Enums.ScreenSide.Left ? "Blue" : "Red";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);

                        _origPos.X += _width * _xFactor;
                        _text = ((Enums.Difficulty)Game1.mNetworkHelper.AvailableSessions[i].SessionProperties[(int)Enums.SearchProperties.Difficulty].Value).ToString();
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);

                        _origPos.X += _width * _xFactor;
                        // Connection rating from quality of service: Poor if the average round
                        // trip exceeds 250 ms or upstream is under 3500 bytes per second, Good if
                        // the round trip exceeds 125 ms, otherwise Excellent. Example: 180 ms with
                        // 5000 bytes per second is Good, and 100 ms with 3000 bytes per second is
                        // Poor.
                        if (Game1.mNetworkHelper.AvailableSessions[i].QualityOfService.AverageRoundtripTime.TotalMilliseconds > 250.0f || Game1.mNetworkHelper.AvailableSessions[i].QualityOfService.BytesPerSecondUpstream < 3500)
                        {
                            _text = "Poor";
                        }
                        else if (Game1.mNetworkHelper.AvailableSessions[i].QualityOfService.AverageRoundtripTime.TotalMilliseconds > 125.0f)
                        {
                            _text = "Good";
                        }
                        else
                        {
                            _text = "Excellent";
                        }
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, new Vector2(_origPos.X, _origPos.Y), _color, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);
                    }
                }
                else
                {
                    if (!Variables.mSearching)
                    {
                        _origPos.Y += _ySpacing;
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "No sessions found", new Vector2(_origPos.X + 5, _origPos.Y), Color.White, 0f, Vector2.Zero, _scale, SpriteEffects.None, 0f);
                    }
                }

                #endregion

                #region footer
                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 45, Shared.mBounds2D_SafeArea.Bottom - 75);

                float _z = 200;
                Screens.Draw_Button(Buttons.Y, _pos, " Create");

                _pos.X += _z;
                Screens.Draw_Button(Buttons.A, new Vector2(_pos.X + 10, _pos.Y), " Join", mEnableJoin ? Color.White : Color.Gray);

                _pos.X += _z;
                Screens.Draw_Button(Buttons.X, new Vector2(_pos.X - 20, _pos.Y), " Refresh", (Game1.mNetworkHelper.AvailableSessions != null && Game1.mNetworkHelper.AvailableSessions.Count > 0) ? Color.White : Color.Gray);

                _pos.X += _z;
                Screens.Draw_Button(Buttons.B, _pos, " Back", Color.White);

                _pos.X += _z;
                #endregion

                Shared.mSpriteBatch.End();
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Moves the highlight through AvailableSessions without wraparound, and handles join,
        /// create, refresh and back. Up and Down play the switch sound only when the index actually
        /// changes.
        /// </summary>
        public static void HandleInput_MatchmakingMenu(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                {
                    if (Game1.mNetworkHelper.AvailableSessions != null)
                    {
                        // Down stops at Count − 1. With an empty list that bound is −1, so the
                        // index stays where it is.
                        if (mSelectedSessionIndex < Game1.mNetworkHelper.AvailableSessions.Count - 1)
                        {
                            mSelectedSessionIndex++;
                            Sounds.mMenuSwitch.Play();
                        }
                    }
                }
                else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                {
                    if (Game1.mNetworkHelper.AvailableSessions != null)
                    {
                        if (mSelectedSessionIndex > 0)
                        {
                            mSelectedSessionIndex--;
                            Sounds.mMenuSwitch.Play();
                        }
                    }
                }
                else if (mEnableJoin && cState.IsButtonPressed(Buttons.A))
                {
                    // Join requires mEnableJoin from this frame's draw. It raises the joining
                    // overlay and queues JoinSelectedSession one second later instead of joining
                    // inside input handling.
                    Variables.mShowJoining = true;
                    Game1.mQueueManager.Add(Enums.GameQueueTarget.JoinSelectedSession, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalSeconds, 1);
                    Sounds.mMenuForward.Play();
                }
                else if (cState.IsButtonPressed(Buttons.Y))
                {
                    // Y (Create) moves to the match-type menu, abandons the search and resets the
                    // local players' playing flags set when matchmaking began.
                    Game1.mVariables.mGameState = Enums.GameState.NetworkMatchTypeMenu;
                    game.NetworkSession_AbortSearch();
                    game.ResetLocalPlayersPlaying();
                }
                else if (cState.IsButtonPressed(Buttons.X))
                {
                    // Refresh aborts the search and starts a new one. It is allowed only while
                    // some sessions are listed, matching the grey footer hint.
                    if (Game1.mNetworkHelper.AvailableSessions != null && Game1.mNetworkHelper.AvailableSessions.Count > 0)
                    {
                        game.NetworkSession_AbortSearch();
                        game.NetworkSession_SearchAvailable();
                        Sounds.mMenuForward.Play();
                    }
                }
                else if (cState.IsButtonPressed(Buttons.B))
                {
                    // Backing out resets the selection to the first session and leaves Matchmaking
                    // highlighted on the network menu.
                    mSelectedSessionIndex = 0;
                    Game1.mVariables.mGameState = Enums.GameState.NetworkMenu;
                    mNetworkMenu_SelectedItem = Enums.NetworkMenu.Matchmaking;
                    game.NetworkSession_AbortSearch();
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }
        #endregion

        #region CreditsScreen
        /// <summary>
        /// Draws a scrolling credits block inside a 270 px window whose top is 70 px above screen
        /// centre. The text starts at the window's bottom edge minus mCreditsYPosition_Offset, and
        /// opaque black bars above and below the window hide text outside it. The title is then
        /// drawn in a second batch so it sits over the top bar.
        /// </summary>
        public static void Draw_CreditsScreen()
        {
            try
            {
                Vector2 _pos;

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, Shared.mBounds2D_Screen.Center.Y + 20);
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y, Shared.mBounds2D_Screen.Width, 230), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                int _windowHeight = 270;
                // On a 720 px high screen the window runs from y 290 to 560, and at offset 0 the
                // first heading sits at 560, the bottom edge.
                int _windowTop = Shared.mBounds2D_Screen.Center.Y - 70;

                _pos = new Vector2(Shared.mBounds2D_SafeArea.Center.X, _windowTop + _windowHeight - mCreditsYPosition_Offset);
                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Developed By", _pos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.75f));
                _pos.Y += 60;
                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Jordan Example", _pos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.45f));
                _pos.Y += 60;

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Additional Art", _pos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.75f));
                _pos.Y += 60;
                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Casey Sample", _pos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.45f));
                _pos.Y += 60;

                Game1.mVariables.mFont_Lucida_Console_20.DrawText("For the latest games, news and updates from Example Studio", _pos, Fonts.Lucida_Console_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.7f));
                _pos.Y += 20;

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("visit www.studio.example", _pos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.5f));
                _pos.Y += 60;

                Game1.mVariables.mFont_Lucida_Console_20.DrawText("Also available on XBOX Indie Games", _pos, Fonts.Lucida_Console_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.7f));
                _pos.Y += 20;

                // The box art is drawn at 58% scale and centred by subtracting half of its scaled
                // width from the text's centre X.
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Vector2((_pos.X - ImageRectangles.PongImages.xboxboxart.Width * 0.58f * 0.5f), _pos.Y), ImageRectangles.PongImages.xboxboxart, Color.White, 0f, Vector2.Zero, new Vector2(0.58f, 0.58f), SpriteEffects.None, 0f);

                _pos = new Vector2(Shared.mBounds2D_SafeArea.Left + 115, _windowTop);
                // Opaque masks: one from the screen top down to the window top, and one from the
                // window bottom down a full screen height. They are drawn after the text, so they
                // cover it.
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, (int)_pos.Y), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 255));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y + _windowHeight, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 255));

                Shared.mSpriteBatch.End();

                // A new batch after End makes the title draw after, and over, the masks.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Draw_Title();

                Shared.mSpriteBatch.End();
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }
        /// <summary>
        /// Up on either stick or the pad lowers the scroll offset by one per call, down to 0, using
        /// the IsButtonPressed overload with true as its second argument. A, Start or B returns to
        /// the main menu.
        /// </summary>
        public static void HandleInput_CreditsScreen(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.LeftThumbstickUp, true) || cState.IsButtonPressed(Buttons.RightThumbstickUp, true) || cState.IsButtonPressed(Buttons.DPadUp, true))
                {
                    if (mCreditsYPosition_Offset > 0)
                        mCreditsYPosition_Offset--;
                }
                else if (cState.IsButtonPressed(Buttons.A) || cState.IsButtonPressed(Buttons.Start) || cState.IsButtonPressed(Buttons.B))
                {
                    Game1.mVariables.mGameState = Enums.GameState.MainMenu;
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }
        #endregion

        #region Round End Menu

        /// <summary>
        /// Draws the match-over panel: a grey translucent strip 130 px tall, the heading, and two
        /// options whose origin is half their measured size so each string is centred on _pos.
        /// </summary>
        public static void Draw_RoundEndMenu()
        {
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                float _ySpacing = 30f;
                String _text = "";

                Vector2 _pos = new Vector2(Shared.Center2D_Screen.X, Shared.mBounds2D_SafeArea.Center.Y - 50);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y - 15, Shared.mBounds2D_Screen.Width, 130), ImageRectangles.PongImages.WhiteBox, new Color(50, 50, 50, 150));

                _text = "MATCH OVER";
                Game1.mVariables.mFont_Felix_Titling_48.DrawText(_text, _pos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.5f));

                // Two spacings put the first option 60 px below the heading.
                _pos.Y += _ySpacing;
                _pos.Y += _ySpacing;

                _text = "Play Again";
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mRoundEndMenu_SelectedItem == Enums.RoundEndMenu.PlayAgain ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                _pos.Y += _ySpacing;
                _text = "Main Menu";
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mRoundEndMenu_SelectedItem == Enums.RoundEndMenu.Quit ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                _pos.Y += _ySpacing;

                Shared.mSpriteBatch.End();

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Round-end input. Up and Down toggle between the two options without sounds, and A acts
        /// on the selection. Play Again ends the session's game when this machine is host; Quit
        /// leaves through Game1's QuitGame.
        /// </summary>
        public static void HandleInput_RoundEndMenu(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                {
                    if (mRoundEndMenu_SelectedItem < Enums.RoundEndMenu.Quit)
                        mRoundEndMenu_SelectedItem++;
                    else
                        mRoundEndMenu_SelectedItem = Enums.RoundEndMenu.PlayAgain;
                }
                else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                {
                    if (mRoundEndMenu_SelectedItem > Enums.RoundEndMenu.PlayAgain)
                        mRoundEndMenu_SelectedItem--;
                    else
                        mRoundEndMenu_SelectedItem = Enums.RoundEndMenu.Quit;
                }
                else if (cState.IsButtonPressed(Buttons.A))
                {
                    switch (mRoundEndMenu_SelectedItem)
                    {
                        case Enums.RoundEndMenu.PlayAgain:

                            // Only the host ends the game; on other machines Play Again has no
                            // effect in this handler.
                            if (Game1.mNetworkHelper.NetworkSession.IsHost)
                            {
                                Game1.mNetworkHelper.NetworkSession.EndGame();
                            }

                            break;
                        case Enums.RoundEndMenu.Quit:
                            Game1.mVariables.mGame.QuitGame();
                            break;
                        default:
                            throw new Exception("Menu item not implemented");
                    }
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        #endregion

        #region Sides Menu

        /// <summary>
        /// Draws side selection: a heading for the current mode, a strip labelled BLUE, NOT PLAYING
        /// and RED, and a card for each signed-in gamer in the column of its LocalPlayer side, one
        /// 75 px row per gamer. Start is drawn enabled when at least one gamer is playing.
        /// </summary>
        public static void Draw_SideMenu()
        {
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                bool _canStart = false;
                float _ySpacing = 75;
                Vector2 _pos = new Vector2(Shared.Center2D_Screen.X, Shared.mBounds2D_SafeArea.Top + 160);
                String _text = "";
                // The heading comes from the recorded mode; any other mode leaves it empty.
                switch (mMainMenu_SelectedItem)
                {
                    case Enums.MainMenu.Local:
                        _text = "LOCAL GAME";
                        break;
                    case Enums.MainMenu.XboxLive:
                        _text = "XBOX LIVE";
                        break;
                    case Enums.MainMenu.SystemLink:
                        _text = "SYSTEM LINK";
                        break;
                    case Enums.MainMenu.Tutorial:
                        _text = "TUTORIAL";
                        break;
                    default:
                        break;
                }

                Game1.mVariables.mFont_Felix_Titling_48.DrawText(_text, new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_SafeArea.Top + 50), Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center);
                                
                // Cards are 220 × 72 px and gamer pictures 55 × 55 px, inset 6 and 7 px, with the
                // gamertag beside the picture.
                Point _playerPicture_dims = new Point(220, 72);
                Point _picture_dims = new Point(55, 55);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y - 15, Shared.mBounds2D_Screen.Width, 35), ImageRectangles.PongImages.whiteBar, new Color(0, 0, 0, 150));

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("BLUE", new Vector2(Shared.mBounds2D_SafeArea.Left + 150, (int)_pos.Y - 15), Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.5f));
                Game1.mVariables.mFont_Felix_Titling_48.DrawText("NOT PLAYING", new Vector2(Shared.mBounds2D_SafeArea.Center.X, (int)_pos.Y - 15), Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.5f));
                Game1.mVariables.mFont_Felix_Titling_48.DrawText("RED", new Vector2(Shared.mBounds2D_SafeArea.Right - 150, (int)_pos.Y - 15), Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.5f));
                _pos.Y += 20;

                // Every signed-in gamer gets a row whatever column it is in, so rows stack in the
                // order Gamer.SignedInGamers lists them.
                foreach (SignedInGamer _gamer in Gamer.SignedInGamers)
                {
                    LocalPlayer _player = _gamer.Tag as LocalPlayer;
                    int _x = 0;
                    switch (_player.m_side)
                    {
                        case Enums.ScreenSide.Left:
                            // Left cards start half a picture width (55 / 2 = 27 px) in from the
                            // safe area's left edge.
                            _x = Shared.mBounds2D_SafeArea.Left + _picture_dims.X / 2;
                            Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(_x, (int)_pos.Y, _playerPicture_dims.X, _playerPicture_dims.Y), ImageRectangles.PongImages.Player_BG_Black, Color.White);
                            Shared.mSpriteBatch.Draw(_player.Picture, new Rectangle(_x + 6, (int)_pos.Y + 7, _picture_dims.X, _picture_dims.Y), Color.Gray);
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _player.GamerTag, new Vector2(_x + 10 + _picture_dims.X, _pos.Y + 7), Color.White);
                            break;
                        case Enums.ScreenSide.Right:
                            // Right cards end 22 px inside the safe area's right edge: the offset
                            // is 1.1 × 220 = 242 px for a 220 px card.
                            _x = Shared.mBounds2D_SafeArea.Right - (int)(_playerPicture_dims.X * 1.1f);
                            Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(_x, (int)_pos.Y, _playerPicture_dims.X, _playerPicture_dims.Y), ImageRectangles.PongImages.Player_BG_Black, Color.White);
                            Shared.mSpriteBatch.Draw(_player.Picture, new Rectangle(_x + 6, (int)_pos.Y + 7, _picture_dims.X, _picture_dims.Y), Color.Gray);
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _player.GamerTag, new Vector2(_x + 10 + _picture_dims.X, _pos.Y + 7), Color.White);
                            break;
                        case Enums.ScreenSide.None:
                            // Gamers without a side are centred under NOT PLAYING.
                            _x = Shared.mBounds2D_SafeArea.Center.X - _playerPicture_dims.X / 2;
                            Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(_x, (int)_pos.Y, _playerPicture_dims.X, _playerPicture_dims.Y), ImageRectangles.PongImages.Player_BG_Black, Color.White);
                            Shared.mSpriteBatch.Draw(_player.Picture, new Rectangle(_x + 6, (int)_pos.Y + 7, _picture_dims.X, _picture_dims.Y), Color.Gray);
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _player.GamerTag, new Vector2(_x + 10 + _picture_dims.X, _pos.Y + 7), Color.White);
                            break;
                    }
                    
                    _pos.Y += _ySpacing;

                    if (_player.m_IsPlaying)
                    {
                        _canStart = true;
                    }
                }

                // The limit message shows while a ShowLocalPlayerLimitMessage queue entry exists,
                // which HandleInput_SideMenu adds for two seconds. Its wording follows the
                // recorded mode.
                if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowLocalPlayerLimitMessage))
                {
                    switch (mMainMenu_SelectedItem)
                    {
                        case Enums.MainMenu.XboxLive:
                            Game1.Draw_MenuCaption("Only one local player is is allowed in Xbox Live.");
                            break;
                        case Enums.MainMenu.SystemLink:
                            Game1.Draw_MenuCaption("Only one local player is is allowed in System Link.");
                            break;
                        default:
                            Game1.Draw_MenuCaption("A maximum of two players are allowed in Local or Tutorial matches."); 
                            break;
                    }
                }
                
                // Footer: Start, the sign-in hint and Back, 280 px apart, with the last one pushed
                // 25 px further.
                Vector2 _footerPos = new Vector2(Shared.mBounds2D_SafeArea.Left + 45, Shared.mBounds2D_SafeArea.Bottom - 75);

                float _z = 280;
                Screens.Draw_Button(Buttons.Start, _footerPos, " Start", _canStart ? Color.White : Color.Gray);

                _footerPos.X += _z;
                Screens.Draw_Button(Buttons.X, new Vector2(_footerPos.X - 50, _footerPos.Y), " Sign In To Join");
                
                _footerPos.X += (_z + 25);
                Screens.Draw_Button(Buttons.B, _footerPos, " Back");

                Shared.mSpriteBatch.End();

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Moves one local player between the Left, None and Right columns and handles back,
        /// sign-in and start. Unlike the other menu handlers it takes a LocalPlayer and reads that
        /// player's own controller state, so each signed-in player moves their own card.
        /// </summary>
        public static void HandleInput_SideMenu(LocalPlayer player, Game1 game)
        {
            try
            {

                // All buttons are ignored while a HaltButtonInput entry is queued.
                if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput))
                {
                    return;
                }

                // Left from Right goes to None and stops playing. Left from None takes the Left
                // side only if no profile holds it. Trace: a player on Right presses Left twice,
                // moving first to None, then to Left if it is free. Pressing Left while already on
                // Left finds the side held by the player itself, so nothing happens.
                if (player.m_ControllerState.IsButtonPressed(Buttons.LeftThumbstickLeft) || player.m_ControllerState.IsButtonPressed(Buttons.RightThumbstickLeft) || player.m_ControllerState.IsButtonPressed(Buttons.DPadLeft))
                {
                    if (player.m_side == Enums.ScreenSide.Right)
                    {
                        player.m_side = Enums.ScreenSide.None;
                        player.m_IsPlaying = false;

                        Sounds.mMenuSwitch.Play();
                    }
                    else if (game.CountProfilesForSide(Enums.ScreenSide.Left) <= 0)
                    {
                        // In the networked modes a second playing local player is refused and the
                        // two-second limit message is shown. The message is queued only once even
                        // if the key is pressed again. Local and Tutorial allow both sides to be
                        // filled.
                        if ((mMainMenu_SelectedItem != Enums.MainMenu.Local && mMainMenu_SelectedItem != Enums.MainMenu.Tutorial) && game.CountLocalPlayersPlaying() >= 1)
                        {
                            if (!Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowLocalPlayerLimitMessage))
                            {
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.ShowLocalPlayerLimitMessage, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalSeconds, 2);
                            }
                        }
                        else
                        {
                            player.m_side = Enums.ScreenSide.Left;
                            player.m_IsPlaying = true;
                            Sounds.mMenuSwitch.Play();
                        }
                    }
                }
                else if (player.m_ControllerState.IsButtonPressed(Buttons.LeftThumbstickRight) || player.m_ControllerState.IsButtonPressed(Buttons.RightThumbstickRight) || player.m_ControllerState.IsButtonPressed(Buttons.DPadRight))
                {
                    // Mirror of the Left case for the Right side.
                    if (player.m_side == Enums.ScreenSide.Left)
                    {
                        player.m_side = Enums.ScreenSide.None;
                        player.m_IsPlaying = false;

                        Sounds.mMenuSwitch.Play();
                    }
                    else if (game.CountProfilesForSide(Enums.ScreenSide.Right) <= 0)
                    {
                        if ((mMainMenu_SelectedItem != Enums.MainMenu.Local && mMainMenu_SelectedItem != Enums.MainMenu.Tutorial) && game.CountLocalPlayersPlaying() >= 1)
                        {
                            if (!Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowLocalPlayerLimitMessage))
                            {
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.ShowLocalPlayerLimitMessage, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalSeconds, 2);
                            }
                        }
                        else
                        {
                            player.m_side = Enums.ScreenSide.Right;
                            player.m_IsPlaying = true;
                            Sounds.mMenuSwitch.Play();
                        }
                    }
                }
                else if (player.m_ControllerState.IsButtonPressed(Buttons.B))
                {
                    // Back returns to the menu that led here: the network menu for Xbox Live and
                    // System Link, otherwise the main menu.
                    if (mMainMenu_SelectedItem == Enums.MainMenu.XboxLive || mMainMenu_SelectedItem == Enums.MainMenu.SystemLink)
                    {
                        Game1.mVariables.mGameState = Enums.GameState.NetworkMenu;
                    }
                    else
                    {
                        Game1.mVariables.mGameState = Enums.GameState.MainMenu;
                    }
                }
                else if (player.m_ControllerState.IsButtonPressed(Buttons.X) && !Guide.IsVisible)
                {
                    // Opens the sign-in panel with four panes; when the mode is Xbox Live only
                    // online profiles are offered.
                    Guide.ShowSignIn(4, mMainMenu_SelectedItem == Enums.MainMenu.XboxLive);
                }
                else if (player.m_ControllerState.IsButtonPressed(Buttons.Start))
                {
                    // Only a player who has taken a side can start the match.
                    if (player.m_IsPlaying)
                    {
                        if (mMainMenu_SelectedItem == Enums.MainMenu.Local || mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                        {
                            Variables.mShowLoading = true;
                            // Local and Tutorial raise the loading overlay and queue local session
                            // creation 500 ms later.
                            Game1.mQueueManager.Add(Enums.GameQueueTarget.CreateSession_Local, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, 500);
                        }
                        else
                        {
                            // Networked modes repeat the trial and Xbox Live profile checks here,
                            // because sides and sign-ins can change on this screen. These refusals
                            // set a message but do not halt input.
                            if (Guide.IsTrialMode)
                            {
                                Variables.mTrialMessage = "Not available in Trial mode!\nPlease purchase the full version to access this feature.";
                                return;
                            }

                            if (mMainMenu_SelectedItem == Enums.MainMenu.XboxLive)
                            {
                                if (game.CountNonLivePlayersPlaying() > 0)
                                {
                                    Variables.mErrorMessage = "You must be signed in to xbox live to proceed with this profile.";
                                    return;
                                }
                                else if (game.CountLocalPlayersPlaying() > 1)
                                {
                                    Variables.mErrorMessage = "A maximum of Only one local player is is allowed in Xbox Live matches.";
                                    return;
                                }
                            }

                            Variables.mShowLoading = true;
                            // Both networked modes queue the same CreateSession_XboxLive target.
                            Game1.mQueueManager.Add(Enums.GameQueueTarget.CreateSession_XboxLive, Shared.mGameTime.TotalGameTime, Shared.Interval.TotalMilliseconds, 500);
                            Sounds.mMenuForward.Play();
                        }
                    }                    
                }              
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        } 
        #endregion

        #region Tutorial Dialog

        /// <summary>
        /// Draws the tutorial dialog for the current step. It picks the message and whether it is a
        /// red warning, sizes a white box to it, draws control hints, then draws the message
        /// revealed up to mTutorial_DisplayedChars characters, with A/B prompts once no task is
        /// pending. Update_TutorialScrollingText advances the reveal against the full length this
        /// method stores.
        /// </summary>
        public static void Draw_TutorialDialog()
        {
            try
            {
                int _width = 400;
                int _height = 180;
                // The box is 400 px wide, centred on screen, with its top 117 px below the safe
                // area's top (65% of 180). The starting height of 180 is replaced once the message
                // is measured.
                Rectangle _rect = new Rectangle(Shared.mBounds2D_Screen.Center.X - (int)(_width * 0.5f), Shared.mBounds2D_SafeArea.Top + (int)(_height * 0.65f), _width, _height);
                String _message = "";
                int _endSpeed = 60;
                bool _warn = false;

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                switch (mTutorialStep_SelectedItem)
                {
                    case Enums.TutorialStep.Welcome:
                        _message = "Welcome to the Tutorial!";
                        break;
                    case Enums.TutorialStep.PaddleMovement_Explanation1:
                        _message = "The first thing you should know about\nInferno Ball is how to move your paddle.";
                        break;
                    case Enums.TutorialStep.PaddleMovement_Explanation2:
                        _message = "Your paddle is moved by pressing the\nleft thumbstick up or down.";
                        break;
                    case Enums.TutorialStep.PaddleMovement_MoveUp:
                        if (mCheckTutorialTask)
                        {
                            _warn = true;
                            _message = "Move your paddle to the top of the screen.";
                        }
                        else
                        {
                            _message = "You did it!";
                        }
                        break;
                    case Enums.TutorialStep.PaddleMovement_MoveDown:
                        if (mCheckTutorialTask)
                        {
                            _warn = true;
                            _message = "Move to the bottom of the screen!";
                        }
                        else
                        {
                            _message = "Wow, you sure are a fast learner!";
                        }
                        break;
                    case Enums.TutorialStep.PaddleMovement_Deflect_Explanation:
                        _message = "Now that you know how to move your\npaddle you can deflect the ball by\nblocking it with your paddle.";
                        break;
                    // During the deflect task the message counts down; with 3 seconds left it
                    // reads Deflect the ball in 3. When the count is 0 while the task is pending,
                    // the message stays empty and neither box nor text is drawn.
                    case Enums.TutorialStep.PaddleMovement_Deflect:
                        if (!mCheckTutorialTask || mTutorial_CountDownSeconds > 0)
                        {
                            if (mCheckTutorialTask)
                            {
                                _warn = true;
                                _message = "Deflect the ball in " + mTutorial_CountDownSeconds;
                            }
                            else
                            {
                                _message = "Well done!";
                            }
                        }
                        break;
                    case Enums.TutorialStep.FiringDualCannons_Explanation1:
                        _message = "Now it's time to learn how to use your\nDual Cannons.";
                        break;
                    case Enums.TutorialStep.FiringDualCannons_Explanation2:
                        _message = "Your Dual Cannons can be aimed by\nholding the right thumbstick in the\ndirection you wish to shoot.";
                        break;
                    case Enums.TutorialStep.FiringDualCannons:
                        if (mCheckTutorialTask)
                        {
                            _warn = true;
                            _message = "Aim with the Right Thumbstick and \nPull the Right Trigger to fire your\nDual Cannons and hit the ball.";
                        }
                        else
                        {
                            _message = "Wow, you're a Natural!\n\nKeep in mind that your Dual Cannons\ncannot shoot beyond the center of the\nscreen.";
                        }
                        break;
                    case Enums.TutorialStep.FiringBlaster_Explanation1:
                        _message = "Aim your Dual Cannons to change the\nvelocity of the ball strategically.";
                        break;
                    case Enums.TutorialStep.FiringBlaster_Explanation2:
                        _message = "Goals can be scored by blasting the ball\npast your opponents paddle when there\nis an opening.";
                        break;
                    case Enums.TutorialStep.FiringBlaster:
                        if (mCheckTutorialTask)
                        {
                            _warn = true;
                            _message = "Line up with the ball and shoot it with\nyour Blast Cannon.";
                        }
                        else
                        {
                            _message = "Nicely done!\n\nKeep in mind that your Blast Cannon\ncannot shoot beyond the center of the\nscreen.";
                        }
                        break;
                    case Enums.TutorialStep.ChargeMeter_Explanation1:
                        _message = "The meter beneath your name at the top\nof the screen displays your weapons'\nenergy.";
                        break;
                    case Enums.TutorialStep.ChargeMeter_Explanation2:
                        _message = "The meter slowly regenerates when\nyour weapons have not been fired\nfor a short period of time.";
                        break;
                    case Enums.TutorialStep.ChargeMeter_Explanation3:
                        _message = "If the meter is completely depleted\na 5 second cooldown period will pass\nbefore the meter will begin to\nregenerate and will do so at a much\nfaster rate.";
                        break;
                    case Enums.TutorialStep.Supercharged_Explanation1:
                        _message = "Last but not least, let's learn about\nSupercharged mode.";
                        break;
                    case Enums.TutorialStep.Supercharged_Explanation2:
                        _message = "Your paddle will be Supercharged anytime\nthat both the top and bottom borders of\nthe arena are your color.";
                        break;
                    case Enums.TutorialStep.Supercharged_Explanation3:
                        _message = "When the ball bounces off of a border\nit will change to the color of the last\nplayer to hit the ball.";
                        break;
                    case Enums.TutorialStep.Supercharged_Explanation4:
                        _message = "When your paddle is Supercharged:\n - your Energy will fully recharge\n   and does not deplete when your\n   weapons are fired\n - your Blast Cannon will fire twice\n   as fast and twice as far";
                        break;
                    case Enums.TutorialStep.Supercharged:
                        _warn = true;
                        _message = "Your paddle is now Supercharged, so\nfire away!";
                        break;
                    case Enums.TutorialStep.Finished:
                        _message = "That's it, you're ready to play Inferno Ball.\nGood luck!";
                        break;
                    default:
                        break;
                }

                // Height is the message's measured height plus 70 px, which leaves room for the
                // button row drawn 45 px above the box's bottom.
                _rect.Height = (int)Game1.mVariables.spriteFont_Arial.MeasureString(_message).Y + 70;
                
                // An empty message draws no box, as on the None step or the deflect step after its
                // countdown.
                if (!String.IsNullOrEmpty(_message))
                {
                    Shared.mSpriteBatch.Draw(Textures.mPongImages, _rect, ImageRectangles.PongImages.Player_BG, new Color(Color.White, 255));
                }

                int _z = 45;
                float _scale = 0.8f;
                // Control hints sit at the box's lower left; the task steps show them only while
                // the task is pending.
                switch (mTutorialStep_SelectedItem)
                {
                    case Enums.TutorialStep.PaddleMovement_Explanation2:
                        Screens.Draw_Button(Buttons.LeftStick, new Vector2(_rect.Left + 20, _rect.Bottom - _z), " Move", Color.Black, _scale);
                        break;
                    case Enums.TutorialStep.PaddleMovement_MoveUp:
                        if (mCheckTutorialTask)
                        {
                            Screens.Draw_Button(Buttons.LeftStick, new Vector2(_rect.Left + 20, _rect.Bottom - _z), " Move Up", Color.Black, _scale);
                        }

                        break;
                    case Enums.TutorialStep.PaddleMovement_MoveDown:
                        if (mCheckTutorialTask)
                        {
                            Screens.Draw_Button(Buttons.LeftStick, new Vector2(_rect.Left + 20, _rect.Bottom - _z), " Move Down", Color.Black, _scale);
                        }
                        break;
                    case Enums.TutorialStep.PaddleMovement_Deflect:
                        if (!mCheckTutorialTask || mTutorial_CountDownSeconds > 0)
                        {
                            if (mCheckTutorialTask) Screens.Draw_Button(Buttons.LeftStick, new Vector2(_rect.Left + 20, _rect.Bottom - _z), " Move", Color.Black, _scale);
                        }

                        break;
                    case Enums.TutorialStep.FiringDualCannons_Explanation2:
                        Screens.Draw_Button(Buttons.RightStick, new Vector2(_rect.Left + 20, _rect.Bottom - _z), " Aim", Color.Black, _scale);
                        break;
                    case Enums.TutorialStep.FiringDualCannons:
                        if (mCheckTutorialTask)
                        {
                            Screens.Draw_Button(Buttons.RightStick, new Vector2(_rect.Left + 20, _rect.Bottom - _z), " Aim     +", Color.Black, _scale);
                            Screens.Draw_Button(Buttons.RightTrigger, new Vector2(_rect.Left + 180, _rect.Bottom - _z), "Fire", Color.Black, _scale);
                        }
                        break;
                    case Enums.TutorialStep.FiringBlaster:
                        if (mCheckTutorialTask)
                        {
                            Screens.Draw_Button(Buttons.LeftStick, new Vector2(_rect.Left + 20, _rect.Bottom - _z), " Move    +", Color.Black, _scale);
                            Screens.Draw_Button(Buttons.LeftTrigger, new Vector2(_rect.Left + 195, _rect.Bottom - _z), "Fire", Color.Black, _scale);
                        }
                        break;
                    default:
                        break;
                }

                // The full length is stored before truncation, so Update_TutorialScrollingText can
                // tell when the reveal is complete.
                mTutorial_DisplayedCharsTotalLength = _message.Length;
                if (mTutorial_DisplayedChars < mTutorial_DisplayedCharsTotalLength)
                {
                    // Trace: a 24-character message with 10 revealed draws its first 10
                    // characters; once the count reaches 24 or more, the whole message is drawn.
                    _message = _message.Substring(0, mTutorial_DisplayedChars);
                }

                if (!String.IsNullOrEmpty(_message))
                {
                    // Warnings are drawn in red and other messages in black, 25 px right of and 20
                    // px below the box's top-left corner.
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _message, new Vector2(_rect.Left + 25, _rect.Y + 20), _warn ? Color.Red : Color.Black);

                    // The Next, End and Replay prompts appear only when no task is pending. During
                    // a task, HandleInput_Tutorial does not read A for advancing.
                    if (!mCheckTutorialTask)
                    {
                        if (mTutorialStep_SelectedItem == Enums.TutorialStep.Finished)
                        {
                            Screens.Draw_Button(Buttons.A, new Vector2(_rect.Right - 235, _rect.Bottom - _z), "Replay", Color.Black, _scale);
                            Screens.Draw_Button(Buttons.B, new Vector2(_rect.Right - 105, _rect.Bottom - _z), "Exit", Color.Black, _scale);
                        }
                        else if (mTutorialStep_SelectedItem == Enums.TutorialStep.Supercharged)
                        {
                            Screens.Draw_Button(Buttons.A, new Vector2(_rect.Right - 105, _rect.Bottom - _z), "End", Color.Black, _scale);
                        }
                        else
                        {
                            Screens.Draw_Button(Buttons.A, new Vector2(_rect.Right - 105, _rect.Bottom - _z), "Next", Color.Black, _scale);
                        }
                    }
                }

                // The flashing counter runs only once the message is fully revealed; when it
                // reaches 121 it goes back to 0.
                if (mTutorial_DisplayedChars >= mTutorial_DisplayedCharsTotalLength)
                {
                    mTutorial_FlashingTextSwitch++;
                    if (mTutorial_FlashingTextSwitch > (_endSpeed * 2))
                    {
                        mTutorial_FlashingTextSwitch = 0;
                    }
                }

                Shared.mSpriteBatch.End();

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Drives the tutorial from one player's input. While no task is pending, A moves to the
        /// next step through Tutorial_SetStep. While a task is pending, the paddle always takes
        /// input and the step's goal is tested on every call. When a goal is met, the task flag
        /// clears and the reveal restarts so the success message types out.
        /// </summary>
        public static void HandleInput_Tutorial(ControllerState cState, NetworkPlayer player, Game1 game)
        {
            try
            {
                // The paddle on the player's side; it stays null for a player with no side.
                Paddle _paddle = null;
                if (player.m_side == Enums.ScreenSide.Left)
                {
                    _paddle = Game1.mVariables.Paddle_Left;
                }
                else if (player.m_side == Enums.ScreenSide.Right)
                {
                    _paddle = Game1.mVariables.Paddle_Right;
                }

                if (!mCheckTutorialTask)
                {
                    switch (mTutorialStep_SelectedItem)
                    {
                        case Enums.TutorialStep.Welcome:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.PaddleMovement_Explanation1);
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_Explanation1:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.PaddleMovement_Explanation2);
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_Explanation2:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.PaddleMovement_MoveUp);
                            }
                            // On this explanation step the paddle already moves, so the player can
                            // try the stick before the task starts.
                            _paddle.HandleInput(player.m_ControllerState);
                            break;
                        case Enums.TutorialStep.PaddleMovement_MoveUp:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.PaddleMovement_MoveDown);
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_MoveDown:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.PaddleMovement_Deflect_Explanation);
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_Deflect_Explanation:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.PaddleMovement_Deflect);
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_Deflect:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.FiringDualCannons_Explanation1);
                            }
                            break;
                        case Enums.TutorialStep.FiringDualCannons_Explanation1:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.FiringDualCannons_Explanation2);
                            }
                            break;
                        case Enums.TutorialStep.FiringDualCannons_Explanation2:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.FiringDualCannons);
                            }
                            break;
                        case Enums.TutorialStep.FiringDualCannons:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                // Leaving the dual-cannon step resets both paddles before the
                                // blaster lessons.
                                Game1.mVariables.Paddle_Left.ResetPlayer();
                                Game1.mVariables.Paddle_Right.ResetPlayer();
                                Tutorial_SetStep(Enums.TutorialStep.FiringBlaster_Explanation1);
                            }
                            break;
                        case Enums.TutorialStep.FiringBlaster_Explanation1:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.FiringBlaster_Explanation2);
                            }
                            break;
                        case Enums.TutorialStep.FiringBlaster_Explanation2:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.FiringBlaster);
                            }
                            break;
                        case Enums.TutorialStep.FiringBlaster:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.ChargeMeter_Explanation1);
                            }
                            break;
                        case Enums.TutorialStep.ChargeMeter_Explanation1:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.ChargeMeter_Explanation2);
                            }
                            break;
                        case Enums.TutorialStep.ChargeMeter_Explanation2:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.ChargeMeter_Explanation3);
                            }
                            break;
                        case Enums.TutorialStep.ChargeMeter_Explanation3:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.Supercharged_Explanation1);
                            }
                            break;
                        case Enums.TutorialStep.Supercharged_Explanation1:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.Supercharged_Explanation2);
                            }
                            break;
                        case Enums.TutorialStep.Supercharged_Explanation2:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.Supercharged_Explanation3);
                            }
                            break;
                        case Enums.TutorialStep.Supercharged_Explanation3:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.Supercharged_Explanation4);
                            }
                            break;
                        case Enums.TutorialStep.Supercharged_Explanation4:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                // Both borders are painted in the player's colour to set up the
                                // Supercharged step: Blue for Left, Red for Right.
                                if (player.m_side == Enums.ScreenSide.Left)
                                {
                                    Game1.mVariables.mBorderColor_Top = Color.Blue;
                                    Game1.mVariables.mBorderColor_Bottom = Color.Blue;
                                }
                                else if (player.m_side == Enums.ScreenSide.Right)
                                {
                                    Game1.mVariables.mBorderColor_Top = Color.Red;
                                    Game1.mVariables.mBorderColor_Bottom = Color.Red;
                                }
                                Tutorial_SetStep(Enums.TutorialStep.Supercharged);
                            }
                            break;
                        case Enums.TutorialStep.Supercharged:
                            if (cState.IsButtonPressed(Buttons.A))
                            {
                                Tutorial_SetStep(Enums.TutorialStep.Finished);
                            }
                            // On the Supercharged step the paddle keeps playing while the dialog
                            // waits for A.
                            _paddle.HandleInput(player.m_ControllerState);
                            break;
                        case Enums.TutorialStep.Finished:
                            if (cState.IsButtonPressed(Buttons.B))
                            {
                                // B on the last step ends the tutorial through QuitGame.
                                game.QuitGame();
                            }
                            else if (cState.IsButtonPressed(Buttons.A))
                            {
                                // Replay returns to Welcome and restores zero goals, reset paddles
                                // and white borders, undoing the Supercharged setup.
                                mTutorialStep_SelectedItem = Enums.TutorialStep.Welcome;
                                Game1.mVariables.Paddle_Left.m_goals = 0;
                                Game1.mVariables.Paddle_Right.m_goals = 0;
                                Game1.mVariables.Paddle_Left.ResetPlayer();
                                Game1.mVariables.Paddle_Right.ResetPlayer();
                                Game1.mVariables.mBorderColor_Top = Color.White;
                                Game1.mVariables.mBorderColor_Bottom = Color.White;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    _paddle.HandleInput(player.m_ControllerState);
                    switch (mTutorialStep_SelectedItem)
                    {
                        case Enums.TutorialStep.PaddleMovement_MoveUp:
                            // Move Up is met when one more move at the paddle's bar speed would
                            // reach the top bound plus the ball padding, so the goal counts just
                            // before the paddle touches the edge.
                            if ((_paddle.PositionAdjusted_RectanglePolar.Top - Paddle.BarSpeed(_paddle)) <= Game1.mVariables.mSpriteBounds.Top + Ball.mBoundsPadding)
                            {
                                mCheckTutorialTask = false;
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_MoveDown:
                            // Move Down uses the bottom bound with 20 px more padding than Move Up
                            // uses at the top.
                            if ((_paddle.PositionAdjusted_RectanglePolar.Bottom + Paddle.BarSpeed(_paddle)) >= Game1.mVariables.mSpriteBounds.Bottom - (Ball.mBoundsPadding + 20))
                            {
                                mCheckTutorialTask = false;
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_Deflect:
                            // Deflect is met when this paddle hit the ball last and the ball has
                            // crossed into the opponent's half: x above 0 for Left, below 0 for
                            // Right. A fresh ball is spawned for the next step.
                            if (Game1.mVariables.mBallManager.m_Ball.m_LastHitBy == _paddle.m_side)
                            {
                                if (_paddle.m_side == Enums.ScreenSide.Left)
                                {
                                    if (Game1.mVariables.mBallManager.m_Ball.Center_Cartesian.X > 0)
                                    {
                                        Game1.mVariables.mBallManager.SpawnBall();
                                        mCheckTutorialTask = false;
                                    }
                                }
                                else if (_paddle.m_side == Enums.ScreenSide.Right)
                                {
                                    if (Game1.mVariables.mBallManager.m_Ball.Center_Cartesian.X < 0)
                                    {
                                        Game1.mVariables.mBallManager.SpawnBall();
                                        mCheckTutorialTask = false;
                                    }
                                }
                            }
                            else
                            {
                                // ball has either not been hit or we stopped the ball
                                if (mTutorial_CountDownSeconds == 0 && Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian.X == 0)
                                {
                                    // Restarting the step reruns the 3-second countdown, whose end
                                    // launches the ball again through
                                    // Tutorial_TriggerCountdownEvent.
                                    Tutorial_SetStep(Enums.TutorialStep.PaddleMovement_Deflect);
                                }
                            }
                            break;
                        case Enums.TutorialStep.PaddleMovement_Deflect_Explanation:
                            break;
                        case Enums.TutorialStep.FiringDualCannons_Explanation1:
                            break;
                        case Enums.TutorialStep.FiringDualCannons_Explanation2:
                            break;
                        case Enums.TutorialStep.FiringDualCannons:
                            break;
                        case Enums.TutorialStep.FiringBlaster:
                            break;
                        default:
                            break;
                    }

                    // A met goal restarts the text reveal, so the step's success message types out
                    // from its first character.
                    if (!mCheckTutorialTask)
                    {
                        mTutorial_DisplayedChars = 0;
                    }
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Arms the countdown with the given number of seconds and stamps the current game time;
        /// Update_TutorialScrollingText then lowers it one second at a time.
        /// </summary>
        private static void Tutorial_StartCountdown(int seconds)
        {
            try
            {
                mTutorial_CountDownSeconds = seconds;
                mTutorial_CountDownStarted = Shared.mGameTime.TotalGameTime;
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }
        /// <summary>
        /// Runs when the countdown reaches 0. On the deflect step it sets the ball's cartesian x
        /// speed to 30 units toward the first local network gamer's side: negative for Left,
        /// positive for Right. Because it reads LocalGamers[0], the tutorial player is taken to be
        /// the session's first local gamer.
        /// </summary>
        private static void Tutorial_TriggerCountdownEvent()
        {
            try
            {
                switch (mTutorialStep_SelectedItem)
                {
                    case Enums.TutorialStep.PaddleMovement_Deflect:
                        if ((Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Tag as NetworkPlayer).m_side == Enums.ScreenSide.Left)
                        {
                            Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian.X = -30f;
                        }
                        else
                        {
                            Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian.X = 30f;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Per-frame tutorial timing: it ticks the countdown and reveals the dialog text one
        /// character at a time. It does nothing while no tutorial step is active.
        /// </summary>
        public static void Update_TutorialScrollingText()
        {
            try
            {
                if (mTutorialStep_SelectedItem == Enums.TutorialStep.None)
                    return;

                if (mTutorial_CountDownSeconds > 0)
                {
                    if (mTutorial_CountDownStarted == TimeSpan.Zero)
                    {
                        mTutorial_CountDownStarted = Shared.mGameTime.TotalGameTime;
                    }
                    else
                    {
                        // A second is counted once more than 1000 ms have passed since the stamp,
                        // and the stamp moves to the current time, so each tick is measured from
                        // the previous one. Trace: from 3, ticks at about 1, 2 and 3 seconds give
                        // 2, 1 and 0.
                        if (Shared.SubtractTime(mTutorial_CountDownStarted) > 1000)
                        {
                            mTutorial_CountDownSeconds--;
                            mTutorial_CountDownStarted = Shared.mGameTime.TotalGameTime;
                        }
                    }
                    // This check sits inside the test for a positive count, so the event fires
                    // once, on the update that takes the count to 0.
                    if (mTutorial_CountDownSeconds == 0)
                    {
                        Tutorial_TriggerCountdownEvent();
                    }
                }

                // A character is added at most once per update and only after more than 5 ms; at
                // 60 frames a second that is one character per frame.
                int _milliseconds = 5;

                // While paused, the stamp is kept at the current time, so the gap tested below is
                // 0 and the reveal holds.
                if (Variables.mPaused)
                {
                    mTutorial_LastCharAdded = Shared.mGameTime.TotalGameTime;
                }

                // The count may run one past the message length before this stops it.
                if (mTutorial_DisplayedCharsTotalLength < mTutorial_DisplayedChars) return;

                if (mTutorial_LastCharAdded == TimeSpan.Zero || Shared.SubtractTime(Shared.mGameTime.TotalGameTime, mTutorial_LastCharAdded) > _milliseconds)
                {
                    mTutorial_LastCharAdded = Shared.mGameTime.TotalGameTime;
                    mTutorial_DisplayedChars++;
                    // A scroll tick sound plays on every fourth character.
                    if (mTutorial_DisplayedChars % 4 == 0)
                    {
                        Sounds.mScrollingText.Play(0.2f, -0.1f, 0f);
                    }
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        #endregion

        #region Sets the Tutorial step and resets variables necessary for animation
        /// <summary>
        /// Task steps set mCheckTutorialTask. The deflect step also starts a 3-second countdown,
        /// and the two cannon steps shift the ball 150 units along its cartesian y axis.
        /// </summary>
        public static void Tutorial_SetStep(Enums.TutorialStep step)
        {
            try
            {
                mTutorialStep_SelectedItem = step;

                // Zero makes the first character appear on the next update.
                mTutorial_LastCharAdded = TimeSpan.Zero;
                mTutorial_DisplayedChars = 0;
                mTutorial_FlashingTextSwitch = 0;
                switch (step)
                {
                    case Enums.TutorialStep.PaddleMovement_MoveUp:
                    case Enums.TutorialStep.PaddleMovement_MoveDown:
                        mCheckTutorialTask = true;
                        break;
                    case Enums.TutorialStep.PaddleMovement_Deflect:
                        mCheckTutorialTask = true;
                        Tutorial_StartCountdown(3);
                        break;
                    case Enums.TutorialStep.FiringDualCannons:
                        mCheckTutorialTask = true;
                        Game1.mVariables.mBallManager.m_Ball.m_position_cartesian.Y -= 150;
                        break;
                    case Enums.TutorialStep.FiringBlaster:
                        mCheckTutorialTask = true;
                        Game1.mVariables.mBallManager.m_Ball.m_position_cartesian.Y -= 150;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }
        #endregion

        #region Pausemenu
        /// <summary>
        /// Invite Friends shows only outside the Local and Tutorial modes, when this machine hosts
        /// a player-match session that is still in the lobby with a single gamer; any other
        /// condition hides it. It reads Game1.mNetworkHelper.NetworkSession directly, so a session
        /// must exist when it is evaluated.
        /// </summary>
        private static bool PauseMenu_HideInvite
        {
            get
            {
                return (mMainMenu_SelectedItem == Enums.MainMenu.Tutorial
                    || Game1.mNetworkHelper.NetworkSession.SessionState != NetworkSessionState.Lobby
                    || Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.PlayerMatch
                    || !Game1.mNetworkHelper.NetworkSession.IsHost
                    || mMainMenu_SelectedItem == Enums.MainMenu.Local
                    || Game1.mNetworkHelper.NetworkSession.AllGamers.Count > 1);
            }
        }
        /// <summary>
        /// The Difficulty row shows only outside the tutorial, while the session is in the lobby,
        /// on the host.
        /// </summary>
        private static bool PauseMenu_HideDifficulty
        {
            get
            {
                return (mMainMenu_SelectedItem == Enums.MainMenu.Tutorial
                    || Game1.mNetworkHelper.NetworkSession.SessionState != NetworkSessionState.Lobby
                    || !Game1.mNetworkHelper.NetworkSession.IsHost);
            }
        }

        /// <summary>
        /// Draws the pause overlay in one of three forms chosen by mPauseMenuScreen. It calls
        /// neither Begin nor End, so it draws into a batch the caller has open. The Main screen
        /// lists Resume, the optional Difficulty and Invite Friends rows, Controls and a quit row
        /// whose label depends on the session; the Difficulty screen lists the four difficulties
        /// and Back.
        /// </summary>
        public static void Draw_PauseMenu()
        {
            try
            {
                if (mPauseMenuScreen == Enums.PauseMenuScreen.Controls)
                {
                    Draw_ControlsMenu();
                    return;
                }

                float _ySpacing = 30f;
                String _text = "";

                bool _hideInvite = PauseMenu_HideInvite;
                bool _hideDifficulty = PauseMenu_HideDifficulty;

                Vector2 _pos = new Vector2(Shared.Center2D_Screen.X, Shared.mBounds2D_SafeArea.Center.Y - 50);

                // Panel height is 160 px, plus 70 on the Difficulty screen, or plus 30 for each
                // optional row shown on the Main screen. Example: a lone host in a player-match
                // lobby sees both optional rows and a 220 px panel.
                int _height = 160;
                if (mPauseMenuScreen == Enums.PauseMenuScreen.Difficulty)
                {
                    _height += 70;
                }
                else
                {
                    if (!_hideInvite)
                    {
                        _height += (int)_ySpacing;
                    }
                    if (!_hideDifficulty)
                    {
                        _height += (int)_ySpacing;
                    }

                }
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y - 15, Shared.mBounds2D_Screen.Width, _height), ImageRectangles.PongImages.WhiteBox, new Color(0, 0, 0, 220));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y - 15, Shared.mBounds2D_Screen.Width, 3), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)_pos.Y - 15 + _height, Shared.mBounds2D_Screen.Width, 3), ImageRectangles.PongImages.whiteBar, new Color(255, 255, 255, 150));

                // Heading: GAME PAUSED for a local game in play, GAME MENU for a networked game in
                // play, LOBBY MENU otherwise.
                if (Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                {
                    if (Game1.mNetworkHelper.NetworkSession.SessionType == NetworkSessionType.Local)
                    {
                        _text = "GAME PAUSED";
                    }
                    else
                    {
                        _text = "GAME MENU";
                    }
                }
                else
                {
                    _text = "LOBBY MENU";
                }
                Game1.mVariables.mFont_Felix_Titling_48.DrawText(_text, _pos, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.5f));

                _pos.Y += _ySpacing;
                _pos.Y += _ySpacing;

                switch (mPauseMenuScreen)
                {
                    case Enums.PauseMenuScreen.Main:
                        _text = "Resume";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_SelectedItem == Enums.PauseMenu.Resume ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        if (!_hideDifficulty)
                        {
                            _text = "Difficulty";
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_SelectedItem == Enums.PauseMenu.Difficulty ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                            _pos.Y += _ySpacing;
                        }
                        if (!_hideInvite)
                        {
                            _text = "Invite Friends";
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_SelectedItem == Enums.PauseMenu.InviteFriends ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                            _pos.Y += _ySpacing;
                        }
                        _text = "Controls";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_SelectedItem == Enums.PauseMenu.Controls ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        // The quit row's label follows the session: Exit Lobby in the lobby, Leave
                        // Match for a non-host, Exit Tutorial for the tutorial's host, End Match
                        // for any other host.
                        if (Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            _text = "Exit Lobby";
                        }
                        else if (!Game1.mNetworkHelper.NetworkSession.IsHost)
                        {
                            _text = "Leave Match";
                        }
                        else if (mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                        {
                            _text = "Exit Tutorial";
                        }
                        else
                        {
                            _text = "End Match";
                        }
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_SelectedItem == Enums.PauseMenu.Quit ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        break;

                    case Enums.PauseMenuScreen.Difficulty:
                        // The Difficulty screen uses five rows 25 px apart, 125 px in all.
                        _ySpacing = 25f;
                        _text = "Easy";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_Difficulty_SelectedItem == Enums.Difficulty.Easy ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        _text = "Normal";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_Difficulty_SelectedItem == Enums.Difficulty.Normal ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        _text = "Hard";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_Difficulty_SelectedItem == Enums.Difficulty.Hard ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        _text = "Insane";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_Difficulty_SelectedItem == Enums.Difficulty.Insane ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        _text = "Back";
                        Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, _text, _pos, mPauseMenu_Difficulty_SelectedItem == Enums.Difficulty.MainMenu ? Color.Yellow : Color.White, 0f, Game1.mVariables.spriteFont_Arial.MeasureString(_text) * 0.5f, 1f, SpriteEffects.None, 0f);
                        _pos.Y += _ySpacing;
                        break;
                    default:
                        break;
                }

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// Sends input to the active pause screen. On Difficulty, A returns to Main and applies a
        /// changed difficulty. On Main, navigation skips hidden rows and A acts on the highlighted
        /// row. B or Start leaves the Difficulty screen or closes the menu.
        /// </summary>
        public static void HandleInput_PauseMenu(ControllerState cState, Game1 game)
        {
            try
            {
                if (mPauseMenuScreen == Enums.PauseMenuScreen.Controls)
                {
                    HandleInput_ControlsMenu(cState, game);
                }
                else if (mPauseMenuScreen == Enums.PauseMenuScreen.Difficulty)
                {
                    if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                    {
                        if (mPauseMenu_Difficulty_SelectedItem < Enums.Difficulty.MainMenu)
                            mPauseMenu_Difficulty_SelectedItem++;
                        else
                            mPauseMenu_Difficulty_SelectedItem = Enums.Difficulty.Easy;

                        Sounds.mMenuSwitch.Play();
                    }
                    else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                    {
                        if (mPauseMenu_Difficulty_SelectedItem > Enums.Difficulty.Easy)
                            mPauseMenu_Difficulty_SelectedItem--;
                        else
                            mPauseMenu_Difficulty_SelectedItem = Enums.Difficulty.MainMenu;

                        Sounds.mMenuSwitch.Play();
                    }
                    else if (cState.IsButtonPressed(Buttons.A))
                    {
                        mPauseMenuScreen = Enums.PauseMenuScreen.Main;
                        
                        // Choosing Back, or the difficulty already in force, only returns to the
                        // Main screen. A new value is applied in steps: a networked host queues a
                        // reliable SendDifficultyToClient message, the session's Difficulty
                        // property is updated so session lists show it, both paddles reload their
                        // stats, and the menu closes with play resumed.
                        if (mPauseMenu_Difficulty_SelectedItem != Enums.Difficulty.MainMenu && mPauseMenu_Difficulty_SelectedItem != mDifficulty_SelectedItem)
                        {
                            Sounds.mCannonClip.Play(0.1f, 0f, 0f);

                            mDifficulty_SelectedItem = mPauseMenu_Difficulty_SelectedItem;

                            if (Game1.mNetworkHelper.NetworkSession.IsHost && Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local)
                            {
                                Game1.mNetworkHelper.ServerMessages.Add(NetworkMessage.MessageType.SendDifficultyToClient, SendDataOptions.Reliable);
                            }
                            Game1.mNetworkHelper.NetworkSession.SessionProperties[(int)Enums.SearchProperties.Difficulty] = (int)mDifficulty_SelectedItem;
                            Game1.mVariables.Paddle_Left.PlayerStats_Load();
                            Game1.mVariables.Paddle_Right.PlayerStats_Load();
                            
                            Variables.mPaused = false;
                            Variables.mShowPauseMenu = false;
                        }
                    }
                    else if (cState.IsButtonPressed(Buttons.B) || cState.IsButtonPressed(Buttons.Start))
                    {
                        mPauseMenuScreen = Enums.PauseMenuScreen.Main;
                    }
                }
                else
                {
                    bool _hideInvite = PauseMenu_HideInvite;
                    bool _hideDifficulty = PauseMenu_HideDifficulty;

                    // Visibility can change between inputs, for example when another gamer joins
                    // and Invite is hidden, so a hidden selection falls back to Resume before
                    // navigating.
                    if (_hideInvite && mPauseMenu_SelectedItem == Enums.PauseMenu.InviteFriends)
                    {
                        mPauseMenu_SelectedItem = Enums.PauseMenu.Resume;
                    }
                    if (_hideDifficulty && mPauseMenu_SelectedItem == Enums.PauseMenu.Difficulty)
                    {
                        mPauseMenu_SelectedItem = Enums.PauseMenu.Resume;
                    }

                    if (cState.IsButtonPressed(Buttons.LeftThumbstickDown) || cState.IsButtonPressed(Buttons.RightThumbstickDown) || cState.IsButtonPressed(Buttons.DPadDown))
                    {
                        if (mPauseMenu_SelectedItem < Enums.PauseMenu.Quit)
                            mPauseMenu_SelectedItem++;
                        else
                            mPauseMenu_SelectedItem = Enums.PauseMenu.Resume;

                        // Down skips hidden rows by jumping to Controls. This relies on the enum
                        // order Resume, Difficulty, InviteFriends, Controls, Quit, which matches
                        // the drawing order. Trace with both optional rows hidden: Resume steps to
                        // Difficulty, which is hidden, so the selection lands on Controls.
                        if (_hideInvite && mPauseMenu_SelectedItem == Enums.PauseMenu.InviteFriends || _hideDifficulty && mPauseMenu_SelectedItem == Enums.PauseMenu.Difficulty)
                        {
                            mPauseMenu_SelectedItem = Enums.PauseMenu.Controls;
                        }

                        Sounds.mMenuSwitch.Play();
                    }
                    else if (cState.IsButtonPressed(Buttons.LeftThumbstickUp) || cState.IsButtonPressed(Buttons.RightThumbstickUp) || cState.IsButtonPressed(Buttons.DPadUp))
                    {
                        if (mPauseMenu_SelectedItem > Enums.PauseMenu.Resume)
                            mPauseMenu_SelectedItem--;
                        else
                            mPauseMenu_SelectedItem = Enums.PauseMenu.Quit;

                        // Up skips the other way: a hidden Invite falls to Difficulty, and a
                        // hidden Difficulty falls to Resume. Trace with both hidden, starting on
                        // Controls: InviteFriends, then Difficulty, then Resume.
                        if (_hideInvite && mPauseMenu_SelectedItem == Enums.PauseMenu.InviteFriends)
                        {
                            mPauseMenu_SelectedItem = Enums.PauseMenu.Difficulty;
                        }
                        if (_hideDifficulty && mPauseMenu_SelectedItem == Enums.PauseMenu.Difficulty)
                        {
                            mPauseMenu_SelectedItem = Enums.PauseMenu.Resume;
                        }

                        Sounds.mMenuSwitch.Play();
                    }
                    else if (cState.IsButtonPressed(Buttons.A))
                    {
                        switch (mPauseMenu_SelectedItem)
                        {
                            case Enums.PauseMenu.Resume:
                                Variables.mPaused = false;
                                Variables.mShowPauseMenu = false;
                                break;
                            case Enums.PauseMenu.Difficulty:
                                // The Difficulty screen opens with the current difficulty
                                // highlighted.
                                mPauseMenu_Difficulty_SelectedItem = mDifficulty_SelectedItem;
                                mPauseMenuScreen = Enums.PauseMenuScreen.Difficulty;
                                break;
                            case Enums.PauseMenu.InviteFriends:
                                // Invite opens the friends list only while its row is visible and
                                // the Guide is not already shown.
                                if (!_hideInvite)
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.ShowFriends(cState.PlayerIndex);
                                    }                                    
                                }
                                break;
                            case Enums.PauseMenu.Controls:
                                mPauseMenuScreen = Enums.PauseMenuScreen.Controls;
                                break;
                            case Enums.PauseMenu.Quit:
                                // Quit: a host in a running game ends the session's game; every
                                // other case quits through Game1.
                                if (Game1.mNetworkHelper.NetworkSession.IsHost && Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                                {
                                    Game1.mNetworkHelper.NetworkSession.EndGame();
                                }
                                else
                                {
                                    Game1.mVariables.mGame.QuitGame();
                                }
                                break;
                            default:
                                throw new Exception("Menu item not implemented");
                        }
                    }
                    else if (cState.IsButtonPressed(Buttons.B) || cState.IsButtonPressed(Buttons.Start))
                    {
                        // B or Start closes the menu and unpauses in one step.
                        Variables.mPaused = false;
                        Variables.mShowPauseMenu = false;
                    }
                }  
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        #endregion

        #region GamePlay
        /// <summary>
        /// Per-player input during a session, both in the lobby and in play. Nothing is handled
        /// while HaltButtonInput is queued, and an open pause menu takes all input. In the lobby,
        /// Start opens the menu and A marks the gamer ready, and the host starts the game once
        /// everyone is ready. Otherwise, unless the joining or loading overlay is up, input drives
        /// the tutorial or the player's paddle, and Start opens the pause menu.
        /// </summary>
        public static void HandleInput_GamePlay(NetworkPlayer player, NetworkGamer gamer, Game1 game)
        {
            try
            {


                if (!Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput))
                {
                    if (!Variables.mShowPauseMenu)
                    {
                        if (Game1.mNetworkHelper.NetworkSession != null && Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            if (player.m_ControllerState.IsButtonPressed(Buttons.Start))
                            {
                                Variables.mShowPauseMenu = true;

                                // Only local games and the tutorial actually freeze play when
                                // the menu opens. Networked games keep running behind the menu.
                                if (mMainMenu_SelectedItem == Enums.MainMenu.Local || mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                                {
                                    Variables.mPaused = true;
                                }

                                mPauseMenu_SelectedItem = Enums.PauseMenu.Resume;
                                // Each opening highlights Resume and records the game time of the
                                // pause in mPauseTime.
                                Game1.mVariables.mPauseTime = Shared.mGameTime.TotalGameTime;
                            }
                            else
                            {
                                // A marks this gamer ready; later presses change nothing.
                                if (!gamer.IsReady)
                                {
                                    if (player.m_ControllerState.IsButtonPressed(Buttons.A))
                                    {
                                        gamer.IsReady = true;
                                    }
                                }
                                else
                                {
                                    // Only the host starts the game, and only once every gamer
                                    // reports ready; the session is updated right after StartGame
                                    // in the same call.
                                    if (gamer.IsReady && gamer.IsHost)
                                    {
                                        if (Game1.mNetworkHelper.NetworkSession.IsEveryoneReady)
                                        {
                                            Game1.mNetworkHelper.NetworkSession.StartGame();
                                            Game1.mNetworkHelper.NetworkSession.Update();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // While the joining or loading overlay is shown, both play input and
                            // Start are ignored.
                            if (!Variables.mShowJoining && !Variables.mShowLoading)
                            {
                                if (mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                                {
                                    HandleInput_Tutorial(player.m_ControllerState, player, game);
                                }
                                else
                                {
                                    // A player with side None moves no paddle.
                                    if (player.m_side == Enums.ScreenSide.Left)
                                    {
                                        Game1.mVariables.Paddle_Left.HandleInput(player.m_ControllerState);
                                    }
                                    else if (player.m_side == Enums.ScreenSide.Right)
                                    {
                                        Game1.mVariables.Paddle_Right.HandleInput(player.m_ControllerState);
                                    }
                                }                                

                                // Start is checked after the paddle or tutorial has taken this
                                // frame's input, so that input still applies on the frame the menu
                                // opens.
                                if (player.m_ControllerState.IsButtonPressed(Buttons.Start))
                                {
                                    Variables.mShowPauseMenu = true;

                                    if (mMainMenu_SelectedItem == Enums.MainMenu.Local || mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                                    {
                                        Variables.mPaused = true;
                                    }

                                    mPauseMenu_SelectedItem = Enums.PauseMenu.Resume;
                                    Game1.mVariables.mPauseTime = Shared.mGameTime.TotalGameTime;
                                }
                            }
                        }
                    }
                    else
                    {
                        HandleInput_PauseMenu(player.m_ControllerState, game);
                    }
                    
                }

            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        } 
        #endregion

        #region Controls Menu

        /// <summary>
        /// Covers the whole screen with black at alpha 220 and stretches the controls image over
        /// the safe area. Like Draw_PauseMenu, it draws into a batch the caller has open.
        /// </summary>
        public static void Draw_ControlsMenu()
        {
            try
            {
                bool _hideInvite = PauseMenu_HideInvite;
                bool _hideDifficulty = PauseMenu_HideDifficulty;

                Vector2 _pos = new Vector2(Shared.Center2D_Screen.X, Shared.mBounds2D_SafeArea.Center.Y - 50);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(0, 0, 0, 220));                
                Shared.mSpriteBatch.Draw(Game1.mVariables.controls, Shared.mBounds2D_SafeArea, Color.White);
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        }

        /// <summary>
        /// A, Start or B returns to the Main pause screen.
        /// </summary>
        public static void HandleInput_ControlsMenu(ControllerState cState, Game1 game)
        {
            try
            {
                if (cState.IsButtonPressed(Buttons.A) || cState.IsButtonPressed(Buttons.Start) || cState.IsButtonPressed(Buttons.B))
                {
                    mPauseMenuScreen = Enums.PauseMenuScreen.Main;
                }
            }
            catch (Exception exc)
            {
                Error.Write_Ex(exc);
            }
        } 
        #endregion
    }

}
