/*
 * Factory for notifications. Its constructor gives the generic Factory base converters that pair
 * the account, financial institution, party and address interfaces with concrete classes, plus one
 * converter for validation reports. Create builds a new notification from raw values.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Implementation.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;

namespace Quanotra.Banking.Model.Implementation.Bvr
{

    internal class BvrNotificationFactory : Factory<IBvrNotification, BvrNotification>, IBvrNotificationFactory, IJsonSerializable<IBvrNotification>
    {
        /// <summary>
        /// Payment.Account is qualified with its namespace so that IAccount is paired with the
        /// payment-side concrete class.
        /// </summary>
        public BvrNotificationFactory() : base(
            new InterfaceConverter<IAccount, Payment.Account>(),
            new InterfaceConverter<IFinancialInstitution, FinancialInstitution>(),
            new InterfaceConverter<IParty, Party>(),
            new InterfaceConverter<IAddress, Address>(),
            new FactoryElementConverter<IValidationReportFactory, IValidationReport>())
        { }
        public IBvrNotification Create(string identification, BvrStatuses status, string transactionCode,
            string bankTransactionCode, bool isCredit, bool? reversalIndicator, string clientBvrNumber,
            string clientQrIban, string bvrReferenceNumber, string currency,
            decimal amount, IParty debtor, IParty creditor, DateTime? submissionDate,
            DateTime? processingDate, DateTime? comptabilisationDate, string rejectionCode, string taxCurrency,
            decimal? taxAmount, string bvImageRef, string fileName)
        {
            // comptabilisationDate fills the AccountingDate slot and V11Line starts as null. Each
            // created notification gets its own new ValidationReport instead of a null report.
            return new BvrNotification(
                identification, status, transactionCode, bankTransactionCode,
                isCredit, reversalIndicator, clientBvrNumber, clientQrIban, bvrReferenceNumber, currency,
                amount, debtor, creditor, submissionDate, processingDate, comptabilisationDate, rejectionCode,
                taxCurrency, taxAmount, bvImageRef, fileName, null, new Validation.ValidationReport());
        }
    }
}
