/*
 * Immutable holder for a report id, a state string and a links object, all set once by the primary
 * constructor.
 */
namespace Quanotra.Banking.Transmission.Implementation.Clx;

internal class ClxInitiationResponse(
    string reportId,
    string state,
    ClxInitiationResponseLinks _links)
{
    public string reportId { get; } = reportId;

    public string state { get; } = state;

    public ClxInitiationResponseLinks _links { get; } = _links;
}
