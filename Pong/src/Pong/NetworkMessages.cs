//naming convention:
// <currentScreen>_<action>

using Microsoft.Xna.Framework.Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pong
{
    public class NetworkMessages
    {
        List<NetworkMessage> messages;

        public List<NetworkMessage> Messages
        {
            get { return messages; }
        }

        //constructor
        public NetworkMessages()
        {
            messages = new List<NetworkMessage>();
        }

        //checks to see if a specific message is in the queue
        public bool MessageExists(NetworkMessage.MessageType type)
        {
            try
            {
                // This is a linear scan, and any queued message of the given type counts,
                // duplicates included.
                foreach (NetworkMessage message in messages)
                    if (message.m_type == type)
                        return true;

                return false;
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return false;
        }

        //clears data
        public virtual void Reset()
        {
            try
            {
                // This empties the whole queue, which is done once its contents have been bundled
                // and sent.
                messages.Clear();
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
    }

    public class ServerMessages : NetworkMessages
    {
        public int Add(NetworkMessage.MessageType type, SendDataOptions sendDataOptions, params object[] args)
        {
            try
            {
                // Only the host of a non-local session queues server messages; the client and a
                // local session get 0 back and nothing is added.
                if (!Game1.mNetworkHelper.NetworkSession.IsHost || Game1.mNetworkHelper.NetworkSession.SessionType == NetworkSessionType.Local)
                    return 0;

                
                Messages.Add(new ServerMessage(type, sendDataOptions, args));
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            // The return value is the new message's index, but 0 is also returned when the add is
            // skipped and Count - 1 when an exception is caught, so callers cannot tell a skipped
            // add from index 0.
            return Messages.Count - 1;
        }

        /// <summary>
        /// Same as the overload above, but records the Id of the object that issued the command.
        /// </summary>
        public int Add(NetworkMessage.MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args)
        {
            try
            {
                if (!Game1.mNetworkHelper.NetworkSession.IsHost || Game1.mNetworkHelper.NetworkSession.SessionType == NetworkSessionType.Local)
                    return 0;

                
                Messages.Add(new ServerMessage(type, Id, sendDataOptions, args));
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return Messages.Count - 1;
        }

        public override void Reset()
        {
            base.Reset();
        }
    }

    public class ClientMessages : NetworkMessages
    {
        public int Add(NetworkMessage.MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args)
        {
            try
            {
                // This is the reverse of the server check: only a client in a non-local session
                // queues messages, and the host and local sessions get 0.
                if (Game1.mNetworkHelper.NetworkSession.IsHost || Game1.mNetworkHelper.NetworkSession.SessionType == NetworkSessionType.Local)
                    return 0;

                
                Messages.Add(new ClientMessage(type, Id, sendDataOptions, args));   
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return Messages.Count - 1;
        }

        public override void Reset()
        {
            base.Reset();
        }
    }


#region !NetworkMessage classes!
    //this class is used to store the messages so that the server (host) can bundle them up and package them all together in one go, 
    //it then sends it to all clients
    //This is a workaround for Xbox networking blocking multiple network messages sent from one machine to another
    public class NetworkMessage
    {
        //type of message (data contained in one network packet)
        public enum MessageType : short
        {
            /// <summary>
            /// The underlying type is short so a type fits in two bytes on the wire, and values
            /// follow declaration order, so inserting a member renumbers every later one and both
            /// consoles must agree.
            /// </summary>
            RecipientIndex = 0,
            BallImpact,
            PaddlePosition,
            BulletFired,
            BlasterFired,
            PlayerScored,
            PlayerStats_SendServerStatsToClient,
            PlayerStats_SendClientStatsToServer,
            QueueCountdown,
            ResetMatch,
            ClientConsoleReady,
            ServerConsoleReady,
            SendDifficultyToClient,
            SendPlayerCollision,

            //tutorial
            ClientReceivedRoundStart,
            
            /// <summary>
            /// Keep EndTag last so it stays the highest value and marks the end of a block of
            /// messages.
            /// </summary>
            EndTag
            //EndTag is a flag at the end of the command list that tells Game1 that a block of messages has ended
        }

        public MessageType m_type;

        //Id of the object that issued the command
        public int m_Id;

        //contains an array of information sent over network in a single message
        public object[] m_args;

        //specifies if the message is sent reliably or unreliably
        public SendDataOptions m_sendDataOptions;


        /// <summary>
        /// With this overload m_Id keeps its default of 0.
        /// </summary>
        protected NetworkMessage(MessageType type, SendDataOptions sendDataOptions, params object[] args)
        {
            try
            {
                m_type = type;
                // The args array is stored by reference, so later changes the caller makes to it
                // show up in the queued message.
                m_args = args;

                m_sendDataOptions = sendDataOptions;
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        protected NetworkMessage(MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args)
        {
            try
            {
                m_Id = Id;
                m_type = type;
                m_args = args;

                m_sendDataOptions = sendDataOptions;
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
    }

    public class ClientMessage : NetworkMessage
    {
        public ClientMessage(MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args)
                    : base(type, Id, sendDataOptions, args)
        {
        }
    }

    public class ServerMessage : NetworkMessage
    {
        public ServerMessage(MessageType type, SendDataOptions sendDataOptions, params object[] args)
            : base(type, sendDataOptions, args)
        {
        }

        public ServerMessage(MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args)
                    : base(type, Id, sendDataOptions, args)
        {
        }
    }
#endregion
}
