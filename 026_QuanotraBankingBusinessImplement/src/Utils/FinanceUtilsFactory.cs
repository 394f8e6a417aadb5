/*
 * Hands out checkers for bank codes, BICs, creditor references, IBANs, postal accounts, reference
 * numbers and SWIFT text. Every call builds a new instance and nothing is cached. The checkers
 * shown keep no fields except the fixed country list in IbanUtils.
 */
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class FinanceUtilsFactory : IFinanceUtilsFactory
    {
        public IFinanceUtils CreateBankCodeUtils()
        {
            return new BankCodeUtils();
        }

        public IFinanceUtils CreateBicUtils()
        {
            return new BicUtils();
        }

        public IFinanceUtils CreateCreditorReferenceUtils()
        {
            return new CreditorReferenceUtils();
        }

        public IFinanceUtils CreateIbanUtils()
        {
            return new IbanUtils();
        }

        public IFinanceUtils CreatePostalAccountUtils()
        {
            return new PostalAccountUtils();
        }

        public IFinanceUtils CreateReferenceNumberUtils()
        {
            return new ReferenceNumberUtils();
        }

        public IFinanceUtils CreateSwiftUtils()
        {
            // Unlike the other checkers, this one validates free text against a character set and
            // treats blank input as valid.
            return new SwiftUtils();
        }
    }
}
