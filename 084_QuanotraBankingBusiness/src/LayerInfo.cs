/*
 * Names this layer; QRBillException passes Code to BankingException.
 */
namespace Quanotra.Banking.Business
{
    public static class LayerInfo
    {
        public static readonly string Code = "Business";
    }
}
