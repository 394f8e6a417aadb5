#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// Provides some basic validation on email addresses, in particular
    /// some sanity checks on the format.
    /// </summary>
    /// <remarks>
    /// We need a better way to determine whether an email address is considered valid,
    /// because <see cref="MailAddress"/> is not strict enough by default, but this
    /// validation shall remain independent of SendGrid.
    /// </remarks>
    public static class MailValidator
    {

        public static string Normalize(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }

            // Trims and lowercases with the invariant culture so comparisons do not depend on the
            // current culture.
            return value.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Splits on ';' and trims each entry, but a whitespace-only entry survives as an empty
        /// string because RemoveEmptyEntries runs before trimming.
        /// </summary>
        public static IReadOnlyList<string> SplitEmails(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Array.Empty<string>();
            }

            return
                value
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .ToList();
        }

        public static string JoinEmails(params string[] emails)
        {
            return JoinEmails((IReadOnlyList<string>)emails);
        }

        public static string JoinEmails(IReadOnlyList<string> emails)
        {
            if (emails is null)
            {
                throw new ArgumentNullException(nameof(emails));
            }

            // A single address is returned as is, so joining one entry never adds a separator, and
            // SplitEmails can reverse the result.
            return emails.Count switch
            {
                0 => "",
                1 => emails[0],
                _ => string.Join(';', emails)
            };
        }

        /// <summary>
        /// Determines whether the specified value is a valid email address
        /// which can be sent to.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is an email address; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEmail([NotNullWhen(true)] string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Rejects separators that MailAddress would accept as list or display-name syntax but
            // that are not wanted in a single plain address.
            if (value.Contains(':', StringComparison.Ordinal) ||
                value.Contains(';', StringComparison.Ordinal) ||
                value.Contains(' ', StringComparison.Ordinal))
            {
                return false;
            }

            // If there is no '@', p is -1 and host becomes the whole value; the p < 0 test below
            // still rejects it.
            int p = value.IndexOf('@', StringComparison.Ordinal);
            string host = value.Substring(p + 1);

            if (p < 0 ||
                host.Contains('(', StringComparison.Ordinal) ||
                host.Contains(')', StringComparison.Ordinal))
            {
                return false;
            }

            // Discard ID looking emails...
            if (value.EndsWith("@quanotra.ch", StringComparison.OrdinalIgnoreCase) &&
                value[0] >= '0' &&
                value[0] <= '9')
            {
                return false;
            }

            try
            {
                var address     = new MailAddress(value);
                var hostsParts  = address.Host.Split('.');

                // Requires a bare address with no display name and a dotted host with no empty
                // labels, so "a@b" and "a@b..c" are rejected.
                if (string.IsNullOrEmpty(address.DisplayName) &&
                    hostsParts.Length > 1 &&
                    hostsParts.All(x => x.Length > 0))
                {
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (ArgumentException)
            {
            }

            return false;
        }
        
        /// <summary>
        /// Checks whether the specified mail address is valid, which includes
        /// a check whether the domain of the address is allowed to receive mails
        /// (DNS MX record).
        /// </summary>
        /// <param name="value">The mail address to check.</param>
        /// <returns>
        /// <c>true</c> if the mail address is valid; otherwise, <c>false</c>.
        /// </returns>
        public static async ValueTask<bool> IsValidEmail(string? value)
        {
            if (!IsEmail(value))
            {
                return false;
            }

            var resolver    = DnsMailResolver.Instance;
            var host        = DnsMailResolver.GetHost(value);

            // Format checks run first, so the DNS lookup happens only for addresses that already
            // look like email.
            return await resolver.ValidateMXRecord(host).ConfigureAwait(false);
        }

        public static bool TryGetMailHost(string? address,
            [NotNullWhen(true)] out string? mailHost)
        {
            if (IsEmail(address))
            {
                mailHost = DnsMailResolver.GetHost(address);
                return !string.IsNullOrEmpty(mailHost);
            }

            mailHost = null;
            return false;
        }

        public static async ValueTask<bool> IsValidMailHost(string? mailHost)
        {
            if (string.IsNullOrEmpty(mailHost))
            {
                return false;
            }

            return await DnsMailResolver.Instance
                .ValidateMXRecord(mailHost)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns malformed addresses and addresses whose host has no MX record, sorted with the
        /// default comparer.
        /// </summary>
        public static async ValueTask<IReadOnlyList<string>> GetInvalidEmails(IEnumerable<string> values)
        {
            if (values is null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            var hostAndMails = new List<HostAndMail>();
            var invalidMails = new List<string>();

            // Keep a list of the candidate email addresses...

            foreach (var value in values)
            {
                if (!IsEmail(value))
                {
                    invalidMails.Add(value);
                    continue;
                }

                var host = DnsMailResolver.GetHost(value);
                
                hostAndMails.Add(new HostAndMail(host, value));
            }

            // Check that the domains exist, in parallel...

            var invalidHosts = new HashSet<string>();

            // Each distinct host is queried once, concurrently; the lock guards the shared set
            // against completions on several threads.
            await Task
                .WhenAll(hostAndMails
                    .Select(x => x.Host)
                    .Distinct()
                    .Select(
                        async host =>
                        {
                            if (!await DnsMailResolver.Instance.ValidateMXRecord(host).ConfigureAwait(false))
                            {
                                lock (invalidHosts)
                                {
                                    invalidHosts.Add(host);
                                }
                            }
                        })
                    .ToList())
                .ConfigureAwait(false);

            // Report the resulting list of inconsistencies...

            invalidMails.AddRange(hostAndMails
                .Where(x => invalidHosts.Contains(x.Host))
                .Select(x => x.Mail));
            invalidMails.Sort();

            return invalidMails;
        }

        private readonly struct HostAndMail
        {
            public HostAndMail(string host, string mail)
            {
                Host    = host;
                Mail    = mail;
            }

            public string Host
            {
                get;
            }

            public string Mail
            {
                get;
            }
        }
    }
}
