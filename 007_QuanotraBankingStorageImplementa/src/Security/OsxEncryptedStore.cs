/*
 * Keeps secrets as generic passwords in the macOS keychain by running the security command-line
 * tool. The account is the platform user name, and the service name joins "Banking", the store
 * name and the key. Lookups and deletions pass arguments directly, while adding sends a quoted
 * command to the tool's interactive mode. Output on standard error becomes a
 * StandardErrorException, and known messages are mapped to "deleted" or "not found". Public
 * methods other than KeyExists log other failures and return false or null.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.Log;

using Newtonsoft.Json;

using System.Diagnostics;
using System.Threading.Tasks;
using System;

namespace Quanotra.Banking.Storage.Implementation.Security
{
	internal class OsxEncryptedStore : Quanotra.Banking.Storage.Security.IEncryptedStore
	{
		public OsxEncryptedStore(string storeName)
		{
			StoreName = storeName;
		}

		public async Task<bool> SetKey(IUserConfig config, string key, string value)
		{
			try
			{
				if (await KeyExists(config, key))
				{
					// Any existing entry is deleted first, so the add that follows does not
					// collide with it.
					await RemoveKey(config, key);
				}

				// The value is passed to "security" on standard input, in its interactive mode.
				var result = LaunchSecurityInteractive("add-generic-password", "-a", GetUserName(), "-s", WrapKey(key), "-w", value);

				return true;
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Cannot set key {0} in encrypted store {1}", key, StoreName);
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

				return false;
			}
		}

		public async Task<bool> RemoveKey(IUserConfig config, string key)
		{
			try
			{
				try
				{
					var result = LaunchSecurityProcess("delete-generic-password", "-a", GetUserName(), "-s", WrapKey(key));
				}
				catch (StandardErrorException e)
				{
					// The tool reports a successful delete on standard error, so a message with
					// this prefix counts as success. Any other message is rethrown to the outer
					// handler and logged.
					if (!e.Message.StartsWith("password has been deleted"))
					{
						throw;
					}
				}

				return await Task.FromResult(true);
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Cannot remove key {0} in encrypted store {1}", key, StoreName);
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

				return false;
			}
		}

		public async Task<bool> KeyExists(IUserConfig config, string key)
		{
			try
			{
				var result = LaunchSecurityProcess("find-generic-password", "-a", GetUserName(), "-s", WrapKey(key), "-w");

				return await Task.FromResult(true);
			}
			catch (StandardErrorException e)
			{
				// This prefix is how a missing item shows up, so it means "not found". Other
				// errors reach the caller because KeyExists has no general handler; GetKey and
				// SetKey catch them.
				if (e.Message.StartsWith("security: SecKeychainSearchCopyNext"))
				{
					return false;
				}

				throw;
			}
		}

		public async Task<string> GetKey(IUserConfig config, string key)
		{
			try
			{
				var exists = await KeyExists(config, key);

				if (exists)
				{
					// This repeats the command KeyExists ran; -w makes the tool print only the
					// password, which becomes the result.
					var result = LaunchSecurityProcess("find-generic-password", "-a", GetUserName(), "-s", WrapKey(key), "-w");

					return result;
				}

				return null;
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Cannot get key {0} in encrypted store {1}", key, StoreName);
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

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

			foreach (var arg in args)
			{
				startInfo.ArgumentList.Add(arg);
			}

			process.Start();
			process.WaitForExit();

			var errStr = process.StandardError.ReadToEnd();
			var outStr = process.StandardOutput.ReadToEnd();

			if (!string.IsNullOrWhiteSpace(errStr))
			{
				throw new StandardErrorException(errStr);
			}

			return outStr.TrimEnd('\r', '\n');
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
			startInfo.ArgumentList.Add("-i");

			process.Start();
			// Each argument is wrapped in double quotes with backslashes and quotes escaped, so
			// a"b becomes "a\"b". The arguments are then joined by spaces into one command line.
			process.StandardInput.WriteLine(string.Join(" ", Array.ConvertAll(args, a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")));
			process.StandardInput.Close();

			// Standard error is drained in the background while standard output is read, and both
			// are read before waiting for exit.
			var errTask = process.StandardError.ReadToEndAsync();
			var outStr = process.StandardOutput.ReadToEnd();
			var errStr = errTask.Result;

			process.WaitForExit();

			if (!string.IsNullOrWhiteSpace(errStr))
			{
				throw new StandardErrorException(errStr);
			}

			return outStr.TrimEnd('\r', '\n');
		}

		private string GetUserName()
		{
			return InterfaceProvider.Provide<IPlatform>().GetUserName();
		}

		private string WrapKey(string key)
		{
			// For example, store "Main" and key "Pin" give service "BankingMainPin".
			return "Banking" + StoreName + key;
		}

		private readonly string StoreName;
	}
}
