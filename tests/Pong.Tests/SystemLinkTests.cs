using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// System Link over loopback: the game hosts a match, and the test plays the joining machine
    /// through the Net stand-in (a second NetworkSession in this process, joined over 127.0.0.1).
    /// A JobTests method (named after the J tests) so that it runs after J01.
    /// </summary>
    public partial class JobTests
    {
        [Fact]
        public void S01_SystemLinkMatch_JoiningPaddleMovesOnHost_HostBallAndGoalReachJoiningSide()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Environment.SetEnvironmentVariable("PONG_SYSTEMLINK", "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            Guide.SetTrialModeForTest(false);
            int errors = Error.mCount;
            NetworkSession client = null;
            HashSet<NetworkMessage.MessageType> received = new HashSet<NetworkMessage.MessageType>();
            try
            {
                // The game hosts: System Link, Create Match, Public, Normal, Blue side, Start.
                Choose(() => Menus.mMainMenu_SelectedItem == Enums.MainMenu.SystemLink);
                Choose(() => Menus.mNetworkMenu_SelectedItem == Enums.NetworkMenu.CreateMatch);
                Choose(() => Menus.mNetworkMatchTypeMenu_SelectedItem == Enums.NetworkMatchTypeMenu.Public);
                Choose(() => Menus.mDifficulty_SelectedItem == Enums.Difficulty.Normal);
                mGame.Press(Keys.Left);
                mGame.Press(Keys.P);
                Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession != null && !Variables.mShowLoading));

                // The joining side finds the session and joins it; the host gives it its own Id.
                NetworkSessionProperties search = new NetworkSessionProperties();
                search[0] = (int)Enums.SearchProperties.LocalMultiPlayer;
                AvailableNetworkSession found = Assert.Single(NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, mGame.Get(() => Gamer.SignedInGamers.Take(1).ToList()), search, null, null)));
                Assert.Equal(new object[] { "Player1", 1, (int)Enums.ScreenSide.Left, (int)Enums.Difficulty.Normal }, new object[] { found.HostGamertag, found.OpenPublicGamerSlots, found.SessionProperties[3], found.SessionProperties[2] });
                client = NetworkSession.Join(found);
                Assert.NotEqual(client.Host.Id, client.LocalGamers[0].Id);
                Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession.RemoteGamers.Count == 1 && !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput)));

                // Both ready: the host starts the game on both machines.
                client.LocalGamers[0].IsReady = true;
                mGame.Press(Keys.Enter);
                Assert.True(ClientUntil(client, received, () => client.SessionState == NetworkSessionState.Playing));
                Assert.True(mGame.Until(() => Game1.mVariables.mBallManager.m_Ball.m_SpriteState == SpriteState.Active, 10));

                // The joining side's paddle moves on the host.
                Vector3 paddle = mGame.Get(() => Game1.mVariables.Paddle_Right.m_position_cartesian) + new Vector3(0, 60, 0);
                SendPaddle(client, paddle);
                Assert.True(mGame.Until(() => Game1.mVariables.Paddle_Right.m_position_cartesian == paddle));

                // The host serves with its cannons, the joining paddle follows the ball and sends it
                // back, the host's paddle moves out of its way: the host's goal reaches the joining side.
                Assert.True(ClientUntil(client, received, () =>
                {
                    Vector3[] ball = mGame.Get(() => new[] { Game1.mVariables.mBallManager.m_Ball.m_position_cartesian, Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian });
                    mGame.Hold(ball[1] == Vector3.Zero ? new[] { Keys.RightShift } : ball[1].X > 0 ? new Keys[0] : new[] { ball[0].Y > 0 ? Keys.Down : Keys.Up });
                    paddle.Y = ball[0].Y - 30;
                    SendPaddle(client, paddle);
                    return received.Contains(NetworkMessage.MessageType.PlayerScored);
                }, 25));
                mGame.Hold();
                Assert.Contains(NetworkMessage.MessageType.BallImpact, received);

                // The host ends the match (End Match): the joining side is back in the lobby; it leaves.
                mGame.Press(Keys.P);
                Choose(() => Menus.mPauseMenu_SelectedItem == Enums.PauseMenu.Quit);
                Assert.True(ClientUntil(client, received, () => client.SessionState == NetworkSessionState.Lobby));
                client.Dispose();
                Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession.RemoteGamers.Count == 0));

                // Exit Lobby, then the network menu's Main Menu.
                mGame.Press(Keys.P);
                Choose(() => Menus.mPauseMenu_SelectedItem == Enums.PauseMenu.Quit);
                Choose(() => Menus.mNetworkMenu_SelectedItem == Enums.NetworkMenu.MainMenu);
                Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.MainMenu && Game1.mNetworkHelper.NetworkSession == null));
                Assert.Equal(errors, Error.mCount);
            }
            finally
            {
                mGame.Hold();
                if (client != null) { client.Dispose(); }
                Guide.SetTrialModeForTest(true);
                Assert.True(mGame.Until(() => !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput)));
            }
        }

        /// <summary>Presses Down on pad One until the item is selected, then A.</summary>
        private void Choose(Func<bool> selected)
        {
            for (int i = 0; i < 8 && !mGame.Get(selected); i++) { mGame.Press(Keys.Down); }
            Assert.True(mGame.Get(selected));
            mGame.Press(Keys.Enter);
        }

        /// <summary>Runs the joining side (its session's Update, noting the host's message types) until the condition holds.</summary>
        private static bool ClientUntil(NetworkSession client, HashSet<NetworkMessage.MessageType> received, Func<bool> condition, double seconds = 10)
        {
            PacketReader reader = new PacketReader();
            for (DateTime limit = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < limit; Thread.Sleep(10))
            {
                client.Update();
                NetworkGamer sender;
                while (client.LocalGamers[0].IsDataAvailable)
                {
                    client.LocalGamers[0].ReceiveData(reader, out sender);
                    received.Add((NetworkMessage.MessageType)reader.ReadInt16());
                }
                if (condition()) { return true; }
            }
            return false;
        }

        private static void SendPaddle(NetworkSession client, Vector3 position)
        {
            PacketWriter writer = new PacketWriter();
            writer.Write((short)NetworkMessage.MessageType.PaddlePosition);
            writer.Write(position);
            writer.Write((short)0x0F);
            client.LocalGamers[0].SendData(writer, SendDataOptions.None, client.Host);
        }
    }
}
