/*
 * Result kinds with implicit values, from Data = 0 to Error = 5.
 */
namespace Quanotra.Banking.Api.Results
{
    public enum ResultType
    {
        Data,
        Changes,
        EndInitials,
        QueryCompleted,
        QueryAborted,
        Error,
    }
}
