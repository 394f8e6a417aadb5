/*
 * Pairs two ClxLink values, one named delete and one named statusReport, fixed at construction.
 */
namespace Quanotra.Banking.Transmission.Implementation.Clx;

internal class ClxInitiationResponseLinks(ClxLink delete, ClxLink statusReport)
{
    public ClxLink delete { get; } = delete;

    public ClxLink statusReport { get; } = statusReport;
}
