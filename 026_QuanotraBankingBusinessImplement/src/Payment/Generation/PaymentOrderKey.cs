/*
 * Key that decides which payments share one payment order when PaymentGenerator groups them. It
 * requires an execution date and a currency. Its equality and hash code compare more fields for
 * salary payments than for others, and the two stay consistent with each other.
 */
using System;
using Quanotra.Banking.Business.Exceptions;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal sealed class PaymentOrderKey
    {
        public PaymentOrderKey(
            DateTime? requestedExecutionDate,
            string currency,
            string paymentMethod,
            string localInstrument,
            string serviceLevel,
            bool isSalary)
        {
            this.RequestedExecutionDate = requestedExecutionDate;
            this.Currency = currency;
            this.PaymentMethod = paymentMethod;
            this.LocalInstrument = localInstrument;
            this.ServiceLevel = serviceLevel;
            this.IsSalary = isSalary;

            // Checked after assignment: a null date or currency throws PaymentGenerationException,
            // which surfaces while the grouping query is enumerated. Payment method, local
            // instrument and service level may be null.
            if (!this.RequestedExecutionDate.HasValue || this.Currency == null)
            {
                throw new PaymentGenerationException("The payment order cannot be created because either the requested execution date or the currency is not set");
            }
        }

        public DateTime? RequestedExecutionDate { get; }
        public string Currency { get; }
        public string PaymentMethod { get; }
        public string LocalInstrument { get; }
        public string ServiceLevel { get; }
        public bool IsSalary { get; }

        public override bool Equals(object obj)
        {
            var other = obj as PaymentOrderKey;

            // A salary key never equals a non-salary key, even when every other field matches.
            if (this.IsSalary != other.IsSalary)
            {
                return false;
            }

            // Salary keys also split on local instrument and service level; non-salary keys
            // compare only currency, date and payment method.
            if (this.IsSalary)
            {
                return
                    this.Currency == other.Currency &&
                    this.RequestedExecutionDate == other.RequestedExecutionDate &&
                    this.PaymentMethod == other.PaymentMethod &&
                    this.LocalInstrument == other.LocalInstrument &&
                    this.ServiceLevel == other.ServiceLevel;
            }
            else
            {
                return
                    this.Currency == other.Currency &&
                    this.RequestedExecutionDate == other.RequestedExecutionDate &&
                    this.PaymentMethod == other.PaymentMethod;
            }
        }

        public override int GetHashCode()
        {
            // Hashes the concatenated text of exactly the fields Equals compares, so equal keys
            // hash alike, and null fields add no text. A salary key and a non-salary key with the
            // same fields may share a hash yet stay unequal.
            return this.IsSalary
                ? (this.Currency +
                    this.RequestedExecutionDate +
                    this.PaymentMethod +
                    this.LocalInstrument +
                    this.ServiceLevel).GetHashCode()
                : (this.Currency +
                    this.RequestedExecutionDate +
                    this.PaymentMethod).GetHashCode();
        }
    }
}
