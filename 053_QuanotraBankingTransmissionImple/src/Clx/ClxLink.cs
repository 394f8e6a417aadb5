/*
 * Holds a possibly null href and a nullable templated flag.
 */
namespace Quanotra.Banking.Transmission.Implementation.Clx;

internal class ClxLink(string? href, bool? templated)
{
    public string? href { get; } = href;

    public bool? templated { get; } = templated;
}
