/*
 * Immutable result of one licence check, holding the key, activation, evaluation flag, a date and
 * an error code. WithError copies a state with a different error code. Equals compares key,
 * activation, evaluation flag and date, but not the error code, so two states that differ only in
 * ErrorCode count as equal.
 */
using System;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class UpdatesSubscriptionState : IEquatable<UpdatesSubscriptionState>
    {
        public UpdatesSubscriptionState(string licenseKey, bool activated, bool isEvaluation, DateTime expiringDate, SubscriptionErrorCode errorCode = SubscriptionErrorCode.None)
        {
            this.LicenseKey = licenseKey;

            this.Activated = activated;

            this.IsEvaluation = isEvaluation;

            this.ExpiringDate = expiringDate;

            this.ErrorCode = errorCode;
        }

        public string LicenseKey { get; }

        public bool Activated { get; }

        public bool IsEvaluation { get; }

        public DateTime ExpiringDate { get; }

        public SubscriptionErrorCode ErrorCode { get; }

        /// <summary>
        /// Returns a new instance and leaves this one unchanged, since every property is get-only.
        /// </summary>
        public UpdatesSubscriptionState WithError(SubscriptionErrorCode errorCode)
        {
            return new UpdatesSubscriptionState(this.LicenseKey, this.Activated, this.IsEvaluation, this.ExpiringDate, errorCode);
        }

        public bool Equals(UpdatesSubscriptionState other)
        {
            if (other == null)
            {
                return false;
            }

            if (LicenseKey == other.LicenseKey && Activated == other.Activated && IsEvaluation == other.IsEvaluation)
            {
                return ExpiringDate.CompareTo(other.ExpiringDate) == 0;
            }

            return false;
        }
    }
}
