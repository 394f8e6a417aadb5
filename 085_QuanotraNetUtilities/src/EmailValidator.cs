/*
 * Validates email addresses in two stages: a local syntax check, then an MX record lookup through
 * DnsMailResolver for the domain that DnsMailResolver.GetHost extracts. IsValidSyntax gates each
 * call to GetHost here, so host extraction only sees addresses that passed it. GetInvalidEmails
 * checks the syntax of every input, looks up each distinct host once with all lookups running
 * together, and reports syntax failures plus every address whose host failed. Other helpers
 * normalize a single address and split or join semicolon-separated lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

#nullable enable

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// Checks address syntax locally and asks DnsMailResolver whether the mail domain has a valid
    /// MX record.
    /// </summary>
    public static class EmailValidator
    {
        public static string? Normalize(string? value)
        {
            return string.IsNullOrEmpty(value) ? "" : value!.Trim().ToLowerInvariant();
        }

        public static string? NormalizeOrThrow(string value)
        {
            // Syntax is checked before trimming. Because IsValidSyntax rejects any space, input
            // with leading or trailing spaces throws here instead of being trimmed.
            Verify(value);
            return Normalize(value)!;
        }

        public static void Verify(string value)
        {
            if (!IsValidSyntax(value))
            {
                throw new FormatException("Invalid format for email '" + value + "'");
            }
        }

        public static IReadOnlyList<string> SplitEmails(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Array.Empty<string>();
            }

            // Empty segments are dropped before trimming. So "a;;b" yields two entries, but "a;
            // ;b" yields three, the middle one an empty string.
            return value!.Split(';', System.StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
        }

        public static string JoinEmails(params string[] emails)
        {
            // An array is an IReadOnlyList, so the cast succeeds. A null array stays null, and the
            // other overload then throws ArgumentNullException.
            return JoinEmails(emails as IReadOnlyList<string>);
        }

        public static string JoinEmails(IReadOnlyList<string> emails)
        {
            if (emails is null)
            {
                throw new ArgumentNullException(nameof(emails));
            }
            // No entries give an empty string and one entry is returned unchanged. Several entries
            // are joined with ';' and no spaces, which SplitEmails reverses for trimmed input.
            return emails.Count switch
            {
                0 => "",
                1 => emails[0],
                _ => string.Join(';', emails)
            };
        }

        /// <summary>
        /// Null, empty, and any ':', ';' or space anywhere are rejected before parsing. As a
        /// result, display-name forms containing a space fail early.
        /// </summary>
        public static bool IsValidSyntax([NotNullWhen(true)] string? value)
        {
            if (string.IsNullOrEmpty(value) ||
                value.Contains(':', System.StringComparison.Ordinal) ||
                value.Contains(';', System.StringComparison.Ordinal) ||
                value.Contains(' ', System.StringComparison.Ordinal))
                return false;



            // With no '@', indexAt is -1 and Substring(0) returns the whole string without
            // throwing; the check below then returns false. Only the text after the first '@' is
            // tested for parentheses.
            var indexAt = value.IndexOf('@', System.StringComparison.Ordinal);
            string afterAt = value.Substring(indexAt + 1);

            if (indexAt < 0
                || afterAt.Contains('(', System.StringComparison.Ordinal)
                || afterAt.Contains(')', System.StringComparison.Ordinal))
                return false;

            // Addresses of this domain never start with a digit.
            if (value.EndsWith(@"@quanotra.ch", StringComparison.OrdinalIgnoreCase) &&
                value[0] >= '0' && value[0] <= '9')
                return false;

            try
            {
                // MailAddress throws FormatException or ArgumentException on input it cannot
                // parse. Both are caught below and turn into false.
                var parsed = new MailAddress(value);


                string[] subpartsHost = parsed.Host.Split('.');

                // The host must split on '.' into at least two non-empty labels. A host with no
                // dot fails, as does one with a leading, trailing or doubled dot. Any non-empty
                // DisplayName also fails.
                if (string.IsNullOrEmpty(parsed.DisplayName) &&
                    subpartsHost.Length > 1 &&
                    subpartsHost.All(x => x.Length > 0)
                    )
                    return true;
            }
            catch (FormatException) { /*ignored*/ }
            catch (ArgumentException) { /*ignored*/ }
            return false;
        }


        public static async ValueTask<bool> IsValidEmailAndHost(
          string? value)
        {
            if (!IsValidSyntax(value))
                return false;

            DnsMailResolver dnsEmailResolver = DnsMailResolver.Instance;
            // value passed IsValidSyntax above, so it is non-null here.
            string host = DnsMailResolver.GetHost(value!)!;
            bool isValid = await dnsEmailResolver.ValidateMXRecord(host).ConfigureAwait(false);
            return isValid;
        }

        public static bool TryGetMailHost(string address, [NotNullWhen(true)] out string? mailHost)
        {
            if (EmailValidator.IsValidSyntax(address))
            {
                mailHost = DnsMailResolver.GetHost(address)!;
                // Success also needs GetHost to return a non-empty host. When this branch returns
                // false, mailHost keeps whatever GetHost returned.
                return !string.IsNullOrEmpty(mailHost);
            }

            mailHost = null;
            return false;
        }


        public static async ValueTask<bool> IsValidMailHost(string? mailHost)
        {
            // A null or empty host returns false without a DNS lookup.
            if (string.IsNullOrEmpty(mailHost))
                return false;

            var result = await DnsMailResolver.Instance.ValidateMXRecord(mailHost!).ConfigureAwait(false);

            return result;
        }

        public static async ValueTask<IReadOnlyList<string>> GetInvalidEmails(IEnumerable<string> values)
        {
            if (values is null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            // Holds one pair per syntactically valid input, duplicates included, so each one is
            // reported if its host fails.
            var hostAndMails = new List<HostAndEmail>();
            var invalidMails = new List<string>();
            HashSet<string> invalidHosts = new HashSet<string>();

            foreach (var value in values)
            {
                //find all invalid mails
                if (!IsValidSyntax(value))
                {
                    invalidMails.Add(value);

                    continue;
                }

                string host = DnsMailResolver.GetHost(value)!;
                hostAndMails.Add(new(host, value));
            }

            // Each distinct host is looked up once, and all lookups are started before WhenAll.
            // For example, two inputs on one host and one on another trigger two lookups.
            var tasks = hostAndMails
              .Select(x => x.Host)
              .Distinct()
              .Select(
              async host =>
              {
                  bool isValid = await DnsMailResolver.Instance.ValidateMXRecord(host).ConfigureAwait(false);

                  if (isValid)
                      return;

                  // Lookups can complete on different threads, so the shared set is locked while
                  // adding.
                  lock (invalidHosts)
                  {
                      _ = invalidHosts.Add(host);
                  }
              })
              .ToList();

            await Task.WhenAll(tasks).ConfigureAwait(false);

            // invalidHosts is read only after WhenAll, when no lookup can still write to it.
            invalidMails.AddRange(
              hostAndMails
              .Where(x => invalidHosts.Contains(x.Host))
              .Select(x => x.Email)
              );

            // Syntax failures and host failures end up in one list, sorted with the default string
            // comparer.
            invalidMails.Sort();
            return invalidMails;
        }

        private record struct HostAndEmail(string Host, string Email)
        {
        }

    }
}
