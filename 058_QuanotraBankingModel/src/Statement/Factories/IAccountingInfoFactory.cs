/*
 * Declares a factory that builds an IAccountingInfo from the accounting settings of a transaction.
 */
namespace Quanotra.Banking.Model.Statement.Factories;

public interface IAccountingInfoFactory
{
    /// <summary>
    /// Most settings come as a standard value and a custom value side by side, from management
    /// through analytic code. Only the labels, text type and period are passed singly.
    /// </summary>
    IAccountingInfo Create(
        TransactionManagement management,
        CustomTransactionManagement customManagement,
        string transitAccount,
        string customTransitAccount,
        string assetsAccount,
        string customAssetsAccount,
        string groupNumber,
        string customGroupNumber,
        string pieceNumber,
        string customPieceNumber,
        string vatCode,
        string customVatCode,
        decimal? vatRate,
        decimal? customVatRate,
        string analyticCode,
        string customAnalyticCode,
        string customAccountingLabel,
        string synthesizedAccountingLabel,
        AccountingTextType accountingTextType,
        string accountingPeriod
    );
}
