/*
 * Stores, checks, reads and removes per-identity secrets in the macOS keychain by running the
 * "security" command-line tool as a child process. The account is the current platform user name
 * and the service is the identity. SetPassword sends its command through standard input of an
 * interactive session, while the other methods pass quoted arguments on the command line. Any
 * non-blank standard-error text becomes a StandardErrorException, which each public method turns
 * into its result. GetIdentity calls IdentityExists first and then runs the same lookup again to
 * read the secret.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.Identities;
using Quanotra.Banking.Storage.Log;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Quanotra.Banking.Storage.Implementation.Identities
{
    internal class OsxIdentitiesStore : IIdentitiesStore
    {
        public OsxIdentitiesStore()
        {
        }

        /// <summary>
        /// The "-U" flag asks the tool to update an existing item for the same account and service.
        /// Any exception, including one from the launcher, is logged and reported as false.
        /// </summary>
        public async Task<bool> SetPassword(IUserConfig config, string identity, string password)
        {
            try
            {
                // The work runs synchronously; Task.FromResult only wraps the result, so the
                // caller's thread blocks on the process.
                // The password is passed to "security" on standard input, in its interactive mode.
                await Task.FromResult(this.LaunchSecurityInteractive(
                    "add-generic-password",
                    "-U",
                    "-a",
                    this.GetUserName(),
                    "-s",
                    identity,
                    "-w",
                    password));
                return true;
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot set password in identities store");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                return false;
            }
        }

        public async Task<bool> RemovePassword(IUserConfig config, string identity)
        {
            try
            {
                try
                {
                    await Task.FromResult(this.LaunchSecurityProcess(
                        "delete-generic-password",
                        "-a",
                        this.GetUserName(),
                        "-s",
                        identity));
                }
                catch (StandardErrorException e)
                {
                    // Standard-error text starting with this phrase is taken as success. Any other
                    // standard-error text is rethrown to the outer handler, logged and reported as
                    // false.
                    if (!e.Message.StartsWith("password has been deleted"))
                    {
                        throw;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot remove password in identities store");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                return false;
            }
        }

        /// <summary>
        /// Unlike the other public methods, this one does no logging and has no general catch.
        /// Errors other than a missing item reach the caller, which is the catch in GetIdentity
        /// when called from there.
        /// </summary>
        public async Task<bool> IdentityExists(IUserConfig config, string identity)
        {
            try
            {
                await Task.FromResult(this.LaunchSecurityProcess(
                    "find-generic-password",
                    "-a",
                    this.GetUserName(),
                    "-s",
                    identity,
                    "-w"));
                return true;
            }
            catch (StandardErrorException e)
            {
                // A failed keychain search reports a message with this prefix, which is the only
                // case mapped to false.
                if (e.Message.StartsWith("security: SecKeychainSearchCopyNext"))
                {
                    return false;
                }
                throw;
            }
        }

        public async Task<string> GetIdentity(IUserConfig config, string identity)
        {
            try
            {
                // Checking first lets a missing identity return null without logging an error. It
                // costs a second process launch.
                if (!await this.IdentityExists(config, identity))
                {
                    return null;
                }

                // With "-w" the tool prints only the secret, and the launcher trims its trailing
                // line break.
                return await Task.FromResult(this.LaunchSecurityProcess(
                    "find-generic-password",
                    "-a",
                    this.GetUserName(),
                    "-s",
                    identity,
                    "-w"));
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot get password in identities store");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                return null;
            }
        }

        private string LaunchSecurityProcess(params string[] args)
        {
            var process = new Process();

            var startInfo = process.StartInfo;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;
            startInfo.FileName = "security";
            // Each argument goes through Wrap so that spaces and quotes survive when the single
            // string is split back into separate arguments.
            startInfo.Arguments = string.Join(" ", args
                .Select(x => this.Wrap(x))
                .ToArray());

            process.Start();
            // Both streams are read only after the process has exited.
            process.WaitForExit();

            var standardError = process.StandardError.ReadToEnd();
            var standardOutput = process.StandardOutput.ReadToEnd();

            // Standard error that is empty or whitespace-only counts as success.
            if (!string.IsNullOrWhiteSpace(standardError))
            {
                throw new StandardErrorException(standardError);
            }

            // Only trailing CR and LF characters are removed, so other trailing whitespace in the
            // output is kept.
            return standardOutput.TrimEnd(new[] { '\r', '\n' });
        }

        private string LaunchSecurityInteractive(params string[] args)
        {
            var process = new Process();

            var startInfo = process.StartInfo;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;
            startInfo.FileName = "security";
            // "-i" makes the tool read commands from standard input, which keeps the password out
            // of the argument list.
            startInfo.ArgumentList.Add("-i");

            process.Start();
            // Each argument is double-quoted with backslashes and quotes escaped, and a null
            // becomes "". For example, a"b becomes "a\"b".
            process.StandardInput.WriteLine(string.Join(" ", args.Select(x => "\"" + (x ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")));
            // Closing standard input gives the tool end of input after this single command.
            process.StandardInput.Close();

            // Standard error is drained asynchronously while standard output is read, so neither
            // pipe fills up and stalls the child.
            var standardErrorTask = process.StandardError.ReadToEndAsync();
            var standardOutput = process.StandardOutput.ReadToEnd();
            var standardError = standardErrorTask.Result;

            process.WaitForExit();

            if (!string.IsNullOrWhiteSpace(standardError))
            {
                throw new StandardErrorException(standardError);
            }

            return standardOutput.TrimEnd(new[] { '\r', '\n' });
        }

        /// <summary>
        /// The platform user name, taken from IPlatform through InterfaceProvider, is the keychain
        /// account for every command.
        /// </summary>
        private string GetUserName()
        {
            var platform = InterfaceProvider.Provide<IPlatform>();
            return platform.GetUserName();
        }

        private string Wrap(string str)
        {
            // Backslashes are only counted and are written out once the next character is known.
            // Before a quote they are doubled plus one escape, and elsewhere they are written
            // unchanged.
            var builder = new StringBuilder(@"""");
            var backslashes = 0;

            foreach (var c in str ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                builder.Append(c);
                backslashes = 0;
            }

            // Trailing backslashes are doubled so the closing quote is not escaped. For example,
            // a\"b yields "a\\\"b", and x\ yields "x\\".
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
