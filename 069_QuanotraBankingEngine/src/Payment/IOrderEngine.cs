/*
 * Contract for stored payment orders, each keyed by an orderId Guid under the IUserConfig that
 * every member takes. Payments are linked to an order by string ids through AddPayments and
 * RemovePayments. An order then carries a transmission status, can be archived and unarchived, and
 * has its payments set as accepted, rejected or executed.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Payment
{
    /// <summary>
    /// Read model of the payment orders and the status of their payments.
    /// </summary>
    public interface IOrderEngine : IEngine
    {
        /// <summary>
        /// The nullable batchBooking, adviceMode and isoSpecifications may be passed as null.
        /// ModifyOrder takes the same fields plus a nullable isSalary and expressExecution.
        /// </summary>
        void CreateOrder(IUserConfig config, Guid orderId, Guid ibanAccountId, string title, string text, bool isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer);
        void AddPayments(IUserConfig config, Guid orderId, params string[] paymentsIds);
        void RemovePayments(IUserConfig config, Guid orderId, params string[] paymentsIds);
        void ModifyOrder(IUserConfig config, Guid orderId, string title, string text, Guid ibanAccountId, bool? isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer, bool? expressExecution);
        void SetOrderTransmissionStatus(IUserConfig config, Guid orderId, TransmissionStatus newStatus);
        void DeleteOrder(IUserConfig config, Guid orderId);
        void ArchiveOrder(IUserConfig config, Guid orderId);
        void UnarchiveOrder(IUserConfig config, Guid orderId);
        /// <summary>
        /// The three Set methods take the payment file names and return a count paired with a
        /// sequence of strings. Rejection and execution also receive the IBAN, its title and a
        /// nullable reconciliation flag, and execution pairs each payment id with an optional date.
        /// </summary>
        Tuple<int, IEnumerable<string>> SetPaymentsAccepted(IUserConfig config, Guid orderId, IEnumerable<string> fileNames, params string[] paymentsIds);
        Tuple<int, IEnumerable<string>> SetPaymentsRejected(IUserConfig config, Guid orderId, string iban, string ibanTitle, bool? ibanReconciliationEnabled, IEnumerable<string> fileNames, params string[] paymentsIds);
        Tuple<int, IEnumerable<string>> SetPaymentsExecuted(IUserConfig config, Guid orderId, string iban, string ibanTitle, bool? ibanReconciliationEnabled, IEnumerable<string> fileNames, params Tuple<string,DateTime?>[] paymentsIds);
        void ValidatePayment(IUserConfig config, Guid orderId, string paymentId, IValidationReport validation);
        bool UnarchivedOrdersWithIbanAccountIdExist(IUserConfig config, Guid ibanAccountId);
        IEnumerable<Guid> GetUnarchivedOrderIds(IUserConfig config);
        TransmissionStatus GetOrderTransmissionStatus(IUserConfig config, Guid orderId);
        bool OrderExists(IUserConfig config, Guid orderId);
        IOrderInfo GetOrderInfo(IUserConfig config, Guid orderId);
        IEnumerable<IAtomicPayment> GetPaymentsFromOrder(IUserConfig config, Guid orderId, PaymentStatus status);
    }
}
