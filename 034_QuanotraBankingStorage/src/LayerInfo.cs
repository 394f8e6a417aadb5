/*
 * Exposes the fixed code "Storage" as a static read-only string.
 */
namespace Quanotra.Banking.Storage
{
    public static class LayerInfo
    {
        public static readonly string Code = "Storage";
    }
}
