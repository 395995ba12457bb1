using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fonts;
using EZFX.EZFX2D;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using SharedCode;

namespace Pong
{
    /// <summary>
    /// A static-only class. Its only state is the two static fields below; everything else is read
    /// from global objects such as Game1, Shared, Menus and Variables, so the caller must set those
    /// up before Draw or Update runs.
    /// </summary>
    public class Screens
    {
        /// <summary>
        /// Blink counter shared by every flashing caption. A caption shows while the counter is
        /// below 50, each drawing call adds one, and the counter resets to 0 once it passes 100.
        /// Because every caller advances the same counter, several blinking captions in one frame
        /// make all of them cycle faster.
        /// </summary>
        public static int mFlashingTextSwitch = 0;
        /// <summary>
        /// Width in pixels of each player panel. It sizes the HUD background, the record box and
        /// its lines, and it is the basis for centering the record caption.
        /// </summary>
        public static int mPlayerIconBoxWidth = 315;

        /// <summary>
        /// Called once per frame. Each state draws its own layers. States not handled by the switch
        /// draw nothing.
        /// </summary>
        public static void Draw()
        {
            try
            {
                float alpha = 1;

                switch (Game1.mVariables.mGameState)
                {
                    case Enums.GameState.Splash:
                        // The splash image is drawn only while the SplashToCopyright queue exists.
                        // Once the queue is gone, this state draws nothing.
                        if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.SplashToCopyright))
                        {
                            #region Setup Variables

                            int timeLeft = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.SplashToCopyright).TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);

                            // Two-part fade from the milliseconds left on the queue. Above 4000
                            // ms: alpha = 1 - (timeLeft - 4000)/1000, so 4500 gives 0.5 and 4000
                            // gives 1. At or below 4000 ms: alpha = timeLeft/2000, so 3000 gives
                            // 1.5, 2000 gives 1, 1000 gives 0.5, and 0 gives 0.
                            if (timeLeft > 4000)
                            {
                                alpha -= (timeLeft - 4000) / 1000f;
                            }
                            else
                            {
                                alpha = timeLeft / 2000f;
                            }
                            #endregion

                            // Uses the menu particle effect's blend mode, converted to a
                            // BlendState, for the logo batch.
                            Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());

                            // The logo is stretched to fill the whole safe area rectangle.
                            Shared.mSpriteBatch.Draw(Textures.mLucidLogo, Shared.mBounds2D_SafeArea, new Color(Color.White, alpha));

                            Shared.mSpriteBatch.End();
                        }
                        break;

                    case Enums.GameState.Copyright:
                        if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.CopyrightToMainMenu))
                        {
                            #region Setup Variables

                            int timeLeft = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.CopyrightToMainMenu).TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);

                            if (timeLeft > 4000)
                            {
                                alpha -= (timeLeft - 4000) / 1000f;
                            }
                            else
                            {
                                alpha = timeLeft / 2000f;
                            }

                            #endregion

                            Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());

                            Shared.mSpriteBatch.Draw(Textures.mCopyright, Shared.mBounds2D_SafeArea, new Color(Color.White, alpha));

                            Shared.mSpriteBatch.End();
                        }
                        break;
                    
                    case Enums.GameState.CreditsScreen:
                        // The credits screen draws entirely through Menus, with no particle
                        // backdrop first.
                        Menus.Draw_CreditsScreen();
                        break;

                    case Enums.GameState.DifficultyMenu:
                        // Menu states share one pattern: the particle effect is drawn in its own
                        // batch using its own blend state, and only after that batch ends does the
                        // menu draw over it.
                        Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());
                        Game1.mVariables.mMenuEffect1.Draw(ref Shared.mSpriteBatch);
                        Shared.mSpriteBatch.End();

                        Menus.Draw_DifficultyMenu();
                        break;
                    
                    case Enums.GameState.NetworkMenu:
                        Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());
                        Game1.mVariables.mMenuEffect1.Draw(ref Shared.mSpriteBatch);
                        Shared.mSpriteBatch.End();

                        Menus.Draw_NetworkMenu();
                        break;

                    case Enums.GameState.MainMenu:
                        Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());
                        Game1.mVariables.mMenuEffect1.Draw(ref Shared.mSpriteBatch);
                        Shared.mSpriteBatch.End();

                        Menus.Draw_MainMenu();
                        break;

                    case Enums.GameState.SidesMenu:
                        Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());
                        Game1.mVariables.mMenuEffect1.Draw(ref Shared.mSpriteBatch);
                        Shared.mSpriteBatch.End();

                        Menus.Draw_SideMenu();
                        break;

                    case Enums.GameState.MatchmakingMenu:
                        Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());
                        Game1.mVariables.mMenuEffect1.Draw(ref Shared.mSpriteBatch);
                        Shared.mSpriteBatch.End();

                        Menus.Draw_MatchmakingMenu();
                        break;
                    case Enums.GameState.NetworkMatchTypeMenu:
                        Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect1.SpriteBlendMode.ToBlendState());
                        Game1.mVariables.mMenuEffect1.Draw(ref Shared.mSpriteBatch);
                        Shared.mSpriteBatch.End();

                        Menus.Draw_NetworkMatchTypeMenu();
                        break;

                    // In the GamePlay state the network session decides the view. While the
                    // session is still in its lobby state, the lobby screen is shown; otherwise
                    // the match is drawn.
                    case Enums.GameState.GamePlay:

                        #region Draw Gameplay

                        // If Game is not started yet draw it as a lobby
                        if (Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            Draw_Lobby();
                        }
                        else
                        {
                            Draw_Gameplay();
                        }

                        #endregion

                        break;

                    // Round over keeps the lobby or match view underneath and lays the winner
                    // banner on top of it.
                    case Enums.GameState.RoundOver:

                        
                         #region Draw Gameplay
                        if (Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            Draw_Lobby();
                        }
                        else
                        {
                            Draw_Gameplay();
                        }

                        #endregion
                       
                        #region Draw Round End

                        // The banner depends on the ShowMatchWinner queue, which Draw_RoundEnd
                        // reads for its fade timing.
                        if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowMatchWinner))
                        {
                            Draw_RoundEnd();
                        }

                        #endregion

                        break;

                    // Initialize deliberately draws nothing.
                    case Enums.GameState.Initialize:
                        

                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception from drawing is logged and swallowed, so a failing state simply
                // leaves that frame partly drawn.
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Per-frame logic for the effects shown by Draw. Only the menu states and GamePlay do any
        /// work here.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            try
            {
                // Elapsed time since the last update. The peg, ball and icon-box updates are
                // stepped by this value.
                TimeSpan elapsedTime = gameTime.ElapsedGameTime;

                switch (Game1.mVariables.mGameState)
                {
                    case Enums.GameState.MainMenu:
                    case Enums.GameState.CreditsScreen:
                    case Enums.GameState.DifficultyMenu:
                    case Enums.GameState.NetworkMenu:
                    case Enums.GameState.NetworkMatchTypeMenu:
                    case Enums.GameState.SidesMenu:
                    case Enums.GameState.MatchmakingMenu:

                        // Menu particles are emitted every update at a point 18 pixels left of and
                        // 90 pixels above the screen centre, then advanced.
                        Game1.mVariables.mMenuEffect1.AddParticles(new Vector2(Shared.Center2D_Screen.X - 18, Shared.Center2D_Screen.Y - 90));

                        Game1.mVariables.mMenuEffect1.Update(gameTime);
                        break;

                    // Gameplay order matters here. Pegs and balls move first, then particles and
                    // icon boxes animate, the main message timer is checked, and collisions are
                    // tested last against the positions just computed.
                    case Enums.GameState.GamePlay:

                        #region Gameplay Updates when Gameplay happening (not doing a nenu or loading)

                        // Speical only call if a Ball is active
                        if (Game1.mVariables.mBallManager.ActiveBalls > 0)
                        {
                            // Pegs only advance while at least one ball is in play, so they stay
                            // still between rounds.
                            Game1.mVariables.mPegManager.Update(elapsedTime);
                        }

                        // Balls are updated every gameplay frame, even when none are active.
                        Game1.mVariables.mBallManager.Update(elapsedTime);

                        // If in the Lobby and Guide not shown send particles around GameWindow
                        if (!Guide.IsVisible && Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            // In the lobby, particles are emitted around a rotating circle at the
                            // screen centre. This is skipped while the system guide overlay is
                            // visible.
                            Game1.mVariables.mMenuEffect2.AddParticlesAboutRotatingCircle(new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y), 0, 1, 0);
                        }

                        // The effect is advanced whether or not new particles were added, so
                        // existing particles keep moving and fading.
                        Game1.mVariables.mMenuEffect2.Update(gameTime);

                        // Both paddles' icon-box animations advance by the same elapsed time.
                        Game1.mVariables.Paddle_Left.IconBox_UpdateAnimation(elapsedTime);
                        Game1.mVariables.Paddle_Right.IconBox_UpdateAnimation(elapsedTime);

                        // A default (zero) TimeSpan means no message is waiting to be cleared. Any
                        // other value marks the game time from which the 3-second countdown runs.
                        if (Game1.mVariables.clearMessage != new TimeSpan())
                        {
                            // Reads the Seconds component of the difference. With clearMessage set
                            // at 10.0 s, the check passes once the difference reaches 4 whole
                            // seconds (around 14 s). At that point both the timer and the message
                            // are reset.
                            if (gameTime.TotalGameTime.Subtract(Game1.mVariables.clearMessage).Seconds > 3)
                            {
                                Game1.mVariables.clearMessage = new TimeSpan();
                                Game1.mVariables.mainMessage = "";
                            }
                        }

                        // Check Collisions
                        Shared.mCollisionManager.Update();

                        #endregion

                        break;

                    // The remaining states update nothing here.
                    case Enums.GameState.Initialize:
                        // Nothing Here
                        break;

                    case Enums.GameState.Splash:
                        // Nothing Here
                        break;

                    case Enums.GameState.Copyright:
                        // Nothing Here
                        break;

                    case Enums.GameState.RoundOver:
                        // Nothing Here
                        break;
                }   
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Draws the statistics box above a player panel: a title, Matches and Rounds rows with
        /// Won/Played/Ratio columns, and Longest Round and Fastest Goal times in seconds. The
        /// caller must already have opened a SpriteBatch. Nothing is drawn unless the session is in
        /// its lobby state and the main menu selection is not Tutorial.
        /// </summary>
        private static void Draw_PlayerRecords(Vector2 position, Paddle paddle)
        {
            try
            {
                // Only Draw player Records when in Single Player on the Title Screen
                if (Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby 
                    && Menus.mMainMenu_SelectedItem != Enums.MainMenu.Tutorial)
                {
                    // Layout trace relative to the icon box Y (call it Y). After this step, the
                    // black box spans from Y-170 to Y-15. After the next shift of -55, the lines
                    // sit at Y-140, Y-115 and Y-70, the title at Y-160, and the row labels at
                    // Y-110, Y-90, Y-60 and Y-40.
                    position.Y -= 10;

                    string caption = "";

                    // Black Box
                    Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)position.X + 2, (int)position.Y - 160, mPlayerIconBoxWidth - 4, 155), ImageRectangles.PongImages.PlayerRecordBox_Black, Color.White);

                    // All three lines and the labels below are positioned relative to this shifted
                    // Y, so changing it moves them together.
                    position.Y -= 55;

                    // Upper Horz Line
                    Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)position.X + 15, (int)position.Y - 75, mPlayerIconBoxWidth - 30, 2), ImageRectangles.PongImages.WhiteBox, new Color(Color.White, (byte)180));
                    // Middle Horz Line
                    Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)position.X + 90, (int)position.Y - 50, mPlayerIconBoxWidth - 120, 2), ImageRectangles.PongImages.WhiteBox, new Color(Color.White, (byte)180));
                    // Lower Horz Line
                    Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)position.X + 15, (int)position.Y - 5, mPlayerIconBoxWidth - 30, 2), ImageRectangles.PongImages.WhiteBox, new Color(Color.White, (byte)180));

                    // The title names the match type. Any other selection leaves it empty, so only
                    // " - " and the difficulty appear.
                    switch (Menus.mMainMenu_SelectedItem)
                    {
                        case Enums.MainMenu.Local:

                            caption = "Local Match Player Record";

                            break;
                        case Enums.MainMenu.XboxLive:

                            caption = "Xbox Live Player Record";

                            break;  
                        case Enums.MainMenu.SystemLink:

                            caption = "System Link Player Record";

                            break;
                    }
                    // The difficulty enum name is appended, for example a Local title followed by
                    // " - " and the difficulty value.
                    caption += " - " + Menus.mDifficulty_SelectedItem.ToString();

                    // Draw Caption
                    int dataOffset = 20;

                    // Centres the title in the 315-pixel box. The x offset is 157.5 minus half the
                    // measured width scaled by 0.8, matching the 0.8 draw scale.
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                    (new Vector2(position.X + ((mPlayerIconBoxWidth * .5f) - (Game1.mVariables.spriteFont_Arial.MeasureString(caption).X * .8f * .5f)), position.Y - 95)),
                                    Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // Draw First Row data

                    caption = "Matches:";
                    // Row labels all start 20 pixels in (dataOffset). Their Y values line up with
                    // the data rows drawn after the next shift.
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + dataOffset, position.Y - 45)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    caption = "Rounds:";
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + dataOffset, position.Y - 25)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    caption = "Longest Round:";
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + dataOffset, position.Y + 5)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    caption = "Fastest Goal:";
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + dataOffset, position.Y + 25)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // Moving Y up another 70 puts the column headers at Y-135. The data at +25,
                    // +45, +75 and +95 then lands on the label rows at Y-110, Y-90, Y-60 and Y-40.
                    position.Y -= 70;

                    caption = "Won";
                    // Column x positions are multiples of dataOffset: Won at +100, Played at +165,
                    // Ratio at +240.
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 5), position.Y)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    caption = "Played";
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 8.25f), position.Y)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    caption = "Ratio";
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 12), position.Y)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // Second Row data

                    caption = paddle.m_Stats_Player[(int)Enums.PlayerStats.MatchesWon].ToString();
                    // In any non-local session, a slot with no player shows "-" instead of
                    // numbers. The same check repeats for each Matches and Rounds cell.
                    if (Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local && paddle.m_player == null)
                    {
                        caption = "-";
                    }
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 5), position.Y + 25)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    caption = paddle.m_Stats_Player[(int)Enums.PlayerStats.MatchesPlayed] + "";
                    if (Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local && paddle.m_player == null)
                    {
                        caption = "-";
                    }
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 8.25f), position.Y + 25)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // The ratio is only computed when at least one match was won; otherwise it
                    // reads "0.00". For example, 3 won of 4 played gives "0.75" with two decimals.
                    if (paddle.m_Stats_Player[(int)Enums.PlayerStats.MatchesWon] > 0)
                    {
                        caption = ((float)(paddle.m_Stats_Player[(int)Enums.PlayerStats.MatchesWon]) / (float)paddle.m_Stats_Player[(int)Enums.PlayerStats.MatchesPlayed]).ToString("F2");
                    }
                    else
                    {
                        caption = "0.00";
                    }
                    if (Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local && paddle.m_player == null)
                    {
                        caption = "-";
                    }
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 12), position.Y + 25)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // Third Row data

                    caption = paddle.m_Stats_Player[(int)Enums.PlayerStats.RoundsWon] + "";
                    if (Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local && paddle.m_player == null)
                    {
                        caption = "-";
                    }
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 5), position.Y + 45)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    caption = paddle.m_Stats_Player[(int)Enums.PlayerStats.RoundsPlayed] + "";
                    if (Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local && paddle.m_player == null)
                    {
                        caption = "-";
                    }
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 8.25f), position.Y + 45)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // Same ratio rule for rounds: 5 won of 8 played shows "0.63".
                    if (paddle.m_Stats_Player[(int)Enums.PlayerStats.RoundsWon] > 0)
                    {
                        caption = ((float)paddle.m_Stats_Player[(int)Enums.PlayerStats.RoundsWon] / (float)paddle.m_Stats_Player[(int)Enums.PlayerStats.RoundsPlayed]).ToString("F2");
                    }
                    else
                    {
                        caption = "0.00";
                    }
                    if (Game1.mNetworkHelper.NetworkSession.SessionType != NetworkSessionType.Local && paddle.m_player == null)
                    {
                        caption = "-";
                    }
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 12), position.Y + 45)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // Fourth Row data

                    TimeSpan longestRound = TimeSpan.FromMilliseconds(paddle.m_Stats_Player[(int)Enums.PlayerStats.LongestRoundSurvived]);

                    // The stored value is in milliseconds. TotalSeconds turns 12345 into "12.345".
                    // The Longest Round and Fastest Goal rows have no "-" replacement in network
                    // sessions.
                    caption = longestRound.TotalSeconds.ToString();
                    // Right-aligned: the text ends at x+220 by subtracting its 0.8-scaled width,
                    // and "seconds" follows at x+230.
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 11)  - Game1.mVariables.spriteFont_Arial.MeasureString(caption).X * .8f, position.Y + 75)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "seconds",
                                   (new Vector2(position.X + (dataOffset * 11.5f), position.Y + 75)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    // Fastest goal uses the same millisecond-to-seconds conversion and
                    // right-aligned layout, one row (20 pixels) lower.
                    TimeSpan fastestGoals = TimeSpan.FromMilliseconds(paddle.m_Stats_Player[(int)Enums.PlayerStats.FastestRoundwon]);

                    caption = fastestGoals.TotalSeconds.ToString();
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, caption,
                                   (new Vector2(position.X + (dataOffset * 11) - Game1.mVariables.spriteFont_Arial.MeasureString(caption).X * .8f, position.Y + 95)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "seconds",
                                   (new Vector2(position.X + (dataOffset * 11.5f), position.Y + 95)),
                                   Color.White, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Draws one paddle's match-time panel at its icon box position: a records box, a 315×60
        /// background, the gamer picture or the CPU icon, the name, the ENERGY label and, for an
        /// empty local slot, a blinking join prompt. The caller must have an open SpriteBatch.
        /// </summary>
        private static void DrawPlayerHUD(Paddle paddle)
        {
            try
            {
                // Every element of the panel is offset from this point.
                Vector2 positionIconBox = paddle.m_IconBoxPosition;

                Draw_PlayerRecords(positionIconBox, Game1.mVariables.Paddle_Left);

                // Background of bottom area
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)positionIconBox.X, (int)positionIconBox.Y, mPlayerIconBoxWidth, 60), ImageRectangles.PongImages.Player_BG_Black, Color.White);

                // A missing player (null m_player) means the CPU controls this paddle, so the CPU
                // icon and the name "CPU" are used.
                Shared.mSpriteBatch.Draw(paddle.m_player != null
                                                ? paddle.m_player.Picture
                                                : Textures.mCPUIcon,
                                            new Rectangle((int)positionIconBox.X + 8, (int)positionIconBox.Y + 7, 44, 44),
                                            Color.White);

                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial,
                                                paddle.m_player != null
                                                ? paddle.m_player.GamerTag
                                                : "CPU",
                                                new Vector2(positionIconBox.X + 60, positionIconBox.Y + 5),
                                               Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                // The label colour comes from the paddle, so it can reflect the charge state. The
                // meter itself is drawn later by DrawPlayerChargeMeter.
                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "ENERGY ", new Vector2(positionIconBox.X + 60, positionIconBox.Y + 40), paddle.ChargeTextColor, 0, Vector2.Zero, .8f, SpriteEffects.None, 0);

                // Only Draw Join Prompt when Playing Locally
                if (paddle.m_player == null && Menus.mMainMenu_SelectedItem == Enums.MainMenu.Local)
                {
                    // The prompt is visible while the shared counter is below 50 and hidden until
                    // it passes 100. The counter is then reset.
                    int flashingSpeed = 50;

                    if (Screens.mFlashingTextSwitch < flashingSpeed)
                    {
                        Screens.Draw_Button(Buttons.Start, new Vector2(positionIconBox.X + 125, positionIconBox.Y + 3), " Join Game", Color.White, .8f);
                    }

                    Screens.mFlashingTextSwitch++;

                    if (Screens.mFlashingTextSwitch > flashingSpeed * 2)
                    {
                        Screens.mFlashingTextSwitch = 0;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Draws the charge bar: a grey 100-wide backing, then the paddle's own ChargeMeterRect
        /// tinted blue for the left side and red for the right. The caller must have an open
        /// SpriteBatch.
        /// </summary>
        private static void DrawPlayerChargeMeter(Paddle paddle)
        {
            try
            {
                Vector2 positionIconBox = paddle.m_IconBoxPosition;

                #region Draw Charge Meter

                // Draw behind Charge bar
                int chargeHeight = 20;

                // The backing sits 140 pixels right and 38 pixels down from the icon box, and is
                // 20 pixels high.
                Rectangle chargeBar = new Rectangle((int)positionIconBox.X + 140, (int)positionIconBox.Y + 38, 100, chargeHeight);

                Shared.mSpriteBatch.Draw(Textures.mPongImages, chargeBar, ImageRectangles.PongImages.MeterFG, Color.Gray, 0,
                                            Vector2.Zero, SpriteEffects.None, 0);

                // Draw Charge Bar Background
                chargeBar = paddle.ChargeMeterRect;
                // Only the height of the paddle's rectangle is overridden. Its position and width,
                // which show the charge level, come from the paddle unchanged.
                chargeBar.Height = chargeHeight;
                Shared.mSpriteBatch.Draw(Textures.mPongImages, chargeBar, ImageRectangles.PongImages.MeterFG,
                                                paddle.m_side == Enums.ScreenSide.Left
                                                ? Color.Blue
                                                : Color.Red, 0,
                                                Vector2.Zero, SpriteEffects.None, 0);

                #endregion
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Draws a running match as a stack of separate batches: additive border strips, particles,
        /// 3D paddles, balls and pegs, then 2D content, scores and HUD, charge meters and timed
        /// captions, additive effects, and finally pause or message text. Each batch must end
        /// before the next begins, and the 3D section needs device states reset because it runs
        /// between sprite batches.
        /// </summary>
        private static void Draw_Gameplay()
        {
            try
            {
                // The border strips are drawn additively, so their colours
                // (mBorderColor_Top/Bottom) brighten whatever is behind them.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                // Background Strip
                #region Draw Top and Bottom Border

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(Game1.mVariables.mSpriteBounds.X,
                                                                             Game1.mVariables.mSpriteBounds.Y + Ball.mBoundsPadding
                                                                             - (int)(ImageRectangles.PongImages.Background_Strip.Height * .5f),
                                                                             Game1.mVariables.mSpriteBounds.Width,
                                                                             ImageRectangles.PongImages.Background_Strip.Height),
                                            Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.BounceTop)
                                                ? ImageRectangles.PongImages.Background_Strip
                                                : ImageRectangles.PongImages.Background_Strip_Light,
                                            Game1.mVariables.mBorderColor_Top);

                // The bottom strip is centred on Bottom minus (padding + 20), and switches its
                // source the same way while a BounceBottom queue exists.
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(Game1.mVariables.mSpriteBounds.X,
                                                                             Game1.mVariables.mSpriteBounds.Bottom - (Ball.mBoundsPadding + 20)
                                                                             - (int)(ImageRectangles.PongImages.Background_Strip.Height * .5f),
                                                                             Game1.mVariables.mSpriteBounds.Width,
                                                                             ImageRectangles.PongImages.Background_Strip.Height),
                                            Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.BounceBottom)
                                                ? ImageRectangles.PongImages.Background_Strip
                                                : ImageRectangles.PongImages.Background_Strip_Light,
                                            Game1.mVariables.mBorderColor_Bottom);
                #endregion

                Shared.mSpriteBatch.End();
                // STOP DRAWING SPRITES


                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect2.SpriteBlendMode.ToBlendState());
                // Gameplay particles are drawn after the strips and before the 3D content.
                Game1.mVariables.mMenuEffect2.Draw(ref Shared.mSpriteBatch);
                Shared.mSpriteBatch.End();

                #region Draw 3D Content

                // SpriteBatch leaves its own depth and blend states on the device. Depth testing
                // and opaque blending are restored here so the 3D models sort and draw correctly.
                Game1.mVariables.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                Game1.mVariables.graphics.GraphicsDevice.BlendState = BlendState.Opaque;

                // 3D order: balls, pegs, then each paddle's normal pass, then each paddle's pass
                // with its own shader.
                Game1.mVariables.mBallManager.Draw3DContent();
                Game1.mVariables.mPegManager.Draw3DContent();

                Game1.mVariables.Paddle_Left.Draw3DContent();
                Game1.mVariables.Paddle_Right.Draw3DContent();

                Game1.mVariables.Paddle_Left.Draw3DContentWithInternalShader();
                Game1.mVariables.Paddle_Right.Draw3DContentWithInternalShader();

                // Additive paddle effects drawn here sit under the 2D paddle and ball content
                // drawn in the next batch.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                Game1.mVariables.Paddle_Left.Draw2DEffectsBelow2DContent();
                Game1.mVariables.Paddle_Right.Draw2DEffectsBelow2DContent();

                Shared.mSpriteBatch.End();

                // This NonPremultiplied batch stays open through the paddle and ball sprites, the
                // score box and both HUD panels.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Game1.mVariables.Paddle_Left.Draw2DContent();
                Game1.mVariables.Paddle_Right.Draw2DContent();

                Game1.mVariables.mBallManager.Draw2DContent();

                #endregion

                #region Draw Goal Counters

                Vector2 position = Vector2.Zero;

                // The score area hangs from the top of the safe area, centred horizontally on the
                // screen.
                position = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_SafeArea.Top + 5);

                Vector2 numberScale = new Vector2(1.8f, 1.6f);
                int totalWidth = 110;
                int totalHeight = 50;

                // DRAW SCORING
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(Shared.mBounds2D_Screen.Center.X - (int)(totalWidth * .5f), (int)position.Y + 8, totalWidth, totalHeight), ImageRectangles.PongImages.ScoreBG, Color.White);

                position.Y += 12;

                // The score text is "0" followed by the goal count, so 3 shows as "03" and 12 as
                // "012". In Tutorial both sides always read "00".
                Game1.mVariables.mFont_Digital_Readout_CondUpright_24.DrawText(
                    "0" + (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial ? "0"
                        : (Game1.mVariables.Paddle_Left.m_goals.ToString())), new Vector2(Shared.mBounds2D_Screen.Center.X - 27, position.Y),
                    Digital_Readout_CondUpright_24.FontStyle.Bold, Color.Red,
                    FontShared.Align.Center, numberScale);

                // The right score is placed 30 pixels right of centre, the left 27 pixels left of
                // it, both bold red at 1.8×1.6 scale.
                Game1.mVariables.mFont_Digital_Readout_CondUpright_24.DrawText(
                    "0" + (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial ? "0"
                        : (Game1.mVariables.Paddle_Right.m_goals.ToString())), new Vector2(Shared.mBounds2D_Screen.Center.X + 30, position.Y),
                    Digital_Readout_CondUpright_24.FontStyle.Bold, Color.Red,
                    FontShared.Align.Center, numberScale);

                #endregion

                #region Draw Player HUD

                // Create the HUD Window for Player 1
                DrawPlayerHUD(Game1.mVariables.Paddle_Left);

                // Create the HUD Window for Player 2
                DrawPlayerHUD(Game1.mVariables.Paddle_Right);

                #endregion

                // Ends the batch holding the HUD panels before the additive effects that go under
                // the charge meters.
                Shared.mSpriteBatch.End();


                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                Game1.mVariables.Paddle_Left.Draw2DEffectsBelowChargeMeter2DContent();
                Game1.mVariables.Paddle_Right.Draw2DEffectsBelowChargeMeter2DContent();

                Shared.mSpriteBatch.End();

                // This batch stays open for the charge meters, the round-start countdown and the
                // gamer-joined caption.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);


                #region Draw Charge Meter

                DrawPlayerChargeMeter(Game1.mVariables.Paddle_Left);
                DrawPlayerChargeMeter(Game1.mVariables.Paddle_Right);

                #endregion

                #region Draw Round Start

                string caption = "";

                // Countdown shown while the StartRound queue exists. Both millisecond and second
                // readings of its remaining time are used.
                if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.StartRound))
                {
                    int timeLeft = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.StartRound).TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);
                    int timeLeftInSeconds = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.StartRound).TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds);

                    // Each second fades from nearly opaque to clear: 2750 ms left gives 0.75, 2100
                    // gives 0.1.
                    float alpha = (timeLeft % 1000) / 1000.0f;

                    // Only the last three seconds and zero are shown, so 3, 2, 1 and then FIGHT.
                    if (timeLeftInSeconds < 4)
                    {
                        // mLastBeepedSecond makes each second beep once. Seconds 3 to 1 play the
                        // low beep and 0 plays the high one. While paused, no beep plays and the
                        // second is not recorded, so it can still beep after unpausing.
                        if (Variables.mLastBeepedSecond != timeLeftInSeconds && !Variables.mPaused)
                        {
                            if (timeLeftInSeconds > 0)
                            {
                                Sounds.mBeepLow.Play(.3f, 0, 0);
                            }
                            else
                            {
                                Sounds.mBeepHigh.Play(.3f, 0, 0);
                            }
                            Variables.mLastBeepedSecond = timeLeftInSeconds;
                        }

                        if (timeLeftInSeconds > 0)
                        {
                            caption = timeLeftInSeconds.ToString();
                        }
                        else
                        {
                            // FIGHT is drawn at full opacity instead of fading.
                            caption = "FIGHT";
                            alpha = 1f;
                        }

                        // Nothing is drawn in the final 250 ms.
                        if (timeLeft > 250)
                        {
                            Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption, new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y + 10),
                            Felix_Titling_48.FontStyle.Regular, new Color(1, 1, 1, alpha), FontShared.Align.Center, Vector2.One);
                        }
                    }
                }

                #endregion

                #region Show Gamer Joined

                // The joined caption's text comes from the queue's first argument, concatenated as
                // a string and drawn 100 pixels below the sprite bounds top.
                if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowGamerJoined))
                {
                    int timeLeft = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.ShowGamerJoined).TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);

                    float alpha = (timeLeft % 1000) / 1000.0f;

                    Game1.mVariables.mFont_Felix_Titling_48.DrawText(Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.ShowGamerJoined).m_args[0] + " has joined the match", new Vector2(Shared.mBounds2D_Screen.Center.X, Game1.mVariables.mSpriteBounds.Top + 100),
                            Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(.5f));
                }

                #endregion

                Shared.mSpriteBatch.End();

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                // Paddle and ball effects are drawn additively, after everything else in the match
                // view, so they glow over the HUD and text.
                Game1.mVariables.Paddle_Left.Draw2DEffects();
                Game1.mVariables.Paddle_Right.Draw2DEffects();
                Game1.mVariables.mBallManager.Draw2DEffects();

                Shared.mSpriteBatch.End();

                #region Draw Tutorial

                // The tutorial dialog is drawn only when the main menu selection is Tutorial.
                if (Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial)
                {
                    Menus.Draw_TutorialDialog();
                }

                #endregion

                #region *** NEW RECORD SHOWN ***

                // Either record queue existing triggers Draw_NewRecordCaptions, which opens its
                // own batch.
                if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowNewRecord_FastestWin) || Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowNewRecord_LongestRound))
                {
                    Draw_NewRecordCaptions();
                }

                #endregion

                #region *** ROUND TIME ***

                // The round time appears only while its queue is in the Active state, not merely
                // present.
                if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowRoundTime) && Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.ShowRoundTime).m_State == GameQueue.QueueState.Active)
                {
                    Draw_RoundTime();
                }

                #endregion

                // Final NonPremultiplied batch. The pause menu takes priority, and the main
                // message is drawn only when there is no pause menu and the message is not empty.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied); 

                if (Variables.mShowPauseMenu)
                {
                    Menus.Draw_PauseMenu();
                }
                else if (Game1.mVariables.mainMessage != "")
                {
                    // The origin is half the measured text size, so the 1.5-scaled message stays
                    // centred on the screen midpoint at any length.
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, Game1.mVariables.mainMessage, new Vector2(Shared.mBounds2D_Screen.Width * .5f, Shared.mBounds2D_Screen.Height * .5f), Color.White, 0, Game1.mVariables.spriteFont_Arial.MeasureString(Game1.mVariables.mainMessage) * .5f, 1.5f, SpriteEffects.None, 0);
                }

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Draws the pregame lobby inside one continuous flow of batches: a black backdrop,
        /// particles, a heading band with the match type, a panel for each paddle with ready
        /// status, a host-wait message, the gamer-joined caption, a button bar, and the pause menu
        /// or main message.
        /// </summary>
        private static void Draw_Lobby()
        {
            try
            {
                Vector2 position = Vector2.Zero;

                position = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_SafeArea.Top + 5);
                // The opaque black fill covers anything previously drawn this frame.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

             
                // Fill screen with blackness
                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, (byte)255));
                
                Shared.mSpriteBatch.End();

                // Lobby particles are drawn between the black fill and the heading. Update feeds
                // them while the session is in its lobby state.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, Game1.mVariables.mMenuEffect2.SpriteBlendMode.ToBlendState());
                Game1.mVariables.mMenuEffect2.Draw(ref Shared.mSpriteBatch);
                Shared.mSpriteBatch.End();

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Draw Heading 
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, Shared.mBounds2D_Screen.Top + 155, Shared.mBounds2D_Screen.Width, 115),
                                            ImageRectangles.PongImages.WhiteBox,
                                            new Color(Color.Black, (byte)180));

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, Shared.mBounds2D_Screen.Top + 155, Shared.mBounds2D_Screen.Width, 1),
                                            ImageRectangles.PongImages.whiteBar,
                                            new Color((byte)255, (byte)255, (byte)255, (byte)150));

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, Shared.mBounds2D_Screen.Top + 155 + 115, Shared.mBounds2D_Screen.Width, 1),
                                            ImageRectangles.PongImages.whiteBar,
                                            new Color((byte)255, (byte)255, (byte)255, (byte)150));

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("PREGAME LOBBY", new Vector2(Shared.mBounds2D_Screen.Center.X, (Shared.mBounds2D_Screen.Top + 160)),
                                                      Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(.9f));

                #region Draw Difficulty Heading

                string difficultyCaption = "";
                // Subtitle under the heading: match type plus difficulty, or just "Tutorial". Any
                // other selection leaves it empty.
                switch (Menus.mMainMenu_SelectedItem)
                {
                    case Enums.MainMenu.Local:
                        difficultyCaption = "Local - " + Menus.mDifficulty_SelectedItem.ToString();
                        break;
                    case Enums.MainMenu.XboxLive:
                        difficultyCaption = "Xbox Live - " + Menus.mDifficulty_SelectedItem.ToString();
                        break;  
                    case Enums.MainMenu.SystemLink:
                        difficultyCaption = "System Link - " + Menus.mDifficulty_SelectedItem.ToString();
                        break;
                    case Enums.MainMenu.Tutorial:
                        difficultyCaption = "Tutorial";
                        break;
                }
                Game1.mVariables.mFont_Felix_Titling_48.DrawText(difficultyCaption, new Vector2(Shared.mBounds2D_Screen.Center.X, (Shared.mBounds2D_Screen.Top + 220)),
                                                                  Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center,
                                                                  new Vector2(.6f));

                #endregion

                // "VS." is omitted in Tutorial.
                if (Menus.mMainMenu_SelectedItem != Enums.MainMenu.Tutorial)
                {
                    // Draw VS.
                    Game1.mVariables.mFont_Felix_Titling_48.DrawText("VS.", new Vector2(Shared.mBounds2D_Screen.Center.X + 5, (Shared.mBounds2D_Screen.Center.Y + 60)),
                                                                  Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center,
                                                                  new Vector2(.5f));
                }

                #region Draw Player HUD

                position = Game1.mVariables.Paddle_Left.m_IconBoxPosition;

                Draw_PlayerRecords(position, Game1.mVariables.Paddle_Left);

                // Background of bottom area
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)position.X, (int)position.Y, mPlayerIconBoxWidth, 60), ImageRectangles.PongImages.Player_BG_Black, Color.White);

                Shared.mSpriteBatch.Draw(Game1.mVariables.Paddle_Left.m_player != null
                                                ? Game1.mVariables.Paddle_Left.m_player.Picture
                                                : Textures.mCPUIcon,
                                            new Rectangle((int)position.X + 8, (int)position.Y + 7, 44, 44),
                                            Color.White);

                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial,
                                                Game1.mVariables.Paddle_Left.m_player != null
                                                ? Game1.mVariables.Paddle_Left.m_player.GamerTag
                                                : "CPU",
                                                new Vector2(position.X + 60, position.Y + 5),
                                               Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                // Only Draw Join Prompt when Playing Locally
                if (Game1.mVariables.Paddle_Left.m_player == null && Menus.mMainMenu_SelectedItem == Enums.MainMenu.Local)
                {
                    // Same shared 50/100 blink cycle as the HUD prompt. Each panel adds its own
                    // increment to the counter.
                    int flashingSpeed = 50;

                    if (Screens.mFlashingTextSwitch < flashingSpeed)
                    {
                        Screens.Draw_Button(Buttons.Start, new Vector2(position.X + 60, position.Y + 27), " Join Game", Color.White, .82f);

                    }

                    Screens.mFlashingTextSwitch++;

                    if (Screens.mFlashingTextSwitch > flashingSpeed * 2)
                    {
                        Screens.mFlashingTextSwitch = 0;
                    }
                }

                // Ready status: "Ready!" when ready; a press-A prompt for a local gamer who is not
                // ready; "Not Ready" for a remote gamer. A CPU slot shows nothing.
                if (Game1.mVariables.Paddle_Left.IsReady)
                {
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Ready!", new Vector2(position.X, position.Y + 65), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                }
                else
                {
                    if (Game1.mVariables.Paddle_Left.m_player != null)
                    {
                        // m_player is cast to NetworkPlayer to reach its network gamer. If it is
                        // not one, the cast throws and the catch below logs it, cutting the lobby
                        // draw short.
                        if (((NetworkPlayer)Game1.mVariables.Paddle_Left.m_player).m_NetworkGamer.IsLocal)
                        {
                            // The run of spaces leaves room for the A button icon drawn 57 pixels
                            // in.
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Press        when Ready!", new Vector2(position.X, position.Y + 65), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                            Screens.Draw_Button(Buttons.A, new Vector2(position.X + 57, position.Y + 65), "", Color.White, .8f);
                        }
                        else
                        {
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Not Ready", new Vector2(position.X, position.Y + 65), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                        }
                    }
                }

                // Right panel, identical to the left but using Paddle_Right. From here on,
                // position holds the right panel's icon box position.
                position = Game1.mVariables.Paddle_Right.m_IconBoxPosition;

                Draw_PlayerRecords(position, Game1.mVariables.Paddle_Right);

                // Background of bottom area
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle((int)position.X, (int)position.Y, mPlayerIconBoxWidth, 60), ImageRectangles.PongImages.Player_BG_Black, Color.White);

                Shared.mSpriteBatch.Draw(Game1.mVariables.Paddle_Right.m_player != null
                                                ? Game1.mVariables.Paddle_Right.m_player.Picture
                                                : Textures.mCPUIcon,
                                            new Rectangle((int)position.X + 8, (int)position.Y + 7, 44, 44),
                                            Color.White);

                Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial,
                                                Game1.mVariables.Paddle_Right.m_player != null
                                                ? Game1.mVariables.Paddle_Right.m_player.GamerTag
                                                : "CPU",
                                                new Vector2(position.X + 60, position.Y + 5),
                                               Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                // Only Draw Join Prompt when Playing Locally
                if (Game1.mVariables.Paddle_Right.m_player == null && Menus.mMainMenu_SelectedItem == Enums.MainMenu.Local)
                {
                    int flashingSpeed = 50;

                    if (Screens.mFlashingTextSwitch < flashingSpeed)
                    {
                        Screens.Draw_Button(Buttons.Start, new Vector2(position.X + 60, position.Y + 27), " Join Game", Color.White, .82f);

                    }

                    Screens.mFlashingTextSwitch++;

                    if (Screens.mFlashingTextSwitch > flashingSpeed * 2)
                    {
                        Screens.mFlashingTextSwitch = 0;
                    }
                }

                if (Game1.mVariables.Paddle_Right.IsReady)
                {
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Ready!", new Vector2(position.X, position.Y + 65), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                }
                else
                {
                    if (Game1.mVariables.Paddle_Right.m_player != null)
                    {
                        if (((NetworkPlayer)Game1.mVariables.Paddle_Right.m_player).m_NetworkGamer.IsLocal)
                        {
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Press        when Ready!", new Vector2(position.X, position.Y + 65), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                            Screens.Draw_Button(Buttons.A, new Vector2(position.X + 57, position.Y + 65), "", Color.White, .8f);
                        }
                        else
                        {
                            Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, "Not Ready", new Vector2(position.X, position.Y + 65), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                        }
                    }
                }
                #endregion

                #region Draw Network Menu

                // A third use of the shared blink counter in the same frame, so it advances three
                // times per lobby frame while both slots are empty in local play.
                int flashingSpeed2 = 50;

                if (Screens.mFlashingTextSwitch < flashingSpeed2 )
                {
                    // Draw waiting caption once everyone is ready
                    if (Game1.mNetworkHelper.NetworkSession.IsEveryoneReady)
                    {
                        int playButtonOffset = 130;

                        // Clients wait for the Host
                        if (!Game1.mNetworkHelper.NetworkSession.IsHost)
                        {
                            Game1.mVariables.mFont_Felix_Titling_48.DrawText("Waiting for the Host", new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y + playButtonOffset),
                                                        Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(.5f));
                        }
                    }
                }

                Screens.mFlashingTextSwitch++;

                if (Screens.mFlashingTextSwitch > flashingSpeed2 * 2)
                {
                    Screens.mFlashingTextSwitch = 0;
                }

                #endregion

                #region Show Gamer Joined

                // Same gamer-joined caption as in the match view, driven by the ShowGamerJoined
                // queue's first argument.
                if (Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowGamerJoined))
                {
                    int timeLeft = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.ShowGamerJoined).TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);

                    float alpha = (timeLeft % 1000) / 1000.0f;

                    Game1.mVariables.mFont_Felix_Titling_48.DrawText(Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.ShowGamerJoined).m_args[0] + " has joined the match", new Vector2(Shared.mBounds2D_Screen.Center.X, Game1.mVariables.mSpriteBounds.Top + 100),
                            Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(.5f));
                }

                #endregion

                // Draw Button Bar
                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)position.Y + 115, Shared.mBounds2D_Screen.Width, 28),
                                            ImageRectangles.PongImages.WhiteBox,
                                            new Color(Color.Black, (byte)180));

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)position.Y + 114, Shared.mBounds2D_Screen.Width, 1),
                                            ImageRectangles.PongImages.whiteBar,
                                            new Color((byte)255, (byte)255, (byte)255, (byte)150));

                Shared.mSpriteBatch.Draw(Textures.mPongImages, new Rectangle(0, (int)position.Y + 115 + 28, Shared.mBounds2D_Screen.Width, 1),
                                            ImageRectangles.PongImages.whiteBar,
                                            new Color((byte)255, (byte)255, (byte)255, (byte)150));

                // With the pause menu open, the bar shows Accept and Cancel; otherwise it shows
                // the Start prompt for the lobby menu.
                if (Variables.mShowPauseMenu)
                {
                    Screens.Draw_Button(Buttons.A, new Vector2(Shared.mBounds2D_Screen.Center.X - 151, position.Y + 115), " Accept", Color.White, .84f);

                    Screens.Draw_Button(Buttons.B, new Vector2(Shared.mBounds2D_Screen.Center.X + 21, position.Y + 115), " Cancel", Color.White, .84f);
                }
                else
                {
                    Screens.Draw_Button(Buttons.Start, new Vector2(Shared.mBounds2D_Screen.Center.X - 101, position.Y + 115), " Lobby Menu", Color.White, .84f);
                }

                // Same pause-or-message rule as the match view, drawn last so it sits above the
                // lobby.
                if (Variables.mShowPauseMenu)
                {
                    Menus.Draw_PauseMenu();
                }
                else if (Game1.mVariables.mainMessage != "")
                {
                    Shared.mSpriteBatch.DrawString(Game1.mVariables.spriteFont_Arial, Game1.mVariables.mainMessage, new Vector2(Shared.mBounds2D_Screen.Width * .5f, Shared.mBounds2D_Screen.Height * .5f), Color.White, 0, Game1.mVariables.spriteFont_Arial.MeasureString(Game1.mVariables.mainMessage) * .5f, 1.5f, SpriteEffects.None, 0);
                }

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Draws "&lt;winner&gt; Wins" at screen centre while the ShowMatchWinner queue exists. The
        /// caller checks that the queue exists, because GetQueue is used here without a null check.
        /// </summary>
        private static void Draw_RoundEnd()
        {
            try
            {
                #region Draw Online Network Score

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                string caption = "";

                // Determine Winner Caption

                if (Game1.mVariables.Paddle_Left.m_goals == Variables.mGoalsPerRound)
                {
                    if (Game1.mVariables.Paddle_Left.m_player != null)
                    {
                        caption = Game1.mVariables.Paddle_Left.m_player.GamerTag;
                    }
                    else
                    {
                        caption = "CPU";
                    }
                }
                else if (Game1.mVariables.Paddle_Right.m_goals == Variables.mGoalsPerRound)
                {
                    if (Game1.mVariables.Paddle_Right.m_player != null)
                    {
                        caption = Game1.mVariables.Paddle_Right.m_player.GamerTag;
                    }
                    else
                    {
                        caption = "CPU";
                    }
                }

                // Draw Round Winner
                float alpha = 1.0f;

                // The banner stays fully opaque until its last second, then fades: 400 ms left
                // gives alpha 0.4.
                int timeLeft = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.ShowMatchWinner).TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);

                if (timeLeft < 1000)
                {
                    alpha = (timeLeft % 1000) / 1000.0f;
                }

                Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption + " Wins", new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y),
                                Felix_Titling_48.FontStyle.Regular, new Color(1, 1, 1, alpha), FontShared.Align.Center, new Vector2(.8f));

                Shared.mSpriteBatch.End();
                #endregion
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Draws "Round Time: N" at the vertical centre of the safe area, fading with the
        /// ShowRoundTime queue's remaining milliseconds.
        /// </summary>
        private static void Draw_RoundTime()
        {
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                TimeSpan roundTime;
                string caption = "";
                float yPosition = Shared.mBounds2D_SafeArea.Center.Y;
                GameQueue queue = Game1.mQueueManager.GetQueue(Enums.GameQueueTarget.ShowRoundTime);
                Color textColor = Color.White;

                // Without the queue the text stays plain white. With it, alpha = timeLeft / 1000,
                // so 500 ms gives 0.5, and values above 1000 ms give more than 1.
                if (queue != null)
                {
                    int timeLeft = queue.TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);
                    float alpha = timeLeft / 1000f;

                    textColor = new Color(1, 1, 1, alpha);
                }

                // The round time is stored in milliseconds; 12345 displays as "12.345".
                roundTime = TimeSpan.FromMilliseconds(Ball.mRoundTime_ThisRound);

                caption = "Round Time: " + roundTime.TotalSeconds.ToString();

                // Round Time caption
                Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption, new Vector2(Shared.mBounds2D_Screen.Center.X, yPosition),
                                                                Felix_Titling_48.FontStyle.Regular, textColor, FontShared.Align.Center, new Vector2(.45f));

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Draws a "new record" caption pair (holder's name, then the time in seconds) for at most
        /// one active record queue per frame. Fastest-win queues are checked before longest-round
        /// ones, and the loop stops after the first active queue it draws.
        /// </summary>
        private static void Draw_NewRecordCaptions()
        {
            try
            {

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                TimeSpan recordTime;
                string caption = "";

                // Figure out which queues to draw captions for
                List<GameQueue> queues = new List<GameQueue>();

                // GetQueues can return several queues per target. They are gathered in this order,
                // which sets the drawing priority.
                queues.AddRange(Game1.mQueueManager.GetQueues(Enums.GameQueueTarget.ShowNewRecord_FastestWin));
                queues.AddRange(Game1.mQueueManager.GetQueues(Enums.GameQueueTarget.ShowNewRecord_LongestRound));
                
                // Update New Record Lins to make them pulsate
                Variables.mNewRecordAnimation_Left.Update();
                // Both record animations advance every time this runs, even if no queue is active
                // yet.
                Variables.mNewRecordAnimation_Right.Update();

                // Offset to Draw New Record Captions
                int yPosition = Shared.mBounds2D_SafeArea.Center.Y - 50;

                foreach (GameQueue queue in queues)
                {
                    #region setup local variables

                    // Queues not in the Active state are skipped, so a later queue can be drawn
                    // instead.
                    if (queue.m_State == GameQueue.QueueState.Active)
                    {
                        // The first argument is expected to be the SignedInGamer holding the
                        // record. Anything else, including null, makes the caption read "CPU".
                        SignedInGamer gamerWithRecord = queue.m_args[0] as SignedInGamer;

                        int timeLeft = queue.TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds);
                        // Fade from remaining milliseconds: 250 ms left gives alpha 0.25.
                        float alpha = timeLeft / 1000f;


                        Color captionColor = new Color(1, 1, 1, alpha);
                        Vector2 position = new Vector2(Shared.mBounds2D_Screen.Center.X, yPosition);
                        #endregion

                        // Adjust Position to spread captions out more
                        position.Y += 20;

                        // Figure out which lines to draw
                        switch (queue.m_target)
                        {
                            case Enums.GameQueueTarget.ShowNewRecord_FastestWin:
                                position.Y += 20;

                                #region Draw CPU/Player Name

                                caption = "Fastest Win - " + (gamerWithRecord != null ? gamerWithRecord.Gamertag : "CPU");

                                Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption, position,
                                                                                Felix_Titling_48.FontStyle.Regular, captionColor, FontShared.Align.Center, new Vector2(.4f));
                                #endregion

                                #region Draw new Record Information

                                position.Y += 30;

                                // The second argument must be a boxed int of milliseconds, because
                                // the unboxing cast fails for any other type. 8500 shows as "8.5
                                // Seconds".
                                recordTime = TimeSpan.FromMilliseconds((int)queue.m_args[1]);

                                caption = recordTime.TotalSeconds + " Seconds";

                                Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption, position,
                                                                                Felix_Titling_48.FontStyle.Regular, captionColor, FontShared.Align.Center, new Vector2(.4f));

                                #endregion

                                break;


                            case Enums.GameQueueTarget.ShowNewRecord_LongestRound:
                                position.Y += 20;

                                #region Draw CPU/Player Name

                                caption = "Longest Round - " + (gamerWithRecord != null ? gamerWithRecord.Gamertag : "CPU");

                                Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption, position,
                                                                                Felix_Titling_48.FontStyle.Regular, captionColor, FontShared.Align.Center, new Vector2(.4f));
                                #endregion

                                #region Draw new Record Information

                                position.Y += 30;

                                recordTime = TimeSpan.FromMilliseconds((int)queue.m_args[1]);

                                caption = recordTime.TotalSeconds + " Seconds";

                                Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption, position,
                                                                                Felix_Titling_48.FontStyle.Regular, captionColor, FontShared.Align.Center, new Vector2(.4f));

                                #endregion


                                break;
                        }
                        // This break leaves the foreach, so only the first active queue is drawn
                        // each frame.
                        break;
                    }
                }

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Full-screen black with "Joining Session" at the centre. Public, and it opens and ends
        /// its own batch, so it must not be called while another batch is open.
        /// </summary>
        public static void Draw_JoiningScreen()
        {
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Fill screen with blackness
                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, (byte)255));

                #region Show Loading Messgae

                float alpha = 1;

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Joining Session", new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y),
                                                                 Felix_Titling_48.FontStyle.Regular, new Color(1, 1, 1, alpha), FontShared.Align.Center, new Vector2(.8f));

                #endregion

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Same layout as the joining screen with the text "Loading". It also manages its own
        /// batch.
        /// </summary>
        public static void Draw_LoadingScreen()
        {
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Fill screen with blackness
                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, (byte)255));

                #region Show Loading Messgae

                float alpha = 1;

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Loading", new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y),
                                                                 Felix_Titling_48.FontStyle.Regular, new Color(1, 1, 1, alpha), FontShared.Align.Center, new Vector2(.8f));

                #endregion

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Full-screen notice: the gamer tag at 1.1 scale 50 pixels above centre and "Has joined
        /// the match!" 40 pixels below. It opens its own batch.
        /// </summary>
        public static void Draw_GamerJoined(string gamerTag)
        {
            try
            {
                Vector2 position = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y);

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Fill screen with blackness
                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, (byte)255));

                Game1.mVariables.mFont_Felix_Titling_48.DrawText(gamerTag, new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y - 50),
                                                                 Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(1.1f));

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Has joined the match!", new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y + 40), 
                                                                 Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(.7f));

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        /// <summary>
        /// Same layout as Draw_GamerJoined, with "Left the match!" under the gamer tag.
        /// </summary>
        public static void Draw_GamerLeft(string gamerTag)
        {
            try
            {
                Vector2 position = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y);

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Fill screen with blackness
                Shared.mSpriteBatch.Draw(Textures.mPongImages, Shared.mBounds2D_Screen, ImageRectangles.PongImages.WhiteBox, new Color(Color.Black, (byte)255));

                Game1.mVariables.mFont_Felix_Titling_48.DrawText(gamerTag, new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y - 50),
                                                                 Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(1.1f));

                Game1.mVariables.mFont_Felix_Titling_48.DrawText("Left the match!", new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y + 40),
                                                                 Felix_Titling_48.FontStyle.Regular, new Color(1f, 1f, 1f, 1f), FontShared.Align.Center, new Vector2(.7f));

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        #region Controller Based Buttons
        /// <summary>
        /// Convenience overloads: white colour by default, then scale 1, both forwarding to the
        /// full version.
        /// </summary>
        public static void Draw_Button(Buttons button, Vector2 position, string caption)
        {
            Draw_Button(button, position, caption, Color.White);
        }
        public static void Draw_Button(Buttons button, Vector2 position, string caption, Color color)
        {
            Draw_Button(button, position, caption, color, 1f);
        }
        /// <summary>
        /// Draws a controller button icon with a caption 30 pixels to its right. It expects a
        /// SpriteBatch already open, because it issues draws without Begin or End. Icon and caption
        /// scale with the scale argument.
        /// </summary>
        public static void Draw_Button(Buttons button, Vector2 position, string caption, Color color, float scale)
        {
            try
            {
                // At scale 1 the icon draws at 0.43 and the caption at 0.38. At 0.8, for example,
                // these become 0.344 and 0.304.
                float buttonScale = .43f * scale;

                Vector2 captionScale = new Vector2(0.38f * scale);


                float xOffset = 0;
                float yOffset = 0;
                Texture2D buttonTexture = null;

                // Each button picks its texture. Back and Start are nudged up 4 pixels and
                // sideways by 3; sticks and triggers are drawn at half scale, 2 pixels lower.
                switch (button)
                {
                    case Buttons.A:
                        buttonTexture = Textures.m_CTRL_A;
                        break;
                    case Buttons.B:
                        buttonTexture = Textures.m_CTRL_B;
                        break;
                    case Buttons.X:
                        buttonTexture = Textures.m_CTRL_X;
                        break;
                    case Buttons.Y:
                        buttonTexture = Textures.m_CTRL_Y;
                        break;
                    case Buttons.Back:
                        buttonTexture = Textures.m_CTRL_Back;
                        yOffset = -4;
                        xOffset = -3;
                        break;
                    case Buttons.Start:
                        buttonTexture = Textures.m_CTRL_Start;
                        yOffset = -4;
                        xOffset = 3;
                        break;
                    case Buttons.LeftStick:
                        buttonTexture = Textures.m_CTRL_Thumbstick_Left;
                        buttonScale *= .5f;
                        yOffset = 2;
                        break;
                    case Buttons.RightStick:
                        buttonTexture = Textures.m_CTRL_Thumbstick_Right;
                        buttonScale *= .5f;
                        yOffset = 2;
                        break;
                    case Buttons.RightTrigger:
                        buttonTexture = Textures.m_CTRL_Trigger_Right;
                        buttonScale *= .5f;
                        yOffset = 2;
                        break;
                    case Buttons.LeftTrigger:
                        buttonTexture = Textures.m_CTRL_Trigger_Left;
                        buttonScale *= .5f;
                        yOffset = 2;
                        break;
                }

                // A button with no case above leaves the texture null, so reading its Width throws
                // and the catch logs it without drawing anything. Layer depth has no effect in the
                // Deferred batches used here.
                Shared.mSpriteBatch.Draw(buttonTexture, new Vector2(position.X + xOffset, position.Y + yOffset), new Rectangle(0, 0, buttonTexture.Width, buttonTexture.Height),
                                                  (color == Color.Black ? Color.White : color), 0, Vector2.Zero, buttonScale, SpriteEffects.None, .01f);                

                // The caption is left-aligned and starts 30 pixels right of the icon position, 2
                // pixels lower.
                Game1.mVariables.mFont_Felix_Titling_48.DrawText(caption, new Vector2(position.X + 30, position.Y + 2), Felix_Titling_48.FontStyle.Regular, color,
                                                                                      FontShared.Align.Left, captionScale);

                // Sticks and triggers get a letter drawn over their icon: white on sticks at (+14,
                // +10), black on triggers at (+8, +10) and slightly larger.
                switch (button)
                {
                    case Buttons.LeftStick:
                        Game1.mVariables.mFont_Lucida_Console_20.DrawText("L",
                                        new Vector2(position.X + 14, position.Y + 10),
                                        Lucida_Console_20.FontStyle.Regular,
                                        Color.White, FontShared.Align.Center, new Vector2(scale * .6f));
                        break;

                    case Buttons.RightStick:
                        Game1.mVariables.mFont_Lucida_Console_20.DrawText("R",
                                        new Vector2(position.X + 14, position.Y + 10),
                                        Lucida_Console_20.FontStyle.Regular,
                                        Color.White, FontShared.Align.Center, new Vector2(scale * .6f));
                        break;

                    case Buttons.LeftTrigger:
                        Game1.mVariables.mFont_Lucida_Console_20.DrawText("L",
                                        new Vector2(position.X + 8, position.Y + 10),
                                        Lucida_Console_20.FontStyle.Regular,
                                        Color.Black, FontShared.Align.Center, new Vector2(scale * .7f));
                        break;

                    case Buttons.RightTrigger:
                        Game1.mVariables.mFont_Lucida_Console_20.DrawText("R",
                                        new Vector2(position.X + 8, position.Y + 10),
                                        Lucida_Console_20.FontStyle.Regular,
                                        Color.Black, FontShared.Align.Center, new Vector2(scale * .7f));
                        break;
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion
    }
}
