#region Using Statements
using Microsoft.Xna.Framework.Net;
#endregion

namespace Cars
{
    /// <summary>
    /// An implementor of this interface can take part in an online synchronization,
    /// writing and reading its transfer record through packets.
    /// </summary>
	public interface IOnlineSyncTarget
	{
        void startSynchronization();
		void endSynchronization();

        void prepareForSending();
        bool writeTransferRecord(PacketWriter writer);
        bool readTransferRecord(PacketReader reader);
	}
}
