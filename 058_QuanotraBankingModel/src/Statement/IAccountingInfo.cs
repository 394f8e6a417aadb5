/*
 * Accounting data for a statement transaction, kept as pairs of a base value and a Custom value:
 * management, transit and assets accounts, group and piece numbers, VAT code and rate, and
 * analytic code. It also holds custom and synthesized accounting labels, the accounting text type
 * and an accounting period. Each With method returns an IAccountingInfo, so calls can be chained.
 */
namespace Quanotra.Banking.Model.Statement
{
    public interface IAccountingInfo
    {
        IAccountingInfo WithManagement(TransactionManagement management);

        IAccountingInfo WithCustomManagement(CustomTransactionManagement customManagement);

        /// <summary>
        /// Takes the transit and assets accounts together; WithCustomAccountingNumbers takes the
        /// same pair for the Custom properties.
        /// </summary>
        IAccountingInfo WithAccountingNumbers(string transitAccount, string assetsAccount);

        IAccountingInfo WithCustomAccountingNumbers(string transitAccount, string assetsAccount);

        IAccountingInfo WithGroupNumber(string groupNumber);

        IAccountingInfo WithCustomGroupNumber(string groupNumber);

        IAccountingInfo WithPieceNumber(string pieceNumber);

        IAccountingInfo WithCustomPieceNumber(string pieceNumber);

        /// <summary>
        /// The VAT code, nullable rate and analytic code go in together; decimal? lets the rate be
        /// absent and keeps a value such as 7.7 exact.
        /// </summary>
        IAccountingInfo WithCodes(string vatCode, decimal? vatRate, string analyticCode);

        IAccountingInfo WithCustomCodes(string vatCode, decimal? vatRate, string analyticCode);

        IAccountingInfo WithCustomAccountingLabel(string accountingLabel);

        IAccountingInfo WithSynthesizedAccountingLabel(string accountingLabel);

        IAccountingInfo WithAccountingTextType(AccountingTextType accountingTextType);

        IAccountingInfo WithAccountingPeriod(string accountingPeriod);

        TransactionManagement Management { get; }

        CustomTransactionManagement CustomManagement { get; }

        string TransitAccount { get; }

        string CustomTransitAccount { get; }

        string AssetsAccount { get; }

        string CustomAssetsAccount { get; }

        string GroupNumber { get; }

        string CustomGroupNumber { get; }

        string PieceNumber { get; }

        string CustomPieceNumber { get; }

        string VatCode { get; }

        string CustomVatCode { get; }

        decimal? VatRate { get; }

        decimal? CustomVatRate { get; }

        string AnalyticCode { get; }

        string CustomAnalyticCode { get; }

        string CustomAccountingLabel { get; }

        string SynthesizedAccountingLabel { get; }

        AccountingTextType AccountingTextType { get; }

        string AccountingPeriod { get; }
    }
}
