/*
 * Shares a sync target's records with other consoles. start joins a sharing session created with
 * the same session number, or hosts one. Each Update sends the target's shareable records, then an
 * end marker, to every gamer in the session that has not had them yet, and reads what the others
 * sent; the target's start and end bracket that work. stop leaves the session, when asked to wait
 * only after every gamer that was sent the records has sent its own.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Cars
{
    public class OnlineDataSyncManager : GameComponent
    {
        const byte PACKET_RECORD = 0;
        const byte PACKET_END = 1;
        const int MAX_GAMERS = 8;

        private int sessionNumber;
        private IOnlineSyncTarget target;
        private NetworkSession session;
        private PacketWriter writer = new PacketWriter();
        private PacketReader reader = new PacketReader();
        // Gamers sent our records, and gamers whose records have all arrived.
        private HashSet<NetworkGamer> sentTo = new HashSet<NetworkGamer>();
        private HashSet<NetworkGamer> receivedFrom = new HashSet<NetworkGamer>();
        private bool stopping;
        private AfterStopDelegate afterStop;

        public OnlineDataSyncManager(int sessionNumber, Game game)
            : base(game)
        {
            this.sessionNumber = sessionNumber;
        }

        public void start(SignedInGamer gamer, IOnlineSyncTarget target)
        {
            leave();
            this.target = target;
            NetworkSessionProperties properties = new NetworkSessionProperties();
            properties[0] = sessionNumber;
            SignedInGamer[] gamers = { gamer };

            AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.SystemLink, gamers, properties);
            if (found.Count > 0)
            {
                session = NetworkSession.Join(found[0]);
            }
            else
            {
                session = NetworkSession.Create(NetworkSessionType.SystemLink, gamers, MAX_GAMERS, 0, properties);
            }
        }

        public void stop(AfterStopDelegate afterStop, bool wait)
        {
            this.afterStop = afterStop;
            stopping = true;
            if (!wait || !exchangeUnderWay())
            {
                leave();
            }
        }

        /// <summary>
        /// Sends the records again to every gamer in the session, as after a new entry.
        /// </summary>
        public void shareAgain()
        {
            sentTo.Clear();
        }

        private bool exchangeUnderWay()
        {
            if (session == null)
            {
                return false;
            }
            foreach (NetworkGamer gamer in session.RemoteGamers)
            {
                if (sentTo.Contains(gamer) && !receivedFrom.Contains(gamer))
                {
                    return true;
                }
            }
            return false;
        }

        private void leave()
        {
            if (session != null)
            {
                session.Dispose();
                session = null;
            }
            sentTo.Clear();
            receivedFrom.Clear();
            stopping = false;

            AfterStopDelegate after = afterStop;
            afterStop = null;
            if (after != null)
            {
                after();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (session == null)
            {
                return;
            }

            LocalNetworkGamer local = session.LocalGamers[0];
            List<NetworkGamer> newGamers = new List<NetworkGamer>();
            if (!stopping)
            {
                foreach (NetworkGamer gamer in session.RemoteGamers)
                {
                    if (!sentTo.Contains(gamer))
                    {
                        newGamers.Add(gamer);
                    }
                }
            }

            if (newGamers.Count > 0 || local.IsDataAvailable)
            {
                target.startSynchronization();
                foreach (NetworkGamer gamer in newGamers)
                {
                    target.prepareForSending();
                    bool more = true;
                    while (more)
                    {
                        writer.Write(PACKET_RECORD);
                        more = target.writeTransferRecord(writer);
                        if (!more)
                        {
                            // The record marker is replaced by the end marker.
                            writer.Seek(0, SeekOrigin.Begin);
                            writer.Write(PACKET_END);
                        }
                        local.SendData(writer, SendDataOptions.ReliableInOrder, gamer);
                    }
                    sentTo.Add(gamer);
                }

                while (local.IsDataAvailable)
                {
                    NetworkGamer sender;
                    local.ReceiveData(reader, out sender);
                    if (reader.ReadByte() == PACKET_END)
                    {
                        receivedFrom.Add(sender);
                    }
                    else
                    {
                        target.readTransferRecord(reader);
                    }
                }
                target.endSynchronization();
            }
            session.Update();

            if (stopping && !exchangeUnderWay())
            {
                leave();
            }
        }
    }
}
