/*
 * Lists the reasons a pending request is rejected; Error is zero.
 */
namespace BackendLibrary.Backend.Network.Responses
{
    public enum PendingRejectedReason
    {
        Error,
        LowCredit,
        NotFound
    }
}
