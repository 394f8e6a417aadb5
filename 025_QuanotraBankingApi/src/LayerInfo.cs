/*
 * Holds "Api", the layer tag that each BankingException subclass here passes to its base.
 */
namespace Quanotra.Banking.Api
{
    public static class LayerInfo
    {
        public static readonly string Code = "Api";
    }
}
