/*
 * Creates BankTransactionCodes through IBankTransactionCodesFactory from a domain, family and
 * sub-family string, passed on unvalidated in that order.
 */
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;

namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    internal class BankTransactionCodesFactory : IBankTransactionCodesFactory
    {
        public IBankTransactionCodes Create(string domain, string family, string subFamily)
        {
            return new BankTransactionCodes(domain, family, subFamily);

        }
    }
}
