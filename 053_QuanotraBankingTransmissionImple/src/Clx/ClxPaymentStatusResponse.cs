/*
 * Holds a report string and a state string, both set once at construction.
 */
namespace Quanotra.Banking.Transmission.Implementation.Clx;
internal class ClxPaymentStatusResponse(string report, string state)
{
    public string report { get; } = report;

    public string state { get; } = state;
}
