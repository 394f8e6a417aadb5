/*
 * Decides from a transaction's accounting info whether it is left out of exports, in two variants
 * that differ only on pending transactions. Both read the user's CustomManagement first, and only
 * when it is Automatic do they fall back to the computed Management value. An explicit Accounted,
 * Excluded or KeepedPending choice therefore overrides whatever Management holds. Any value not
 * listed in a switch throws a plain Exception naming that value, so a new member in either enum
 * needs a case in both methods.
 */
using System;
using System.Linq;

namespace Quanotra.Banking.Model.Statement
{
    /// <summary>
    /// Extension method on accounting info for transaction management
    /// </summary>
    public static class AccountingInfoExtensions
    {
        /// <summary>
        /// Indicated if a transaction with this accounting info should be excluded from exports
        /// </summary>
        public static bool IsExcluded(this IAccountingInfo accountingInfo)
        {
            // A null accountingInfo throws NullReferenceException here, because extension methods
            // do not check their receiver.
            switch (accountingInfo.CustomManagement)
            {
                case CustomTransactionManagement.Automatic:
                    switch (accountingInfo.Management)
                    {
                        // Under automatic handling only Accounted transactions are kept in exports:
                        // every Excluded value keeps them out.
                        case TransactionManagement.Accounted:
                            return false;
                        case TransactionManagement.ExcludedIgnored: 
                        case TransactionManagement.ExcludedIbanIgnored:
                        case TransactionManagement.ExcludedStartingDate:
                            return true;
                        default: 
                            // Reached for any Management value other than the four listed above.
                            throw new Exception(string.Format("Transaction management {0} is not supported", accountingInfo.Management.ToString()));
                    }
                case CustomTransactionManagement.Accounted:
                    return false;
                case CustomTransactionManagement.Excluded:
                    return true;
                // A pending transaction the user chose to keep counts as not excluded here, while
                // IsExcludedOrKeeped returns true for the same case.
                case CustomTransactionManagement.KeepedPending:
                    return false;
                default:
                    throw new Exception(string.Format("Custom transaction management {0} is not supported", accountingInfo.CustomManagement.ToString()));
            }
        }

        /// <summary>
        /// Indicated if a transaction with this accounting info should be excluded or keeped from exports
        /// </summary>
        public static bool IsExcludedOrKeeped(this IAccountingInfo accountingInfo)
        {
            // Makes the same decision as IsExcluded, except that KeepedPending here counts as left
            // out.
            switch (accountingInfo.CustomManagement)
            {
                case CustomTransactionManagement.Automatic:
                    switch (accountingInfo.Management)
                    {
                        case TransactionManagement.Accounted:
                            return false;
                        case TransactionManagement.ExcludedIgnored:
                        case TransactionManagement.ExcludedIbanIgnored:
                        case TransactionManagement.ExcludedStartingDate:
                            return true;
                        default:
                            throw new Exception(string.Format("Transaction management {0} is not supported", accountingInfo.Management.ToString()));
                    }
                case CustomTransactionManagement.Accounted:
                    return false;
                // This is the only case where the two methods disagree: KeepedPending yields true
                // here and false in IsExcluded.
                case CustomTransactionManagement.KeepedPending:
                    return true;
                case CustomTransactionManagement.Excluded:
                    return true;
                default:
                    throw new Exception(string.Format("Custom transaction management {0} is not supported", accountingInfo.CustomManagement.ToString()));
            }
        }
    }
}
