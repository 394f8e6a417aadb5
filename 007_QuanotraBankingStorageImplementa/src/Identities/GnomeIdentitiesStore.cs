/*
 * Keeps identity passwords in a keyring by starting an external script as a child process for each
 * step, naming each record by prefixing the identity. Existence checks and removal first ask the
 * script for the record's numeric id. Setting a password removes any existing record first, and
 * reading one checks existence first. Text on the script's stderr becomes an exception, and each
 * public method catches any exception, logs it and returns false or null.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Identities;
using Quanotra.Banking.Storage.Implementation.File;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Storage.Implementation.Identities
{
	internal class GnomeIdentitiesStore : IIdentitiesStore
	{
		public async Task<bool> SetPassword(IUserConfig config, string identity, string password)
		{
			try
			{
				// Removing first keeps an older record from staying under the same name; a false
				// result from the removal is ignored.
				if (await this.IdentityExists(config, identity))
				{
					await this.RemovePassword(config, identity); // Remove previous record if any
				}

				// http://manpages.ubuntu.com/manpages/trusty/man1/secret-tool.1.html
				this.LaunchKeyringScript("--set", "--name", this.GetName(identity), "--password", password);

				return await Task.FromResult(true);
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot set password in identities store");
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
				return false;
			}
		}

		public async Task<bool> RemovePassword(IUserConfig config, string identity)
		{
			try
			{
				// An id of -1 means the lookup printed nothing, so there is no record to delete.
				int id = this.GetIdentityId(identity);
				if (id == -1)
				{
					return false;
				}
				// http://manpages.ubuntu.com/manpages/trusty/man1/secret-tool.1.html
				this.LaunchKeyringScript("--delete", "--id", id.ToString());
				return await Task.FromResult(true);
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot remove password in identities store");
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
				return false;
			}
		}

		public async Task<bool> IdentityExists(IUserConfig config, string identity)
		{
			try
			{
				return await Task.FromResult(this.GetIdentityId(identity) != -1);
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot check if identity in identities store exists");
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
				return false;
			}
		}

		public async Task<string> GetIdentity(IUserConfig config, string identity)
		{
			try
			{
				if (!await this.IdentityExists(config, identity))
				{
					return null;
				}

				string password = this.LaunchKeyringScript("--name", this.GetName(identity), "--output", "secret");
				return password;
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot get password in identities store");
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
				return null;
			}
		}

		private int GetIdentityId(string identity)
		{
			// Blank output means no record; otherwise the output must parse as an integer, and
			// int.Parse throws on anything else, which the public callers catch and log.
			var output = this.LaunchKeyringScript("--name", this.GetName(identity), "--output", "id");
			if (string.IsNullOrWhiteSpace(output))
			{
				return -1;
			}
			return int.Parse(output);
		}

		private string GetName(string identity)
		{
			// For example, identity "main" becomes the record name "BankingIdentity_main".
			return "BankingIdentity_" + identity;
		}

		private string LaunchKeyringScript(params string[] args)
		{
			var process = new Process();

            process.StartInfo.CreateNoWindow = true;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.UseShellExecute = false;

            //	The line below will simply execute the script directly

            process.StartInfo.FileName = this.GetScriptPath ();
            // Arguments that start with -- pass as written, and every other value is quoted so
            // that spaces and quotes stay in one argument, e.g. a value "a b" is passed as "a b"
            // in quotes.
            process.StartInfo.Arguments = string.Join(" ", args.Select (x => x.StartsWith ("--") ? x : GnomeIdentitiesStore.QuoteArgument (x)));

			process.Start();
			process.WaitForExit();
			
			string standardError = process.StandardError.ReadToEnd();
			string standardOutput = process.StandardOutput.ReadToEnd();

			// Any non-blank stderr counts as failure even after a normal exit; the exit code is
			// not read.
			if (!string.IsNullOrWhiteSpace(standardError))
			{
				throw new StandardErrorException(standardError);
			}

			// Trailing newlines are stripped so that callers get the bare id or secret.
			return standardOutput.TrimEnd('\r', '\n');
		}

		private static string QuoteArgument(string value)
		{
			var builder = new StringBuilder("\"");
			int backslashes = 0;

			foreach (var c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}

				// Pending backslashes are written only when the next character arrives: before a
				// quote they are doubled, plus one that escapes the quote, so two backslashes and
				// a quote become five and the quote; before other characters they are copied as
				// they are.
				builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				builder.Append(c);
				backslashes = 0;
			}

			// Trailing backslashes are doubled so they cannot escape the closing quote: the value
			// a\ becomes "a\\".
			builder.Append('\\', backslashes * 2);
			builder.Append('"');

			return builder.ToString();
		}

		private string GetScriptPath()
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var scriptName = "gkeyring.py";

			/*
			 * When Banking is deployed as a .deb package, the gkeyring script is
			 * placed in its folder
			 */
			var scriptPath = fileSystem.CombinePath(SystemPaths.GetProgramFolderPath(), "Resources", scriptName);

			if (System.IO.File.Exists(scriptPath))
			{
				return scriptPath;
			}

			/*
			 * Otherwise, during development, we just use the script which can be
			 * found in the resources folder of this project
			 */
			return this.GetResourcePath(scriptName);
		}
	}
}
