/*
 * Holds a sequence of account entries, set once through the constructor and exposed only for
 * reading.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Transmission.Implementation.Clx
{
    class ClxAccountsResponseEmbedded
    {
        public ClxAccountsResponseEmbedded(IEnumerable<ClxAccountsResponseAccount> accountList)
        {
            // Keeps the caller's sequence reference as given, without copying or checking it for
            // null.
            this.accountList = accountList;
        }

        public IEnumerable<ClxAccountsResponseAccount> accountList { get; }
    }
}
