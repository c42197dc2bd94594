/*
 * Whether the engine treats the connection as working or absent.
 */
namespace BackendLibrary.Backend.EngineFolder.Network
{
    public enum NetworkState
    {
        NormalConnection,
        NoInternetConnection
    }
}
