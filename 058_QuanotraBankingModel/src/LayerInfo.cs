/*
 * Exposes the fixed layer code string "Model" as a static field.
 */
namespace Quanotra.Banking.Model
{
    public static class LayerInfo
    {
        public static readonly string Code = "Model";
    }
}
