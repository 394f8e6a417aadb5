/*
 * Builds AccountingInfo objects behind the IAccountingInfoFactory interface, so callers get them
 * without naming the internal class. The single Create method passes its twenty arguments, sixteen
 * of them in standard and custom pairs, straight to the AccountingInfo constructor without checks.
 */
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;

namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    internal class AccountingInfoFactory : IAccountingInfoFactory
    {
        public IAccountingInfo Create(TransactionManagement management, CustomTransactionManagement customManagement, string transitAccount, string customTransitAccount, string assetsAccount, string customAssetsAccount,
            string groupNumber, string customGroupNumber, string pieceNumber, string customPieceNumber, string vatCode, string customVatCode, decimal? vatRate, decimal? customVatRate, string analyticCode, string customAnalyticCode, string customAccountingLabel,
            string synthesizedAccountingLabel, AccountingTextType accountingTextType, string accountingPeriod)
        {
            // Arguments go through by position in the same order as Create's parameters. Most
            // neighbours are strings or nullable decimals, so a reordering on either side still
            // compiles and silently swaps values.
            return new AccountingInfo(management, customManagement, transitAccount, customTransitAccount, assetsAccount, customAssetsAccount,
                groupNumber, customGroupNumber, pieceNumber, customPieceNumber, vatCode, customVatCode, vatRate, customVatRate, analyticCode, customAnalyticCode, customAccountingLabel,
                synthesizedAccountingLabel, accountingTextType, accountingPeriod);
        }
    }
}
