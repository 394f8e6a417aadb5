using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Business.Implementation.Account.Validation
{
    internal static class AccountingSettingsExtensions
    {
        /// <summary>
        /// A setting is incomplete when it is missing or names no accounting account.
        /// </summary>
        public static bool IsIncomplete(this IAccountingSettings settings)
        {
            return settings == null || string.IsNullOrWhiteSpace(settings.AccountNumber);
        }
    }
}
