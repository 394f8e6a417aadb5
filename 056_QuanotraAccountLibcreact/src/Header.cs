/*
 * Wraps the Base64 authentication value that AccountManager.GetHeaderValue builds.
 */
#nullable enable

using Quanotra.Account.Model;

namespace Quanotra.Account.Libcreact
{
    public class Header : IHeader {
        public Header(string? authentication)
        {
            Authentication = authentication;
        }

        public string? Authentication { get; }
    }
}
