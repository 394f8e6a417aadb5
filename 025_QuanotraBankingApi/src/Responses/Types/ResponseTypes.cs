/*
 * Five response kinds, implicitly numbered from Event 0 to Flux 4.
 */
namespace Quanotra.Banking.Api.Responses.Types
{
    public enum ResponseTypes
    {
        Event,
        Completed,
        Error,
        Warning,
        Flux,
    }
}
