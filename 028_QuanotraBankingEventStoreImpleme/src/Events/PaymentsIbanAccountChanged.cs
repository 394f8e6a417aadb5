/*
 * Domain event holding one IBAN account id and one accounting account string, shared by every pair
 * in paymentIds. The base fields go to DomainEvent under the name "PaymentsIbanAccountChanged".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsIbanAccountChanged : DomainEvent, IPaymentsIbanAccountChanged
    {
        public const int SupportedVersion = 1;

        public PaymentsIbanAccountChanged(Guid id, DateTime creationDate, int version, Tuple<string, string>[] paymentIds, Guid ibanAccountId, string accountingAccount)
             : base(id, "PaymentsIbanAccountChanged", creationDate, version)
        {
            this.PaymentIds = paymentIds;
            this.IbanAccountId = ibanAccountId;
            this.AccountingAccount = accountingAccount;
        }

        public Tuple<string, string>[] PaymentIds { get;  }

        public Guid IbanAccountId { get; }

        public string AccountingAccount { get; }
    }
}
