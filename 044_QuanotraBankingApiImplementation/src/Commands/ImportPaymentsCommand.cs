/*
 * Carries a set of payments to import into an order, with the order's optional account, salary
 * flag, batch booking and advice mode, tagged as an ImportPayments command;
 * ImportPaymentsCommandRunner consumes it.
 */
using System;
using Quanotra.Banking.Api.Commands;
using System.Collections.Generic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ImportPaymentsCommand : Command
    {
        
        public ImportPaymentsCommand(Guid identification, IUserConfig userConfig, Guid? instanceId, Guid orderId, IEnumerable<IAtomicPayment> payments, Guid? ibanAccountId, bool isSalary, bool? batchBooking, AdviceModes? adviceMode) 
            : base(identification, userConfig, instanceId, CommandTypes.ImportPayments)
        {
            OrderId = orderId;
            Payments = payments;
            IbanAccountId = ibanAccountId;
            IsSalary = isSalary;
            BatchBooking = batchBooking;
            AdviceMode = adviceMode;
        }

        public override void Check()
        {
            base.Check();

            // An empty payment sequence passes; only null is rejected, and the individual payments
            // are not inspected here.
            if (Payments == null)
            {
                throw new ArgumentNullException(nameof(Payments));
            }
        }

        public Guid OrderId { get; }
        /// <summary>
        /// Null means no account is given; the runner checks that the account exists only when a
        /// value is present.
        /// </summary>
        public Guid? IbanAccountId { get; }
        public IEnumerable<IAtomicPayment> Payments { get; }
        public bool IsSalary { get; }
        public bool? BatchBooking { get; }
        public AdviceModes? AdviceMode { get; }
    }
}
