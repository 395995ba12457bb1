/*
 * Keeps a two-player Pong match in step over an XNA NetworkSession, with the host machine and one
 * joining machine exchanging paddle positions, queued game events and player stats. Each frame the
 * game calls Update_Begin, which records local gamepad state, sends this machine's outgoing data
 * on the host or client path, pumps the session, and then drains incoming packets; Update_End runs
 * after the frame's game logic. Outgoing events wait in ServerMessages or ClientMessages, filled
 * by other code and by the read handlers here, and each write pass serializes and then clears its
 * queue. Every packet is an Int16 message type, a type-specific payload and an Int16 0x0F footer,
 * so each reader must consume fields in exactly the order its matching writer wrote them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using SharedCode;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Pong
{
    /// <summary>
    /// Owns one session plus a writer/reader pair per direction, so host-bound and client-bound
    /// traffic never share a packet buffer.
    /// </summary>
    public class NetworkHelper
    {
        #region Fields

        /// <summary>
        /// Minimum gap between the client's unreliable paddle-position sends, compared against
        /// Shared.SubtractTime(m_LastSendDelayStarted); the host path applies no such limit.
        /// </summary>
        private const Int32 MillisecondsPerSendDelay = 10;
        private NetworkSession networkSession = null;
        private AvailableNetworkSessionCollection availableSessions = null;
        /// <summary>
        /// Latest GameTime passed to Update_Begin; Reset replaces it with a fresh GameTime. The
        /// client send throttle reads Shared.mGameTime rather than this field.
        /// </summary>
        public GameTime m_gameTime = null;

        /// <summary>
        /// The client* pair carries client-to-host packets and the server* pair host-to-client
        /// packets; each writer holds one message and is handed to SendData before the next message
        /// is written.
        /// </summary>
        private readonly PacketWriter clientPacketWriter = new PacketWriter();
        private readonly PacketReader clientPacketReader = new PacketReader();
        private readonly PacketWriter serverPacketWriter = new PacketWriter();
        private readonly PacketReader serverPacketReader = new PacketReader();

        /// <summary>
        /// Public flag that this class only sets back to false, in Reset.
        /// </summary>
        public Boolean IsJoiningMachine = false;
        private ServerMessages serverMessages = new ServerMessages();
        private ClientMessages clientMessages = new ClientMessages();

        /// <summary>
        /// Static traffic counters shared by every NetworkHelper instance; Reset zeroes them
        /// together with the instance state.
        /// </summary>
        public static Int32
            mServerMessagesReceivedFromClient = 0,
            mServerMessagesSentToClient = 0,
            mClientMessagesReceivedFromServer = 0,
            mClientMessagesSentToServer = 0;
        /// <summary>
        /// Backing list for PendingResponses; Reset clears it.
        /// </summary>
        private List<Responses> _responses = new List<Responses>();

        /// <summary>
        /// Game time of the last client paddle-send check. TimeSpan.Zero means none since Reset,
        /// which lets the first send through without waiting.
        /// </summary>
        TimeSpan m_LastSendDelayStarted = TimeSpan.Zero;

        #endregion

        #region Properties

        public NetworkSession NetworkSession
        {
            get
            {
                return this.networkSession;
            }
            set
            {
                this.networkSession = value;
            }
        }

        /// <summary>
        /// Stored for callers; nothing in this class reads it.
        /// </summary>
        public AvailableNetworkSessionCollection AvailableSessions
        {
            get
            {
                return this.availableSessions;
            }
            set
            {
                this.availableSessions = value;
            }
        }

        /// <summary>
        /// Returns the same object as the serverMessages field, so messages added through this
        /// property are sent by Server_WriteServerData and cleared with that queue.
        /// </summary>
        public ServerMessages ServerMessages
        {
            get
            {
                return this.serverMessages;
            }
            set
            {
                this.serverMessages = value;
            }
        }

        public ClientMessages ClientMessages
        {
            get
            {
                return this.clientMessages;
            }
            set
            {
                this.clientMessages = value;
            }
        }

        /// <summary>
        /// Read-only views of the current lengths of the four packet buffers; reading them changes
        /// no state.
        /// </summary>
        public Int32 Length_ClientPacketWriter
        {
            get
            {
                return clientPacketWriter.Length;
            }
        }
        public Int32 Length_ClientPacketReader
        {
            get
            {
                return clientPacketReader.Length;
            }
        }
        public Int32 Length_ServerPacketWriter
        {
            get
            {
                return serverPacketWriter.Length;
            }
        }
        public Int32 Length_ServerPacketReader
        {
            get
            {
                return serverPacketReader.Length;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers' Add and Remove calls change the same list
        /// that Reset clears.
        /// </summary>
        public List<Responses> PendingResponses
        {
            get
            {
                return _responses;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pairs a request id with a gamer index. Because this is a struct, an entry read from
        /// PendingResponses is a copy, and changing its fields leaves the stored entry unchanged.
        /// </summary>
        public struct Responses
        {
            public Int32 m_requestID;
            public Int32 m_gamerIndex;

            public Responses(Int32 requestID, Int32 gamerIndex)
            {
                this.m_requestID = requestID;
                this.m_gamerIndex = gamerIndex;
            }
        }
        /// <summary>
        /// Returns the helper to its pre-session state: it clears both message queues and the
        /// pending responses, restarts the send throttle and zeroes the shared counters. An
        /// exception is logged through Error.Write_Ex instead of thrown, and the steps after the
        /// failing one are then skipped.
        /// </summary>
        public void Reset()
        {
            try
            {
                m_gameTime = new GameTime();
                serverMessages.Reset();
                ServerMessages.Reset();
                clientMessages.Reset();
                _responses.Clear();
                IsJoiningMachine = false;
                m_LastSendDelayStarted = TimeSpan.Zero;
                mServerMessagesReceivedFromClient = 0;
                mServerMessagesSentToClient = 0;
                mClientMessagesReceivedFromServer = 0;
                mClientMessagesSentToServer = 0;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Searches AllGamers linearly for a matching Id. It returns null when no gamer matches,
        /// and also when the search throws, for example with no session, where the foreach
        /// dereferences null; that exception is logged first.
        /// </summary>
        public NetworkGamer GetGamerForID(Int32 Id)
        {
            NetworkGamer returnValue = null;
            try
            {
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    if (gamer.Id == Id)
                    {
                        returnValue = gamer;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Runs the network half of a frame in a fixed order: capture each local pad, send this
        /// machine's data, finalize remote controller states, call NetworkSession.Update so packets
        /// are exchanged, then read incoming data per local gamer. Writing comes before Update, the
        /// XNA call that actually transmits queued outgoing data and receives the peer's.
        /// </summary>
        public void Update_Begin(GameTime gameTime, Game1 main)
        {
            try
            {
                // Stored before the session check, so m_gameTime follows the game clock even when
                // there is no session.
                m_gameTime = gameTime;
                if (NetworkSession != null)
                {
                    // read controller states
                    //
                    foreach (LocalNetworkGamer localGamer in NetworkSession.LocalGamers)
                    {
                        // Gamers without a Tag are skipped. The pad is read by the gamer's
                        // signed-in PlayerIndex, so each local profile records its own controller.
                        if (localGamer.Tag != null)
                            (localGamer.Tag as NetworkPlayer).m_ControllerState.SetState_Current(GamePad.GetState(localGamer.SignedInGamer.PlayerIndex));
                    }

                    // The session is re-checked after each stage, so if a stage leaves
                    // NetworkSession null, the rest of the pass returns instead of dereferencing
                    // it.
                    if (NetworkSession == null) return;

                    // write data to others...
                    //
                    if (NetworkSession.IsHost) Server_WriteServerData(main);
                    else Client_WriteClientData();

                    // finalize
                    //
                    foreach (NetworkGamer remoteGamer in NetworkSession.RemoteGamers)
                    {
                        // Remote gamers' controller states are finalized here, before this frame's
                        // packets are read. Local gamers are finalized in Update_End, after game
                        // logic has used them.
                        if (remoteGamer.Tag != null)
                            (remoteGamer.Tag as NetworkPlayer).m_ControllerState.EqualizeStates();
                    }

                    if (NetworkSession == null) return;

                    // read data from others...
                    //
                    NetworkSession.Update();

                    if (NetworkSession == null) return;
                    foreach (LocalNetworkGamer localGamer in NetworkSession.LocalGamers)
                    {
                        // Each local gamer drains its own incoming data: Server_ReadClientData on
                        // the host, Client_ReadServerData on a joining machine. Replies these
                        // handlers queue are sent by the next frame's write stage.
                        if (localGamer.IsHost) Server_ReadClientData(localGamer, main);
                        else Client_ReadServerData(localGamer, main);

                        if (NetworkSession == null) return;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        } // end: Update_Begin();

        /// <summary>
        /// Call this after the frame's game logic. It applies EqualizeStates to each tagged local
        /// gamer's controller state, pairing with the SetState_Current call in Update_Begin.
        /// </summary>
        public void Update_End()
        {
            try
            {
                if (NetworkSession != null)
                {
                    // finalize controller states
                    //
                    foreach (LocalNetworkGamer localGamer in NetworkSession.LocalGamers)
                    {
                        if (localGamer.Tag != null)
                            (localGamer.Tag as NetworkPlayer).m_ControllerState.EqualizeStates();
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        } // end: Update_End();

        /// <summary>
        /// Client-side send pass. It always sends to the host from LocalGamers[0], so only the
        /// first local gamer's paddle is synchronized. It writes an optional paddle-position
        /// packet, then one packet per queued client message in queue order, each with that
        /// message's own SendDataOptions.
        /// </summary>
        public void Client_WriteClientData()
        {
            try
            {
                // Paddle updates stop while the session is not Playing and while a StartRound or
                // ShowRoundTime entry is queued; the queued-message loop below runs regardless.
                if (networkSession.SessionState == NetworkSessionState.Playing &&
                    !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.StartRound) &&
                    !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowRoundTime))
                {
                    // At most one position packet per MillisecondsPerSendDelay. The timestamp is
                    // taken whenever the gate opens, even when the paddle has not moved and
                    // nothing is sent.
                    if (m_LastSendDelayStarted == TimeSpan.Zero ||
                        Shared.SubtractTime(m_LastSendDelayStarted) >= MillisecondsPerSendDelay)
                    {
                        m_LastSendDelayStarted = Shared.mGameTime.TotalGameTime;

                        Paddle paddle = (networkSession.LocalGamers[0].Tag as NetworkPlayer).Paddle;

                        // Unchanged positions are not resent. lastSent is updated before the
                        // write, so the next comparison is against the value just put on the wire.
                        if (paddle.m_position_cartesian != paddle.m_position_cartesian_lastSent)
                        {
                            paddle.m_position_cartesian_lastSent = paddle.m_position_cartesian;

                            // With SendDataOptions.None a packet may be lost. The receiver
                            // overwrites the paddle position with each packet it does get, so the
                            // next change replaces a lost one.
                            clientPacketWriter.Write((Int16)NetworkMessage.MessageType.PaddlePosition);
                            clientPacketWriter.Write(paddle.m_position_cartesian);
                            // Every packet ends with this Int16 footer. The reader throws if the
                            // value after the payload differs, which exposes a case that read
                            // fewer or more bytes than were written.
                            clientPacketWriter.Write((Int16)(0x0F));
                            networkSession.LocalGamers[0].SendData(clientPacketWriter, SendDataOptions.None, NetworkSession.Host);
                        }
                    }
                }

                // send messages...
                //
                foreach (var message in clientMessages.Messages)
                {
                    // Each queued message becomes its own packet: the type, then the payload from
                    // m_args in the fixed order the matching reader expects, then the footer. The
                    // casts must match the boxed types exactly, or the unbox throws and ends the
                    // pass.
                    clientPacketWriter.Write((Int16)message.m_type);
                    switch (message.m_type)
                    {
                        case NetworkMessage.MessageType.BulletFired:
                            clientPacketWriter.Write((Vector3)message.m_args[0]);
                            clientPacketWriter.Write((Vector3)message.m_args[1]);
                            clientPacketWriter.Write((Single)message.m_args[2]);
                            clientPacketWriter.Write((Single)message.m_args[3]);
                            clientPacketWriter.Write((Vector3)message.m_args[4]);
                            clientPacketWriter.Write((Vector3)message.m_args[5]);
                            break;
                        case NetworkMessage.MessageType.BlasterFired:
                            clientPacketWriter.Write((Vector3)message.m_args[0]);
                            clientPacketWriter.Write((Vector3)message.m_args[1]);
                            clientPacketWriter.Write((Single)message.m_args[2]);
                            break;
                        case NetworkMessage.MessageType.BallImpact:
                            clientPacketWriter.Write((Vector3)message.m_args[0]);
                            clientPacketWriter.Write((Vector3)message.m_args[1]);
                            break;
                        case NetworkMessage.MessageType.PlayerScored:
                            clientPacketWriter.Write((Int16)message.m_args[0]);
                            clientPacketWriter.Write((Int32)message.m_args[1]);

                            // The goal is applied locally as it is written, and the receiver
                            // applies it on reading, so each side scores it once.
                            Game1.mVariables.mBallManager.m_Ball.GoalScored((Enums.ScreenSide)message.m_args[0], (Int32)message.m_args[1]);
                            break;
                        // Stats travel with slots 0/1 and 2/3 swapped on the wire, and the reader
                        // stores them back into the swapped slots, restoring the original layout.
                        // For example, {10, 20, 30, 40, …} goes out as 20, 10, 40, 30, … and is
                        // read back as [1]=20, [0]=10, [3]=40, [2]=30. The array needs at least
                        // ten elements.
                        case NetworkMessage.MessageType.PlayerStats_SendClientStatsToServer:
                            Int32[] array = (Int32[])message.m_args[0];
                            clientPacketWriter.Write(array[1]);
                            clientPacketWriter.Write(array[0]);
                            clientPacketWriter.Write(array[3]);
                            clientPacketWriter.Write(array[2]);
                            clientPacketWriter.Write(array[4]);
                            clientPacketWriter.Write(array[5]);
                            clientPacketWriter.Write(array[6]);
                            clientPacketWriter.Write(array[7]);
                            clientPacketWriter.Write(array[8]);
                            clientPacketWriter.Write(array[9]);
                            break;
                        case NetworkMessage.MessageType.SendPlayerCollision:
                            clientPacketWriter.Write((Int16)message.m_args[0]);
                            clientPacketWriter.Write((Vector3)message.m_args[1]);
                            clientPacketWriter.Write((Vector3)message.m_args[2]);
                            break;
                        // These send only the type and the footer. Their queued args are not
                        // transmitted.
                        case NetworkMessage.MessageType.ClientConsoleReady:
                        case NetworkMessage.MessageType.ClientReceivedRoundStart:
                            break;
                        default:
                            // The exception is caught below, so messages after this one are not
                            // sent, and the queue is cleared there.
                            throw new Exception("Missing implementation for message.m_type: " + message.m_type);
                    }
                    clientPacketWriter.Write((Int16)(0x0F));

                    if (clientPacketWriter.Length > 0)
                    {
                        // Sent to the host only, with the options the message was queued with.
                        networkSession.LocalGamers[0].SendData(clientPacketWriter, message.m_sendDataOptions, NetworkSession.Host);
                    }
                }
                // Clearing after the loop relies on SendData having consumed each packet. An
                // exception skips this line; the catch below clears the queue instead, so no
                // message (a goal is applied as it is written) goes out twice.
                clientMessages.Messages.Clear();
            }
            catch (Exception ex)
            {
                clientMessages.Messages.Clear();
                Error.Write_Ex(ex);
            }
        } // end: Client_WriteClientData();
        /// <summary>
        /// Host-side read pass for one local gamer. It drains every waiting packet, dispatches on
        /// the leading Int16 type, and updates the remote player's paddle, the ball or the outgoing
        /// queue. Each case must read exactly what the client wrote before the 0x0F footer check
        /// that follows the switch. Any exception, such as an unknown type, a footer mismatch or a
        /// bad cast, is logged and ends the loop, so later packets wait for a later call.
        /// </summary>
        public void Server_ReadClientData(LocalNetworkGamer gamer, Game1 main)
        {
            try
            {
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    // The sender is not checked; every packet is treated as coming from the client
                    // in RemoteGamers[0].
                    gamer.ReceiveData(clientPacketReader, out sender);

                    NetworkMessage.MessageType messageType = (NetworkMessage.MessageType)clientPacketReader.ReadInt16();
                    switch (messageType)
                    {
                        // PaddlePosition carries only a Vector3, written straight into the remote
                        // player's paddle.
                        case NetworkMessage.MessageType.PaddlePosition:
                            (networkSession.RemoteGamers[0].Tag as NetworkPlayer).Paddle.m_position_cartesian = clientPacketReader.ReadVector3();
                            break;
                        case NetworkMessage.MessageType.BulletFired:
                            Object[] args_BulletFired = new Object[6];
                            args_BulletFired[0] = clientPacketReader.ReadVector3();
                            args_BulletFired[1] = clientPacketReader.ReadVector3();
                            args_BulletFired[2] = clientPacketReader.ReadSingle();
                            args_BulletFired[3] = clientPacketReader.ReadSingle();
                            args_BulletFired[4] = clientPacketReader.ReadVector3();
                            args_BulletFired[5] = clientPacketReader.ReadVector3();
                            // The args are read even when there is no remote gamer, so the footer
                            // still lines up; only the firing is skipped.
                            if (networkSession.RemoteGamers.Count > 0)
                                (networkSession.RemoteGamers[0].Tag as NetworkPlayer).Paddle.FireBullet_Forced(args_BulletFired);

                            break;
                        case NetworkMessage.MessageType.BlasterFired:
                            Object[] args_BlasterFired = new Object[3];
                            args_BlasterFired[0] = clientPacketReader.ReadVector3();
                            args_BlasterFired[1] = clientPacketReader.ReadVector3();
                            args_BlasterFired[2] = clientPacketReader.ReadSingle();
                            if (networkSession.RemoteGamers.Count > 0)
                                (networkSession.RemoteGamers[0].Tag as NetworkPlayer).Paddle.FireBlaster_Forced(args_BlasterFired);
                            break;
                        case NetworkMessage.MessageType.BallImpact:
                            // The client's ball position and velocity replace this machine's
                            // values as sent.
                            Game1.mVariables.mBallManager.m_Ball.m_position_cartesian = clientPacketReader.ReadVector3();
                            Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian = clientPacketReader.ReadVector3();
                            break;
                        case NetworkMessage.MessageType.PlayerScored:
                            Enums.ScreenSide playerSide = (Enums.ScreenSide)clientPacketReader.ReadInt16();
                            Int32 points = clientPacketReader.ReadInt32();
                            // The client applied this goal when it wrote the packet; the host
                            // applies it here on receipt.
                            Game1.mVariables.mBallManager.m_Ball.GoalScored(playerSide, points);
                            break;
                        case NetworkMessage.MessageType.PlayerStats_SendClientStatsToServer:
                            // The array is sized from Enums.PlayerStats.Length, and the ten
                            // indexed reads need that to be at least ten. The reads undo the slot
                            // swap made by the writer.
                            Int32[] arrayInput = new Int32[(int)Enums.PlayerStats.Length];
                            arrayInput[1] = clientPacketReader.ReadInt32();
                            arrayInput[0] = clientPacketReader.ReadInt32();
                            arrayInput[3] = clientPacketReader.ReadInt32();
                            arrayInput[2] = clientPacketReader.ReadInt32();
                            arrayInput[4] = clientPacketReader.ReadInt32();
                            arrayInput[5] = clientPacketReader.ReadInt32();
                            arrayInput[6] = clientPacketReader.ReadInt32();
                            arrayInput[7] = clientPacketReader.ReadInt32();
                            arrayInput[8] = clientPacketReader.ReadInt32();
                            arrayInput[9] = clientPacketReader.ReadInt32();

                            if (networkSession.RemoteGamers.Count > 0)
                                (networkSession.RemoteGamers[0].Tag as NetworkPlayer).Paddle.m_Stats_Player = arrayInput;

                            // The host answers every client stats packet by queuing its own paddle
                            // stats for the client. The reply goes out, reliable and in order, on
                            // the next Server_WriteServerData pass.
                            serverMessages.Add(NetworkMessage.MessageType.PlayerStats_SendServerStatsToClient, SendDataOptions.ReliableInOrder, (networkSession.Host.Tag as NetworkPlayer).Paddle.m_Stats_Player);
                            break;
                        // Part of the join handshake: the client queues this after applying the
                        // difficulty from SendDifficultyToClient. If a game is still Playing, the
                        // host ends it and updates the session at once, then queues
                        // ServerConsoleReady so the client initializes its match.
                        case NetworkMessage.MessageType.ClientConsoleReady:
                            if (networkSession.SessionState == NetworkSessionState.Playing)
                            {
                                networkSession.EndGame();
                                networkSession.Update();
                            }

                            serverMessages.Add(NetworkMessage.MessageType.ServerConsoleReady, SendDataOptions.Reliable);
                            break;
                        case NetworkMessage.MessageType.SendPlayerCollision:
                            Enums.ScreenSide side = (Enums.ScreenSide)clientPacketReader.ReadInt16();
                            // PlayerCollision runs first, and the ball's position and velocity are
                            // then overwritten with the sender's, so those values replace whatever
                            // that call set.
                            Game1.mVariables.mBallManager.PlayerCollision(side, false);
                            Game1.mVariables.mBallManager.m_Ball.m_position_cartesian = clientPacketReader.ReadVector3();
                            Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian = clientPacketReader.ReadVector3();
                            break;
                        case NetworkMessage.MessageType.ClientReceivedRoundStart:
                            // The client sends this after handling ResetMatch. Only now does the
                            // host start its own StartRound countdown, of 4 seconds, while the
                            // client counted 5000 ms less half the round trip from its own
                            // receipt.
                            Game1.mQueueManager.Add(Enums.GameQueueTarget.StartRound, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 4, 1);
                            break;
                        default:
                            throw new Exception("Missing implementation for messageType: " + messageType);
                    }

                    // read footer
                    if (clientPacketReader.ReadInt16() != (0x0F)) throw new Exception("Unread packets exist");
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        } // end: Server_ReadClientData();

        /// <summary>
        /// Host-side send pass. It is reached from Update_Begin only when the session IsHost, which
        /// is what keeps the cast of Host to LocalNetworkGamer valid. All data goes to
        /// RemoteGamers[0]; with no remote gamer nothing is sent and the queued server messages are
        /// cleared unsent.
        /// </summary>
        public void Server_WriteServerData(Game1 main)
        {
            try
            {
                LocalNetworkGamer serverPlayer = (LocalNetworkGamer)NetworkSession.Host;

                if (NetworkSession.RemoteGamers.Count > 0)
                {
                    // The host's paddle position is sent only during GamePlay, while the session
                    // is Playing and no StartRound or ShowRoundTime entry is queued. Unlike the
                    // client path it has no rate limit and is skipped only when unchanged.
                    NetworkGamer clientPlayer = NetworkSession.RemoteGamers[0];

                    // write paddle position...
                    if (Game1.mVariables.mGameState == Enums.GameState.GamePlay
                        && networkSession.SessionState == NetworkSessionState.Playing
                        && Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.StartRound) == false
                        && Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.ShowRoundTime) == false)
                    {
                        // write paddle position
                        Paddle paddle = (networkSession.Host.Tag as NetworkPlayer).Paddle;

                        if (paddle.m_position_cartesian != paddle.m_position_cartesian_lastSent)
                        {
                            paddle.m_position_cartesian_lastSent = paddle.m_position_cartesian;

                            serverPacketWriter.Write((Int16)NetworkMessage.MessageType.PaddlePosition);
                            serverPacketWriter.Write(paddle.m_position_cartesian);
                            serverPacketWriter.Write((Int16)(0x0F));
                            serverPlayer.SendData(serverPacketWriter, SendDataOptions.None, clientPlayer);
                        }
                    }

                    // send messages...
                    //
                    foreach (var message in ServerMessages.Messages)
                    {
                        // Each message is written into its own packet, as on the client. Some
                        // cases also act on the host as they are written (goal, countdown, match
                        // reset, ClearGamerJoined), so those effects happen once per send even if
                        // the packet is lost.
                        serverPacketWriter.Write((Int16)message.m_type);
                        switch (message.m_type)
                        {
                            case NetworkMessage.MessageType.BulletFired:
                                serverPacketWriter.Write((Vector3)message.m_args[0]);
                                serverPacketWriter.Write((Vector3)message.m_args[1]);
                                serverPacketWriter.Write((Single)message.m_args[2]);
                                serverPacketWriter.Write((Single)message.m_args[3]);
                                serverPacketWriter.Write((Vector3)message.m_args[4]);
                                serverPacketWriter.Write((Vector3)message.m_args[5]);
                                break;
                            case NetworkMessage.MessageType.BlasterFired:
                                serverPacketWriter.Write((Vector3)message.m_args[0]);
                                serverPacketWriter.Write((Vector3)message.m_args[1]);
                                serverPacketWriter.Write((Single)message.m_args[2]);
                                break;
                            case NetworkMessage.MessageType.BallImpact:
                                serverPacketWriter.Write((Vector3)message.m_args[0]);
                                serverPacketWriter.Write((Vector3)message.m_args[1]);
                                break;
                            case NetworkMessage.MessageType.PlayerScored:
                                serverPacketWriter.Write((Int16)message.m_args[0]);
                                serverPacketWriter.Write((Int32)message.m_args[1]);

                                Game1.mVariables.mBallManager.m_Ball.GoalScored((Enums.ScreenSide)message.m_args[0], (Int32)message.m_args[1]);
                                break;
                            case NetworkMessage.MessageType.QueueCountdown:
                                // The host queues its own 5 second StartRound as it sends; the
                                // client derives its countdown from the latency written below.
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.StartRound, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 5, 1);
                                // The one-way delay is estimated as half the round-trip time to
                                // the client. For example, with a round trip of 120 ms the host
                                // sends 60, and the client counts down 5000 - 60 = 4940 ms so both
                                // countdowns end close together.
                                Int32 latency = (Int32)(clientPlayer.RoundtripTime.TotalMilliseconds * 0.5);
                                serverPacketWriter.Write(latency);
                                break;
                            case NetworkMessage.MessageType.ResetMatch:
                                // Carries the same half round-trip latency as QueueCountdown, but
                                // the host starts no countdown here; it waits for the client's
                                // ClientReceivedRoundStart.
                                serverPacketWriter.Write((Int32)(clientPlayer.RoundtripTime.TotalMilliseconds * 0.5));
                                // The host resets its match as the message is written; the client
                                // resets when it receives it.
                                Game1.mVariables.mGame.InitializeMatch(false);
                                break;
                            case NetworkMessage.MessageType.PlayerStats_SendServerStatsToClient:
                                // Same slot swap as the client's stats writer, so
                                // Client_ReadServerData restores the original order.
                                Int32[] arrayOutput = (Int32[])message.m_args[0];
                                serverPacketWriter.Write(arrayOutput[1]);
                                serverPacketWriter.Write(arrayOutput[0]);
                                serverPacketWriter.Write(arrayOutput[3]);
                                serverPacketWriter.Write(arrayOutput[2]);
                                serverPacketWriter.Write(arrayOutput[4]);
                                serverPacketWriter.Write(arrayOutput[5]);
                                serverPacketWriter.Write(arrayOutput[6]);
                                serverPacketWriter.Write(arrayOutput[7]);
                                serverPacketWriter.Write(arrayOutput[8]);
                                serverPacketWriter.Write(arrayOutput[9]);
                                break;
                            case NetworkMessage.MessageType.ServerConsoleReady:
                                // ServerConsoleReady has no payload; sending it schedules
                                // ClearGamerJoined on the host for 2 seconds.
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.ClearGamerJoined, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 2, 1);
                                break;
                            case NetworkMessage.MessageType.SendDifficultyToClient:
                                // The selected difficulty travels as an Int32 and is cast back to
                                // Enums.Difficulty by the client.
                                serverPacketWriter.Write((Int32)Menus.mDifficulty_SelectedItem);
                                break;
                            case NetworkMessage.MessageType.SendPlayerCollision:
                                serverPacketWriter.Write((Int16)message.m_args[0]);
                                serverPacketWriter.Write((Vector3)message.m_args[1]);
                                serverPacketWriter.Write((Vector3)message.m_args[2]);
                                break;
                            default:
                                throw new Exception("Missing implementation for message.m_type: " + message.m_type);
                        }
                        serverPacketWriter.Write((Int16)(0x0F));

                        if (serverPacketWriter.Length > 0)
                        {
                            serverPlayer.SendData(serverPacketWriter, message.m_sendDataOptions, clientPlayer);
                        }
                    }
                }
                serverMessages.Messages.Clear();
            }
            catch (Exception ex)
            {
                serverMessages.Messages.Clear();
                Error.Write_Ex(ex);
            }
        } // end: Server_WriteServerData();
        /// <summary>
        /// Client-side read pass. It mirrors Server_ReadClientData but applies host data to the
        /// host's paddle, and it also handles the countdown, match-reset, difficulty and
        /// console-ready messages that only the host sends.
        /// </summary>
        public void Client_ReadServerData(LocalNetworkGamer clientGamer, Game1 game)
        {
            try
            {
                while (clientGamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    clientGamer.ReceiveData(serverPacketReader, out sender);

                    // Every case must read exactly what the host wrote, since the footer check
                    // after the switch throws on any misalignment.
                    NetworkMessage.MessageType messageType = (NetworkMessage.MessageType)serverPacketReader.ReadInt16();
                    switch (messageType)
                    {
                        case NetworkMessage.MessageType.PaddlePosition:
                            (networkSession.Host.Tag as NetworkPlayer).Paddle.m_position_cartesian = serverPacketReader.ReadVector3();
                            break;
                        case NetworkMessage.MessageType.BulletFired:
                            Object[] args_BulletFired = new Object[6];
                            args_BulletFired[0] = serverPacketReader.ReadVector3();
                            args_BulletFired[1] = serverPacketReader.ReadVector3();
                            args_BulletFired[2] = serverPacketReader.ReadSingle();
                            args_BulletFired[3] = serverPacketReader.ReadSingle();
                            args_BulletFired[4] = serverPacketReader.ReadVector3();
                            args_BulletFired[5] = serverPacketReader.ReadVector3();
                            (networkSession.Host.Tag as NetworkPlayer).Paddle.FireBullet_Forced(args_BulletFired);
                            break;
                        case NetworkMessage.MessageType.BlasterFired:
                            Object[] args_BlasterFired = new Object[3];
                            args_BlasterFired[0] = serverPacketReader.ReadVector3();
                            args_BlasterFired[1] = serverPacketReader.ReadVector3();
                            args_BlasterFired[2] = serverPacketReader.ReadSingle();
                            (networkSession.Host.Tag as NetworkPlayer).Paddle.FireBlaster_Forced(args_BlasterFired);
                            break;
                        case NetworkMessage.MessageType.BallImpact:
                            // The host's ball position and velocity replace the local ones as
                            // sent.
                            Game1.mVariables.mBallManager.m_Ball.m_position_cartesian = serverPacketReader.ReadVector3();
                            Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian = serverPacketReader.ReadVector3();
                            break;
                        case NetworkMessage.MessageType.PlayerScored:
                            Enums.ScreenSide playerSide = (Enums.ScreenSide)serverPacketReader.ReadInt16();
                            Int32 points = serverPacketReader.ReadInt32();
                            // The host applied this goal as it wrote the packet; the client
                            // applies it here.
                            Game1.mVariables.mBallManager.m_Ball.GoalScored(playerSide, points);
                            break;
                        case NetworkMessage.MessageType.QueueCountdown:
                            // The latency is read inline and the countdown is counted in
                            // milliseconds, so subtracting it from 5000 keeps full precision.
                            Game1.mQueueManager.Add(Enums.GameQueueTarget.StartRound, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds, 5000 - serverPacketReader.ReadInt32(), 1);
                            break;
                        case NetworkMessage.MessageType.ResetMatch:
                            // The countdown, the match reset and the ClientReceivedRoundStart
                            // reply all happen on receipt; that reply is what makes the host queue
                            // its own StartRound.
                            Game1.mQueueManager.Add(Enums.GameQueueTarget.StartRound, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds, 5000 - serverPacketReader.ReadInt32(), 1);
                            game.InitializeMatch(false);

                            clientMessages.Add(NetworkMessage.MessageType.ClientReceivedRoundStart, 0, SendDataOptions.ReliableInOrder);
                            break;
                        case NetworkMessage.MessageType.PlayerStats_SendServerStatsToClient:
                            // Undoes the host's slot swap, as on the host side; the result
                            // replaces the host paddle's stats on this machine.
                            Int32[] arrayInput = new Int32[(int)Enums.PlayerStats.Length];
                            arrayInput[1] = serverPacketReader.ReadInt32();
                            arrayInput[0] = serverPacketReader.ReadInt32();
                            arrayInput[3] = serverPacketReader.ReadInt32();
                            arrayInput[2] = serverPacketReader.ReadInt32();
                            arrayInput[4] = serverPacketReader.ReadInt32();
                            arrayInput[5] = serverPacketReader.ReadInt32();
                            arrayInput[6] = serverPacketReader.ReadInt32();
                            arrayInput[7] = serverPacketReader.ReadInt32();
                            arrayInput[8] = serverPacketReader.ReadInt32();
                            arrayInput[9] = serverPacketReader.ReadInt32();
                            (networkSession.Host.Tag as NetworkPlayer).Paddle.m_Stats_Player = arrayInput;
                            break;
                        case NetworkMessage.MessageType.ServerConsoleReady:
                            // Final step of the join handshake: the host's answer to
                            // ClientConsoleReady.
                            game.InitializeMatch(true);
                            break;
                        case NetworkMessage.MessageType.SendDifficultyToClient:
                            // Starts the handshake on the client. It adopts the host's difficulty,
                            // calls PlayerStats_Load on its own paddle, then queues
                            // ClientConsoleReady for the host.
                            Menus.mDifficulty_SelectedItem = (Enums.Difficulty)serverPacketReader.ReadInt32();
                            (Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Tag as NetworkPlayer).Paddle.PlayerStats_Load();
                            ClientMessages.Add(NetworkMessage.MessageType.ClientConsoleReady, Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Id, SendDataOptions.Reliable, (Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Tag as NetworkPlayer).Paddle.m_Stats_Player);
                            break;
                        case NetworkMessage.MessageType.SendPlayerCollision:
                            Enums.ScreenSide side = (Enums.ScreenSide)serverPacketReader.ReadInt16();
                            // Same order as on the host: PlayerCollision first, then the host's
                            // ball position and velocity overwrite the local ones.
                            Game1.mVariables.mBallManager.PlayerCollision(side, false);
                            Game1.mVariables.mBallManager.m_Ball.m_position_cartesian = serverPacketReader.ReadVector3();
                            Game1.mVariables.mBallManager.m_Ball.m_velocity_cartesian = serverPacketReader.ReadVector3();
                            break;
                        default:
                            throw new Exception("Missing implementation for messageType: " + messageType);
                    }

                    // read footer
                    if (serverPacketReader.ReadInt16() != (0x0F)) throw new Exception("Unread packets exist");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and end the read loop; any remaining packets are read on a
                // later call.
                Error.Write_Ex(ex);
            }
        } // end: Client_ReadServerData();
        #endregion
    } // end: class NetworkHelper
} // end: namespace Pong
