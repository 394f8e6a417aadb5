/*
 * Contract for stored payments keyed by a string payment id under the IUserConfig that every
 * member takes. Payments enter as IAtomicPayment objects. They can be changed one at a time or in
 * bulk through id arrays, marked as transmitted, and read back by id, by status or by IBAN account
 * id.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Dynamic;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Payment
{
    /// <summary>
    /// Read model of the payments: creation, changes, status and look-ups.
    /// </summary>
    public interface IPaymentEngine : IEngine
    {
        void CreatePayments(IUserConfig config, params IAtomicPayment[] payments);
        /// <summary>
        /// Replaces several fields in one call; the amount is nullable, and the dynamic fields
        /// arrive as a dictionary keyed by string.
        /// </summary>
        void ModifyPayment(IUserConfig config, string paymentId, DateTime requestedExecutionDate, Guid ibanAccountId, decimal? amount, string communication, string accountingAccount, string customAccountingAccount, Dictionary<string, IDynamicField> fields);
        void ValidatePayment(IUserConfig config, string paymentId, IValidationReport validation);
        void ChangePaymentsExecutionDate(IUserConfig config, string[] paymentIds, DateTime requestedExecutionDate);
        void ChangePaymentsIbanAccount(IUserConfig config, string[] paymentIds, Guid ibanAccountId, string accountingAccount);
        void DeletePayments(IUserConfig config, params string[] paymentIds);
        void SetPaymentsAsTransmitted(IUserConfig config, IPaymentTransmissionInfo[] payments);
        /// <summary>
        /// Takes a set of payment ids and one or more statuses and answers with a single bool.
        /// </summary>
        bool PaymentsWithStatusesExist(IUserConfig config, IEnumerable<string> paymentsIds, params PaymentStatus[] statuses);
        string GetPaymentCustomIdentification(IUserConfig config, string paymentId);
        IEnumerable<IAtomicPayment> GetPaymentsWithStatus(IUserConfig config, IEnumerable<string> paymentsIds, PaymentStatus status);
        bool UnterminatedPaymentsWithIbanAccountIdExist(IUserConfig config, Guid ibanAccountId);
        IEnumerable<IAtomicPayment> GetPendingPaymentsWithIbanAccountId(IUserConfig config, Guid ibanAccountId);
        IEnumerable<IAtomicPayment> GetPendingPayments(IUserConfig config);
        PaymentStatus GetPaymentStatus(IUserConfig config, string paymentId);
        bool PaymentExists(IUserConfig config, string paymentId);
        IAtomicPayment GetPayment(IUserConfig config, string paymentId);
        /// <summary>
        /// The return type is nullable, so a payment may come back with no order id.
        /// </summary>
        Guid? GetPaymentOrderId(IUserConfig config, string paymentId);
    }
}
