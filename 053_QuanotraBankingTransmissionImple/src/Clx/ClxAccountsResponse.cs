/*
 * Wraps a sequence of id and IBAN entries; the sequence is stored as passed, so a lazy source is
 * re-enumerated on every read.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Transmission.Implementation.Clx;

internal class ClxAccountsResponse(IEnumerable<ClxAccountsResponseAccount> accountList)
{
    public IEnumerable<ClxAccountsResponseAccount> accountList { get; } = accountList;
}
