using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// Local matches: menus, lobby, play, pause menu and stats. To keep a match short, a test may
    /// set a paddle's goal count (a state play reaches) and place the ball in front of a goal
    /// through its own position and velocity fields; everything else is played with the pads.
    /// </summary>
    public partial class JobTests
    {
        private int mErrors;
        private NetworkSession Session { get { return mGame.Get(() => Game1.mNetworkHelper.NetworkSession); } }
        private static Paddle Blue { get { return Game1.mVariables.Paddle_Left; } }
        private static Ball TheBall { get { return Game1.mVariables.mBallManager.m_Ball; } }

        /// <summary>Holds the keys until the game shows the condition.</summary>
        private void HoldUntil(System.Func<bool> condition, params Keys[] keys)
        {
            mGame.Hold(keys);
            Assert.True(mGame.Until(condition, 5));
        }

        private void WaitInputHalt()
        {
            Assert.True(mGame.Until(() => !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput), 3));
        }

        /// <summary>Main menu -> Local -> the difficulty (down `downs` times from Normal) -> sides.</summary>
        private void OpenSidesMenu(int downs)
        {
            mErrors = mGame.Get(() => Error.mCount);
            Assert.Equal(Enums.GameState.MainMenu, State);
            Assert.Null(Session);
            Choose(() => Menus.mMainMenu_SelectedItem == Enums.MainMenu.Local);
            Assert.Equal(Enums.GameState.DifficultyMenu, State);
            for (int i = 0; i < downs; i++) { mGame.Press(Keys.Down); }
            mGame.Press(Keys.Enter);
            Assert.Equal(Enums.GameState.SidesMenu, State);
        }

        /// <summary>Pad One takes the blue side and Start opens the local lobby.</summary>
        private void OpenLobby()
        {
            mGame.Press(Keys.Left);
            mGame.Press(Keys.P);
            Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession != null && Game1.mVariables.mGameState == Enums.GameState.GamePlay, 3));
            Assert.Equal(NetworkSessionState.Lobby, Session.SessionState);
            WaitInputHalt();
        }

        /// <summary>Start on pad Two signs its profile in if it has none, then joins with it.</summary>
        private void JoinPadTwo()
        {
            for (int i = 0; i < 2 && Session.LocalGamers.Count < 2; i++) { mGame.Press(Keys.Tab); mGame.WaitFrames(2); }
            Assert.Equal(2, Session.LocalGamers.Count);
            WaitInputHalt();
        }

        /// <summary>A readies pad One (with `more`, other pads); after the countdown the ball is in play.</summary>
        private void ReadyAndPlay(params Keys[] more)
        {
            mGame.Press(new[] { Keys.Enter }.Concat(more).ToArray());
            Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Playing, 3));
            Assert.True(mGame.Get(() => Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.StartRound) && Game1.mVariables.mBallManager.ActiveBalls == 0));
            Assert.True(mGame.Until(() => Game1.mVariables.mBallManager.ActiveBalls == 1, 8));
        }

        /// <summary>Puts the ball just in front of the right goal, moving into it.</summary>
        private void ShootBallAtRightGoal()
        {
            mGame.Do(() =>
            {
                TheBall.m_position_cartesian.X = Shared.mBounds3D_SafeArea_Cartesian.Right + Ball.mBoundsPadding - 2;
                TheBall.m_velocity_cartesian = new Vector3(10, 0, 0);
            });
        }

        /// <summary>From the lobby or a match: the menu's last entry (End Match, Exit Lobby), then B.</summary>
        private void QuitToMainMenu()
        {
            if (Session.SessionState == NetworkSessionState.Playing)
            {
                mGame.Press(Keys.P);
                mGame.Press(Keys.Up);
                mGame.Press(Keys.Enter);
                Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby, 3));
            }
            mGame.Press(Keys.P);
            mGame.Press(Keys.Up);
            mGame.Press(Keys.Enter);
            Assert.Equal(Enums.GameState.SidesMenu, State);
            Assert.Null(Session);
            WaitInputHalt();
            mGame.Press(Keys.Back);
            Assert.Equal(Enums.GameState.MainMenu, State);
            WaitInputHalt();
            Assert.Equal(mErrors, mGame.Get(() => Error.mCount));
        }

        [Fact]
        public void J04_LocalGameFromMenusToLobbyMatchAgainstCpuAndBackToLobby()
        {
            OpenSidesMenu(1);
            Assert.Equal(Enums.Difficulty.Hard, mGame.Get(() => Menus.mDifficulty_SelectedItem));
            int signedIn = mGame.Get(() => Gamer.SignedInGamers.Count);
            mGame.Press(Keys.U);
            Assert.Equal(signedIn + 1, mGame.Get(() => Gamer.SignedInGamers.Count));
            // Pad Two (signed in now or before) takes red, then goes back to not playing.
            System.Func<LocalPlayer> padTwo = () => (LocalPlayer)Gamer.SignedInGamers.First(g => g.PlayerIndex == PlayerIndex.Two).Tag;
            mGame.Press(Keys.D);
            Assert.True(mGame.Get(() => padTwo().m_side == Enums.ScreenSide.Right && padTwo().m_IsPlaying));
            mGame.Press(Keys.A);
            Assert.True(mGame.Get(() => padTwo().m_side == Enums.ScreenSide.None && !padTwo().m_IsPlaying));
            OpenLobby();
            Assert.Equal(NetworkSessionType.Local, Session.SessionType);
            Assert.Null(mGame.Get(() => Game1.mVariables.Paddle_Right.m_player));

            ReadyAndPlay();
            // The CPU plays the empty red side: it shoots at the ball.
            Assert.True(mGame.Until(() => Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired] > 0, 5));

            int matchesWon = mGame.Get(() => Blue.m_Stats_Player[(int)Enums.PlayerStats.MatchesWon]);
            mGame.Do(() => Blue.m_goals = Variables.mGoalsPerRound - 1);
            ShootBallAtRightGoal();
            Assert.True(mGame.Until(() => Blue.m_goals == Variables.mGoalsPerRound, 2));
            // The round time shows for two seconds (fading over the last), then the new records.
            Assert.True(mGame.Until(() => Game1.mQueueManager.GetQueues(Enums.GameQueueTarget.ShowRoundTime).Any(q => q.TimeRemaining(Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds) > 1000), 1));
            Assert.True(mGame.Until(() => Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowNewRecord_FastestWin), 4));
            Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.RoundOver, 15));
            Assert.Equal(matchesWon + 1, mGame.Get(() => Blue.m_Stats_Player[(int)Enums.PlayerStats.MatchesWon]));
            Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.GamePlay && Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby, 5));

            QuitToMainMenu();
        }

        [Fact]
        public void J05_SecondPadJoinsTheLocalLobbyWithStartAndPlaysTheRedPaddle()
        {
            OpenSidesMenu(0);
            OpenLobby();
            JoinPadTwo();
            Assert.Equal(PlayerIndex.Two, mGame.Get(() => Game1.mVariables.Paddle_Right.SignedInGamer.PlayerIndex));

            ReadyAndPlay(Keys.Space);
            float y = mGame.Get(() => Game1.mVariables.Paddle_Right.Position_Polar.Y);
            HoldUntil(() => Game1.mVariables.Paddle_Right.Position_Polar.Y > y + 50, Keys.S);

            QuitToMainMenu();
        }

        /// <summary>Pad One blue, pad Two red (no CPU to move the ball), both ready, ball in play.</summary>
        private void PlayTwoPlayerMatch()
        {
            OpenSidesMenu(0);
            OpenLobby();
            JoinPadTwo();
            ReadyAndPlay(Keys.Space);
        }

        [Fact]
        public void J06a_PaddleMovesAndDeflectsWithSpinWallBouncesRecolourBordersAndSupercharge()
        {
            PlayTwoPlayerMatch();
            float y = mGame.Get(() => Blue.Position_Polar.Y);
            HoldUntil(() => Blue.Position_Polar.Y < y - 30, Keys.Up);

            // The ball comes at the paddle while the stick is held up: it goes back with upward spin.
            mGame.Do(() =>
            {
                Rectangle paddle = Blue.PositionAdjusted_RectanglePolar;
                TheBall.Position_Polar = new Vector2(paddle.Right + 4, paddle.Center.Y - TheBall.PositionRect_Polar.Height / 2);
                TheBall.m_velocity_cartesian = new Vector3(-5, 0, 0);
            });
            Assert.True(mGame.Until(() => TheBall.m_velocity_cartesian.X > 0, 2));
            mGame.Hold();
            Assert.Equal(10f, mGame.Get(() => TheBall.m_velocity_cartesian.Y), 1);

            // Last hit by blue, it bounces off the top, then off the bottom wall.
            Assert.True(mGame.Until(() => Game1.mVariables.mBorderColor_Top == Color.Blue, 3));
            Assert.False(mGame.Get(() => Blue.IsSupercharged));
            mGame.Do(() => TheBall.m_velocity_cartesian = new Vector3(0, -40, 0));
            Assert.True(mGame.Until(() => Game1.mVariables.mBorderColor_Bottom == Color.Blue, 3));
            Assert.True(mGame.Get(() => Blue.IsSupercharged));
            // Supercharged, the cannons cost no energy.
            int shots = mGame.Get(() => Blue.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]);
            mGame.Press(Keys.RightShift);
            Assert.Equal(shots + 1, mGame.Get(() => Blue.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired]));
            Assert.Equal(100f, mGame.Get(() => Blue.m_WeaponEnergy));

            // A ball at rest against the paddle is deflected where it lies, and play goes on.
            int deflections = mGame.Get(() => Blue.m_Stats_Player[(int)Enums.PlayerStats.Deflections]);
            mGame.Do(() =>
            {
                Rectangle paddle = Blue.PositionAdjusted_RectanglePolar;
                TheBall.Position_Polar = new Vector2(paddle.Left, paddle.Center.Y);
                TheBall.m_velocity_cartesian = Vector3.Zero;
                TheBall.m_CollisionDetected = false;
            });
            Assert.True(mGame.Until(() => Blue.m_Stats_Player[(int)Enums.PlayerStats.Deflections] > deflections, 2));

            QuitToMainMenu();
        }

        [Fact]
        public void J06b_CannonsAimWithRightStickBlasterFiresEnergyOverheatsAndCoolsDown()
        {
            PlayTwoPlayerMatch();
            System.Func<int> shots = () => Blue.m_Stats_Player[(int)Enums.PlayerStats.ShotsFired];
            System.Func<bool> triggersUp = () => GamePad.GetState(PlayerIndex.One).Triggers == new GamePadTriggers();
            int fired = mGame.Get(shots);
            // Away from the ball (mid-court), aim up with the right stick and fire.
            float y = mGame.Get(() => Blue.Position_Polar.Y);
            HoldUntil(() => Blue.Position_Polar.Y < y - 100, Keys.Up);
            Vector2 aim = mGame.Get(() => (Vector2)F(Blue, "m_crosshairTarget"));
            HoldUntil(() => ((Vector2)F(Blue, "m_crosshairTarget")).Y < aim.Y - 40, Keys.I);
            HoldUntil(() => shots() == fired + 1, Keys.I, Keys.RightShift);
            Assert.InRange(mGame.Get(() => Blue.m_WeaponEnergy), 80f, 82f);
            HoldUntil(triggersUp, Keys.I);
            HoldUntil(() => shots() == fired + 2, Keys.I, Keys.RightControl);
            Assert.InRange(mGame.Get(() => Blue.m_WeaponEnergy), 40f, 43f);

            // Fire until the energy is gone: the cannons overheat and only click.
            for (int i = 0; i < 12 && mGame.Get(() => Blue.m_WeaponEnergy) > 0; i++)
            {
                HoldUntil(triggersUp, Keys.I);
                mGame.WaitFrames(14);
                HoldUntil(() => !triggersUp(), Keys.I, Keys.RightShift);
            }
            Assert.True(mGame.Get(() => Blue.m_WeaponEnergy) <= 0);
            fired = mGame.Get(shots);
            HoldUntil(triggersUp, Keys.I);
            mGame.WaitFrames(14);
            HoldUntil(() => !triggersUp(), Keys.I, Keys.RightShift);
            mGame.WaitFrames(2);
            Assert.Equal(fired, mGame.Get(shots));
            // Five seconds later the meter refills.
            Assert.True(mGame.Until(() => Blue.m_WeaponsRecharging, 6));
            Assert.True(mGame.Until(() => !Blue.m_WeaponsRecharging && Blue.m_WeaponEnergy == 100, 3));

            QuitToMainMenu();
        }

        [Fact]
        public void J07_LobbyAndPauseMenuResumeDifficultyControlsEndMatchAndExit()
        {
            OpenSidesMenu(0);
            OpenLobby();
            mGame.Press(Keys.P);
            Assert.True(mGame.Get(() => Variables.mShowPauseMenu && Variables.mPaused && Menus.mPauseMenu_SelectedItem == Enums.PauseMenu.Resume));
            mGame.Press(Keys.Enter);
            Assert.False(mGame.Get(() => Variables.mShowPauseMenu || Variables.mPaused));

            // The host's difficulty: Normal -> Hard, also in the session's properties.
            ChangeDifficulty(1);
            Assert.Equal(Enums.Difficulty.Hard, mGame.Get(() => Menus.mDifficulty_SelectedItem));
            Assert.Equal((int)Enums.Difficulty.Hard, Session.SessionProperties[2]);
            Assert.False(mGame.Get(() => Variables.mShowPauseMenu));

            // Controls (Invite Friends is hidden in a local game), then back and close.
            mGame.Press(Keys.P);
            mGame.Press(Keys.Down);
            mGame.Press(Keys.Down);
            Assert.Equal(Enums.PauseMenu.Controls, mGame.Get(() => Menus.mPauseMenu_SelectedItem));
            mGame.Press(Keys.Enter);
            Assert.Equal(Enums.PauseMenuScreen.Controls, mGame.Get(() => Menus.mPauseMenuScreen));
            mGame.Press(Keys.Back);
            Assert.Equal(Enums.PauseMenuScreen.Main, mGame.Get(() => Menus.mPauseMenuScreen));
            mGame.Press(Keys.Back);
            Assert.False(mGame.Get(() => Variables.mShowPauseMenu));

            // In the match Start pauses it; End Match returns to the lobby.
            ReadyAndPlay();
            mGame.Press(Keys.P);
            Assert.True(mGame.Get(() => Variables.mPaused));
            mGame.Press(Keys.Up);
            Assert.Equal(Enums.PauseMenu.Quit, mGame.Get(() => Menus.mPauseMenu_SelectedItem));
            mGame.Press(Keys.Enter);
            Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby, 3));
            // Exit Lobby leaves the session for the sides menu.
            QuitToMainMenu();
        }

        /// <summary>Lobby menu -> Difficulty -> `moves` down (up when negative) -> A.</summary>
        private void ChangeDifficulty(int moves)
        {
            mGame.Press(Keys.P);
            mGame.Press(Keys.Down);
            mGame.Press(Keys.Enter);
            Assert.Equal(Enums.PauseMenuScreen.Difficulty, mGame.Get(() => Menus.mPauseMenuScreen));
            for (int i = 0; i < System.Math.Abs(moves); i++) { mGame.Press(moves > 0 ? Keys.Down : Keys.Up); }
            mGame.Press(Keys.Enter);
        }

        [Fact]
        public void J11_FinishedMatchSavesStatsThatLoadAgainForTheSameProfileModeAndDifficulty()
        {
            OpenSidesMenu(4);
            Assert.Equal(Enums.Difficulty.Easy, mGame.Get(() => Menus.mDifficulty_SelectedItem));
            OpenLobby();
            ReadyAndPlay();
            mGame.Do(() => Blue.m_goals = Variables.mGoalsPerRound - 1);
            ShootBallAtRightGoal();
            Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.RoundOver, 20));
            Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby, 5));

            System.Xml.XmlDocument file = new System.Xml.XmlDocument();
            file.Load(System.IO.Path.Combine(mGame.DataFolder, "InfernoBall", "savegame.sav"));
            System.Xml.XmlNode player = file.DocumentElement.SelectSingleNode("Player1/Local/Easy");
            System.Xml.XmlNode cpu = file.DocumentElement.SelectSingleNode("CPU/Local/Easy");
            int[] saved = { int.Parse(player["MatchesWon"].InnerText), int.Parse(player["MatchesPlayed"].InnerText), int.Parse(player["RoundsWon"].InnerText) };
            Assert.True(saved[0] >= 1 && saved[1] >= saved[0] && saved[2] >= 1);
            Assert.Equal(saved, mGame.Get(() => Blue.m_Stats_Player.Take(3).ToArray()));
            Assert.Equal("0", cpu["MatchesWon"].InnerText);
            Assert.Equal(saved[1].ToString(), cpu["MatchesPlayed"].InnerText);

            // Another difficulty loads its own record; back on Easy the saved one shows again.
            ChangeDifficulty(3);
            Assert.Equal(Enums.Difficulty.Insane, mGame.Get(() => Menus.mDifficulty_SelectedItem));
            Assert.NotEqual(saved, mGame.Get(() => Blue.m_Stats_Player.Take(3).ToArray()));
            ChangeDifficulty(-3);
            Assert.Equal(saved, mGame.Get(() => Blue.m_Stats_Player.Take(3).ToArray()));

            QuitToMainMenu();
        }

        private static object F(object o, string name)
        {
            return o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
        }
    }
}
