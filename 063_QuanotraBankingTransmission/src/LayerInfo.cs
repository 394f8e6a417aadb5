/*
 * Holds the fixed layer text Transmission, which the exception classes here pass to their base.
 */
namespace Quanotra.Banking.Transmission
{
    public static class LayerInfo
    {
        public static readonly string Code = nameof(Transmission);
    }
}
