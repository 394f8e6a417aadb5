/*
 * Number account built from an ExtendedSwiftString27 code line and written as Othr/Id by
 * NumberAccount.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Tools;

    public sealed class IsBankCodeLine : NumberAccount
    {
        public IsBankCodeLine(ExtendedSwiftString27 codeLine)
            : base(codeLine)
        {
        }
    }
}
