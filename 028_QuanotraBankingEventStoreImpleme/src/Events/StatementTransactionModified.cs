/*
 * Serializable, immutable event carrying the state of one statement transaction after a change:
 * its identifiers, type, matching rule, accounting fields and a validation report. Most accounting
 * fields come in pairs, a plain value and a Custom counterpart, and both are kept side by side
 * without merging, so any choice between them is left to whoever reads the event. Every value is
 * set once by the constructor and exposed through get-only properties. Nothing is checked or
 * defaulted, so nulls pass through as given.
 */
using System;

using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    /// <summary>
    /// The attribute covers only this class; for binary serialization to succeed, the objects held
    /// in its properties, such as the one behind Validation, must be serializable as well.
    /// </summary>
    [Serializable]
    class StatementTransactionModified : DomainEvent, IStatementTransactionModified
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// All thirty parameters are positional and many are adjacent strings, so swapping two
        /// still compiles. customAccountingLabel and synthesizedAccountingLabel sit before vatCode
        /// in the signature, though the body assigns them after the analytic codes.
        /// </summary>
        public StatementTransactionModified(Guid id, DateTime creationDate, int version, string identification, string transactionIdentification, TransactionType transactionType, string matchingRule, string bvrNumber, TransactionManagement management, CustomTransactionManagement customManagement, string transitAccount, string customTransitAccount, string assetsAccount, string customAssetsAccount, string groupNumber, string customGroupNumber, string pieceNumber, string customPieceNumber, string customAccountingLabel, string synthesizedAccountingLabel, string vatCode, string customVatCode, decimal? vatRate, decimal? customVatRate, string analyticCode, string customAnalyticCode, AccountingTextType accountingTextType, string accountingPeriod, string templateIdentification, IValidationReport validation)
            : base(id, typeof(StatementTransactionModified).Name, creationDate, version)
        {
            this.Identification = identification;
            this.TransactionIdentification = transactionIdentification;
            this.TransactionType = transactionType;
            this.MatchingRule = matchingRule;
            this.BvrNumber = bvrNumber;
            this.Management = management;
            this.CustomManagement = customManagement;
            this.TransitAccount = transitAccount;
            this.CustomTransitAccount = customTransitAccount;
            this.AssetsAccount = assetsAccount;
            this.CustomAssetsAccount = customAssetsAccount;
            this.GroupNumber = groupNumber;
            this.CustomGroupNumber = customGroupNumber;
            this.PieceNumber = pieceNumber;
            this.CustomPieceNumber = customPieceNumber;
            this.VatCode = vatCode;
            this.CustomVatCode = customVatCode;
            this.VatRate = vatRate;
            this.CustomVatRate = customVatRate;
            this.AnalyticCode = analyticCode;
            this.CustomAnalyticCode = customAnalyticCode;
            this.CustomAccountingLabel = customAccountingLabel;
            this.SynthesizedAccountingLabel = synthesizedAccountingLabel;
            this.AccountingTextType = accountingTextType;
            this.AccountingPeriod = accountingPeriod;
            this.TemplateIdentification = templateIdentification;
            // The report is kept as the same reference, so later changes to that object by its
            // holder are visible through this event.
            this.Validation = validation;
        }

        public string Identification { get; }

        public string TransactionIdentification { get; }

        public TransactionType TransactionType { get; }

        public string MatchingRule { get; }

        public string BvrNumber { get; }

        public TransactionManagement Management { get; }

        public CustomTransactionManagement CustomManagement { get; }

        public string TransitAccount { get; }

        public string CustomTransitAccount { get; }

        public string AssetsAccount { get; }

        public string CustomAssetsAccount { get; }

        public string GroupNumber { get; }

        public string CustomGroupNumber { get; }

        public string PieceNumber { get; }

        public string CustomPieceNumber { get; }

        public string VatCode { get; }

        public string CustomVatCode { get; }

        /// <summary>
        /// Null means no rate was given, which is distinct from a rate of zero.
        /// </summary>
        public decimal? VatRate { get; }

        public decimal? CustomVatRate { get; }

        public string AnalyticCode { get; }

        public string CustomAnalyticCode { get; }

        /// <summary>
        /// The label appears only as a custom and a synthesized form; unlike the other pairs, there
        /// is no plain label field.
        /// </summary>
        public string CustomAccountingLabel { get; }

        public string SynthesizedAccountingLabel { get; }

        public AccountingTextType AccountingTextType { get; }

        public string AccountingPeriod { get; }

        public string TemplateIdentification { get; }

        public IValidationReport Validation { get; }
    }
}
