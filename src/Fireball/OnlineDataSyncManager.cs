using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fireball
{
    // Shares a sync target with the other consoles in a network session: each exchange
    // sends the target's next transfer record to them, and every Update merges what they sent.
    public class OnlineDataSyncManager : GameComponent
    {
        // Milliseconds of game time between exchanges: short in menus, long during play
        // so that syncing costs the game little.
        public int SLEEP_DURATION = 4;

        private int sync_id; // consoles sync only with managers made with the same id
        private IOnlineSyncTarget target;
        internal NetworkSession session;
        internal PacketWriter writer = new PacketWriter();
        private PacketReader reader = new PacketReader();
        private double wait;

        public OnlineDataSyncManager(int sync_id, Game game) : base(game)
        {
            this.sync_id = sync_id;
        }

        // Joins another console's session, or opens one for others to join.
        public void start(SignedInGamer gamer, IOnlineSyncTarget target)
        {
            // Ends any current session first, so calling start again replaces it.
            stop(null);
            this.target = target;
            target.startSynchronization();

            SignedInGamer[] gamers = new SignedInGamer[] { gamer };
            NetworkSessionProperties properties = new NetworkSessionProperties();
            // Property 0 carries sync_id, so Find matches only sessions opened with the same id.
            properties[0] = sync_id;
            AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.PlayerMatch, gamers, properties);
            if (found.Count > 0)
            {
                session = NetworkSession.Join(found[0]);
            }
            else
            {
                // No matching session was found, so this creates one allowing up to 31 gamers with
                // no private slots.
                session = NetworkSession.Create(NetworkSessionType.PlayerMatch, gamers, 31, 0, properties);
            }
            target.prepareForSending();
            wait = 0;
        }

        public void stop(AfterStopDelegate after_stop)
        {
            if (session != null)
            {
                session.Dispose();
                session = null;
                target.endSynchronization();
            }
            if (after_stop != null)
            {
                after_stop();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (session != null)
            {
                // Pumps the session first, so packets that arrived since the last frame can be
                // read.
                session.Update();
                LocalNetworkGamer local = session.LocalGamers[0];
                NetworkGamer sender;
                while (local.IsDataAvailable)
                {
                    local.ReceiveData(reader, out sender);
                    // One packet may hold several records; each read advances the reader until the
                    // packet is used up.
                    while (reader.Position < reader.Length)
                    {
                        target.readTransferRecord(reader);
                    }
                }

                // Elapsed time is banked and one record is written per SLEEP_DURATION. Example: a
                // 16.7 ms frame at 4 ms writes four records and carries 0.7 ms.
                for (wait += gameTime.ElapsedGameTime.TotalMilliseconds; wait >= SLEEP_DURATION; wait -= SLEEP_DURATION)
                {
                    if (!target.writeTransferRecord(writer))
                    {
                        target.prepareForSending(); // all sent: start over
                    }
                }
                if (writer.Length > 0)
                {
                    // ReliableInOrder keeps records in the order they were written, which the
                    // sequential reads depend on.
                    local.SendData(writer, SendDataOptions.ReliableInOrder);
                }
            }
            base.Update(gameTime);
        }
    }
}
