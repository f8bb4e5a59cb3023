/*
 * Sends sync data and handles incoming messages given as an owner id, a message number and two
 * native-sized values, returning whether the message was handled.
 */
namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    public interface IDataSyncIPCManager
    {
        void SyncData(SyncDatas syncData);

        bool HandleMessage(int ownerId, int msg, nint lData, nint wData);
    }
}
