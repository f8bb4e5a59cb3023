/*
 * Declares the init, connect and stop operations of a connection.
 */
namespace Core.MirroringConnection.Interface
{
    internal interface IConnection
    {
        void Init();
        void Connect();
        void StopConnect();
    }
}
