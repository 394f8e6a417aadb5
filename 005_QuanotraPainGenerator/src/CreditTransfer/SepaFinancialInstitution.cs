/*
 * A SEPA financial institution that can be created only from a BIC.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Pain.Generator.Tools;
    
    public sealed class SepaFinancialInstitution : FinancialInstitution
    {
        public SepaFinancialInstitution(Bic bic)
                : base(bic)
        {
        }
    }
}
