/*
 * Carries an order's new title, text and IBAN account, plus optional payment options, for the
 * ModifyOrderInfo command type. Nullable flags and enums such as IsSalary, AdviceMode or
 * ExpressExecution can stay unset, while Check requires Title and Text.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ModifyOrderInfoCommand : Command
    {
        /// <summary>
        /// Every value is stored as given. Nothing is trimmed, defaulted or copied.
        /// </summary>
        public ModifyOrderInfoCommand(Guid identification, IUserConfig userConfig, IContext context, Guid orderId, string title, string text, Guid ibanAccountId, bool? isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer, bool? expressExecution)
            : base(identification, userConfig, context, CommandType.ModifyOrderInfo)
        {
            this.OrderId = orderId;
            this.Title = title;
            this.Text = text;
            this.IbanAccountId = ibanAccountId;
            this.IsSalary = isSalary;
            this.BatchBooking = batchBooking;
            this.AdviceMode = adviceMode;
            this.IsoSpecifications = isoSpecifications;
            this.ChargeBearer = chargeBearer;
            this.ExpressExecution = expressExecution;
        }

        public Guid OrderId { get; }
        public string Title { get; }
        public string Text { get; }
        public Guid IbanAccountId { get; }
        public bool? IsSalary { get; }
        public bool? BatchBooking { get; }
        public AdviceMode? AdviceMode { get; }
        public IsoSpecifications? IsoSpecifications { get; }
        public string ChargeBearer { get; }
        public bool? ExpressExecution { get; }

        /// <summary>
        /// Title and Text must be non-null but may be empty, because only an is-null test is made.
        /// For example, a Title of "" passes, but a null Text throws ArgumentNullException named
        /// Text. ChargeBearer and both Guids are not checked.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.Title is null)
            {
                throw new ArgumentNullException(nameof(this.Title));
            }

            if (this.Text is null)
            {
                throw new ArgumentNullException(nameof(this.Text));
            }
        }
    }
}
