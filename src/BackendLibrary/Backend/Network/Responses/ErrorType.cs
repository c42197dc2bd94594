/*
 * Seven error kinds, valued by position: BadRequest 0 through Default 6.
 */
namespace BackendLibrary.Backend.Network.Responses
{
    public enum ErrorType
    {
        BadRequest,
        ForceUpdate,
        InternalError,
        NotRegistered,
        BadServer,
        Wipe,
        Default
    }
}
