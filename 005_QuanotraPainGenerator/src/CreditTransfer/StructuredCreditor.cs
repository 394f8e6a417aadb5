/*
 * A creditor whose address must be structured, enforced by the constructor's parameter type.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Pain.Generator.Tools;
    
    public sealed class StructuredCreditor : Creditor
    {
        public StructuredCreditor(ExtendedSwiftString1To70 name, StructuredAddress address)
                : base(name, address)
        {
        }
    }
}
