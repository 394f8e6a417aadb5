/*
 * Packages the fields of a new payment order into a CreateOrder command: order and IBAN account
 * ids, title, text, salary and batch-booking flags, advice mode, ISO specification and charge
 * bearer. Check runs the inherited validation and then requires only a non-blank title.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Creates a new bank payment order in the system.
    /// </summary>
    internal sealed class CreateOrderCommand : Command
    {
        /// <summary>
        /// The order id is supplied by the caller, not generated here.
        /// </summary>
        public CreateOrderCommand(Guid identification, IUserConfig userConfig, IContext context, Guid orderId, Guid ibanAccountId, string title, string text, bool? isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer) :
            base(identification, userConfig, context, CommandType.CreateOrder)
        {
            this.OrderId = orderId;
            this.IbanAccountId = ibanAccountId;
            this.Title = title;
            this.Text = text;
            this.IsSalary = isSalary;
            this.BatchBooking = batchBooking;
            this.AdviceMode = adviceMode;
            this.IsoSpecifications = isoSpecifications;
            this.ChargeBearer = chargeBearer;
        }

        public override void Check()
        {
            base.Check();

            // Text and ChargeBearer are not validated and may be null or empty. A Title of only
            // whitespace, such as " ", is rejected.
            if (string.IsNullOrWhiteSpace(this.Title))
            {
                throw new ArgumentNullException(nameof(this.Title));
            }
        }

        public Guid OrderId { get; }

        public Guid IbanAccountId { get; }

        public string Title { get; }

        public string Text { get; }

        public bool? IsSalary { get; }

        public bool? BatchBooking { get; }

        /// <summary>
        /// Nullable enum: null means no mode was given, which is distinct from every enum member.
        /// </summary>
        public AdviceMode? AdviceMode { get; }

        /// <summary>
        /// Nullable for the same reason as AdviceMode.
        /// </summary>
        public IsoSpecifications? IsoSpecifications { get; }

        /// <summary>
        /// A free string with no check against any list of allowed values.
        /// </summary>
        public string ChargeBearer { get; }
    }
}
