/*
 * Immutable triple of domain, family and sub-family codes, stored exactly as passed; no code is
 * validated, and any of the three may be null or empty.
 */
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Model.Implementation.Statement
{
    internal class BankTransactionCodes
        : IBankTransactionCodes
    {
        public BankTransactionCodes(string domain, string family, string subFamily)
        {
            Domain = domain;
            Family = family;
            SubFamily = subFamily;
        }

        public string Domain
        {
            get;
        }

        public string Family
        {
            get;
        }

        public string SubFamily
        {
            get;
        }
    }
}
