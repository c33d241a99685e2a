using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Fireball
{
    /// <summary>
    /// Allow anything to implement sending and recieving of data.
    /// </summary>
    public interface IOnlineSyncTarget
    {
        /// <summary>
        /// Tell the target to start syncing itself with any other network
        /// instances.
        /// </summary>
        void startSynchronization();
        /// <summary>
        /// Tell the target it doesn't have to worry about sync any longer.
        /// </summary>
        void endSynchronization();

        /// <summary>
        /// Called once right before all writeTransferRecord() calls.
        /// </summary>
        void prepareForSending();

        /// <summary>
        /// The target should write all information necessary to remotely
        /// synchronize its state to the passed PacketWriter.  Probably
        /// best to call this in an orderly fashion or there will be
        /// synchronization errors.
        /// </summary>
        /// <param name="writer">Provides methods for writing objects.
        /// to the network.</param>
        bool writeTransferRecord(PacketWriter writer);

        /// <summary>
        /// Reads one record that writeTransferRecord produced on another console. The sync manager
        /// calls it until the packet is used up, so each call must consume exactly one record. The
        /// manager ignores its result.
        /// </summary>
        bool readTransferRecord(PacketReader reader);
    }

}
