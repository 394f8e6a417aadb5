/*
 * Pairs an account id with an IBAN string, both read-only after construction.
 */
namespace Quanotra.Banking.Transmission.Implementation.Clx;

internal class ClxAccountsResponseAccount(string id, string iban)
{
    public string id { get; } = id;

    public string iban { get; } = iban;
}
