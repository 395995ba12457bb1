using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// Network messages: what a client writes the host reads back field for field, and only a host
    /// of a network (not local) session queues messages for the other machine.
    /// </summary>
    [Collection("Game")]
    public class NetworkRuleTests
    {
        private readonly GameFixture mGame;
        public NetworkRuleTests(GameFixture game) { mGame = game; }

        [Fact]
        public void TheHostReadsAClientMessageFieldForFieldAndOnlyAHostOfANetworkSessionQueuesMessages()
        {
            string result = mGame.Get(() =>
            {
                Ball ball = Game1.mVariables.mBallManager.m_Ball;
                Vector3 position = ball.m_position_cartesian, velocity = ball.m_velocity_cartesian;
                NetworkSession gameSession = Game1.mNetworkHelper.NetworkSession;
                NetworkSession systemLink = NetworkSession.Create(NetworkSessionType.SystemLink, Gamer.SignedInGamers.Take(1), 2, 0, new NetworkSessionProperties());
                NetworkSession local = NetworkSession.Create(NetworkSessionType.Local, Gamer.SignedInGamers.Take(1), 2, 0, new NetworkSessionProperties());
                try
                {
                    // A queued client message goes out as one packet (type, fields, footer) to the
                    // host; here the host is the sender too, so it receives and reads it back.
                    NetworkHelper helper = new NetworkHelper();
                    helper.NetworkSession = systemLink;
                    helper.ClientMessages.Messages.Add(new ClientMessage(NetworkMessage.MessageType.BallImpact, 0, SendDataOptions.Reliable, new Vector3(1, 2, 3), new Vector3(4, 5, 6)));
                    helper.Client_WriteClientData();
                    systemLink.Update();
                    int errors = Error.mCount;
                    helper.Server_ReadClientData(systemLink.LocalGamers[0], mGame.Game);
                    string readBack = ball.m_position_cartesian + " " + ball.m_velocity_cartesian + " " + (Error.mCount - errors) + " "
                        + systemLink.LocalGamers[0].IsDataAvailable + " " + helper.ClientMessages.Messages.Count;

                    // The queues ask the game's session whether this machine hosts a network session.
                    string queued = "";
                    foreach (NetworkSession session in new[] { systemLink, local })
                    {
                        Game1.mNetworkHelper.NetworkSession = session;
                        helper.ServerMessages.Add(NetworkMessage.MessageType.ResetMatch, SendDataOptions.Reliable);
                        helper.ClientMessages.Add(NetworkMessage.MessageType.ClientConsoleReady, 0, SendDataOptions.Reliable);
                        queued += " " + helper.ServerMessages.Messages.Count + helper.ClientMessages.Messages.Count;
                    }
                    return readBack + queued;
                }
                finally
                {
                    Game1.mNetworkHelper.NetworkSession = gameSession;
                    ball.m_position_cartesian = position;
                    ball.m_velocity_cartesian = velocity;
                    systemLink.Dispose();
                    local.Dispose();
                }
            });
            Assert.Equal("{X:1 Y:2 Z:3} {X:4 Y:5 Z:6} 0 False 0 10 10", result);
        }

        [Fact]
        public void TheClientsRoundStartAckStartsTheHostsCountdownAndAMessageThatCannotBeWrittenLeavesNoneToResend()
        {
            string result = mGame.Get(() =>
            {
                QueueManager gameQueues = Game1.mQueueManager;
                NetworkSession systemLink = NetworkSession.Create(NetworkSessionType.SystemLink, Gamer.SignedInGamers.Take(1), 2, 0, new NetworkSessionProperties());
                try
                {
                    Game1.mQueueManager = new QueueManager(4);
                    NetworkHelper helper = new NetworkHelper();
                    helper.NetworkSession = systemLink;
                    LocalNetworkGamer host = systemLink.LocalGamers[0];
                    // The client's answer to ResetMatch carries no fields; the host starts the round.
                    int errors = Error.mCount;
                    helper.ClientMessages.Messages.Add(new ClientMessage(NetworkMessage.MessageType.ClientReceivedRoundStart, 0, SendDataOptions.ReliableInOrder));
                    helper.Client_WriteClientData();
                    systemLink.Update();
                    helper.Server_ReadClientData(host, mGame.Game);
                    string ack = (Error.mCount - errors) + " " + Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.StartRound) + " " + helper.ClientMessages.Messages.Count;

                    // A message the client has no writer for (the host's ResetMatch) fails; the
                    // impact queued before it goes out once, not again on the next frame.
                    helper.ClientMessages.Messages.Add(new ClientMessage(NetworkMessage.MessageType.BallImpact, 0, SendDataOptions.Reliable, Vector3.One, Vector3.One));
                    helper.ClientMessages.Messages.Add(new ClientMessage(NetworkMessage.MessageType.ResetMatch, 0, SendDataOptions.Reliable));
                    helper.Client_WriteClientData();
                    helper.Client_WriteClientData();
                    systemLink.Update();
                    int packets = 0;
                    NetworkGamer sender;
                    for (; host.IsDataAvailable; packets++) { host.ReceiveData(new PacketReader(), out sender); }
                    return ack + " " + packets + " " + helper.ClientMessages.Messages.Count;
                }
                finally
                {
                    Game1.mQueueManager = gameQueues;
                    systemLink.Dispose();
                }
            });
            Assert.Equal("0 True 0 1 0", result);
        }
    }
}
