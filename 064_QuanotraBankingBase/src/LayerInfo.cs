/*
 * Holds the fixed code "Base" that identifies this layer.
 */
namespace Quanotra.Banking.Base
{
    public static class LayerInfo
    {
        public static readonly string Code = "Base";
    }
}
