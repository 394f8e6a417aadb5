/*
 * Holds the layer code "Engine", which the BankingException subclasses here pass as their layer.
 */
namespace Quanotra.Banking.Engine
{
    public static class LayerInfo
    {
        public static readonly string Code = "Engine";
    }
}
