/*
 * Carries every editable attribute of one reconciliation transaction for the
 * ModifyReconciliationTransaction command type. These are its id and transaction identification,
 * the TransactionType, a BVR number and a CustomTransactionManagement choice. They also include
 * custom accounting fields such as the transit and assets accounts, VAT code and rate and analytic
 * code, plus the accounting text type and period. Check requires only the id.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ModifyReconciliationTransactionCommand : Command
    {
        /// <summary>
        /// Every argument is stored unchanged. The enum parameters are not nullable, so each caller
        /// supplies a concrete value for TransactionType, CustomManagement and AccountingTextType.
        /// </summary>
        public ModifyReconciliationTransactionCommand(Guid identification, IUserConfig userConfig, IContext context, string id, string transactionIdentification, TransactionType transactionType, string bvrNumber, CustomTransactionManagement customManagement, string customTransitAccount, string customAssetsAccount, string customGroupNumber, string customPieceNumber, string customVatCode, decimal? customVatRate, string customAnalyticCode, string customAccountingLabel, AccountingTextType accountingTextType, string accountingPeriod)
            : base(identification, userConfig, context, CommandType.ModifyReconciliationTransaction)
        {
            this.Id = id;
            this.TransactionIdentification = transactionIdentification;
            this.TransactionType = transactionType;
            this.BvrNumber = bvrNumber;
            this.CustomManagement = customManagement;
            this.CustomTransitAccount = customTransitAccount;
            this.CustomAssetsAccount = customAssetsAccount;
            this.CustomGroupNumber = customGroupNumber;
            this.CustomPieceNumber = customPieceNumber;
            this.CustomVatCode = customVatCode;
            this.CustomVatRate = customVatRate;
            this.CustomAnalyticCode = customAnalyticCode;
            this.CustomAccountingLabel = customAccountingLabel;
            this.AccountingTextType = accountingTextType;
            this.AccountingPeriod = accountingPeriod;
        }

        public string Id { get; }
        public string TransactionIdentification { get; }
        public TransactionType TransactionType { get; }
        public string BvrNumber { get; }
        public CustomTransactionManagement CustomManagement { get; }
        public string CustomTransitAccount { get; }
        public string CustomAssetsAccount { get; }
        public string CustomGroupNumber { get; }
        public string CustomPieceNumber { get; }
        public string CustomVatCode { get; }
        /// <summary>
        /// The only nullable number. Null and any decimal, including a negative one, are accepted
        /// here.
        /// </summary>
        public decimal? CustomVatRate { get; }
        public string CustomAnalyticCode { get; }
        public string CustomAccountingLabel { get; }
        public AccountingTextType AccountingTextType { get; }
        public string AccountingPeriod { get; }

        /// <summary>
        /// Only a null Id throws. An empty Id passes, and TransactionIdentification and all custom
        /// fields may be null.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.Id is null)
            {
                throw new ArgumentNullException(nameof(this.Id));
            }
        }
    }
}
