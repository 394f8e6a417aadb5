/*
 * Describes edits to one payment for the ModifyPayment command type: the execution date, IBAN
 * account, amount, communication, a custom accounting account and a dictionary of dynamic fields
 * keyed by string.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Dynamic;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ModifyPaymentCommand : Command
    {
        /// <summary>
        /// The Fields dictionary is stored by reference, so changes the caller makes to it
        /// afterwards are seen through Fields.
        /// </summary>
        public ModifyPaymentCommand(Guid identification, IUserConfig userConfig, IContext context, string paymentIdentification, DateTime requestedExecutionDate, Guid ibanAccountId, decimal? amount, string communication, string customAccountingAccount, Dictionary<string, IDynamicField> fields)
            : base(identification, userConfig, context, CommandType.ModifyPayment)
        {
            this.PaymentIdentification = paymentIdentification;
            this.RequestedExecutionDate = requestedExecutionDate;
            this.IbanAccountId = ibanAccountId;
            this.Amount = amount;
            this.Communication = communication;
            this.CustomAccountingAccount = customAccountingAccount;
            this.Fields = fields;
        }

        public string PaymentIdentification { get; }
        public DateTime RequestedExecutionDate { get; }
        public Guid IbanAccountId { get; }
        public decimal? Amount { get; }
        public string Communication { get; }
        public string CustomAccountingAccount { get; }
        public Dictionary<string, IDynamicField> Fields { get; }

        /// <summary>
        /// Checks run in this order: base, PaymentIdentification, Amount, Fields. The first missing
        /// value decides which parameter name the exception carries. Amount is nullable in the
        /// signature yet required here: null throws ArgumentNullException named Amount, while 0 or
        /// a negative value passes. An empty Fields dictionary passes, and Communication and
        /// CustomAccountingAccount may be null.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.PaymentIdentification is null)
            {
                throw new ArgumentNullException(nameof(this.PaymentIdentification));
            }

            if (!this.Amount.HasValue)
            {
                throw new ArgumentNullException(nameof(this.Amount));
            }

            if (this.Fields is null)
            {
                throw new ArgumentNullException(nameof(this.Fields));
            }
        }
    }
}
