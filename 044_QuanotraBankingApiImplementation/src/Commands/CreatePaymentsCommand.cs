/*
 * Wraps a sequence of IAtomicPayment values for the CreatePayments command type and checks only
 * that the sequence exists.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class CreatePaymentsCommand : Command
    {
        public CreatePaymentsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<IAtomicPayment> payments)
            : base(identification, userConfig, context, CommandType.CreatePayments)
        {
            this.Payments = payments;
        }

        public IEnumerable<IAtomicPayment> Payments { get; }

        /// <summary>
        /// Runs the base checks first. An empty sequence passes, and the individual payments,
        /// including null items, are not inspected here.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.Payments is null)
            {
                throw new ArgumentNullException(nameof(this.Payments));
            }
        }
    }
}
