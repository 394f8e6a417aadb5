/*
 * Response kinds with implicit values, from Event = 0 to Retry = 4.
 */
namespace Quanotra.Banking.Api.Responses.Types
{
    public enum ResponseType
    {
        Event,
        Completed,
        Error,
        Dispose,
        Retry,
    }
}
