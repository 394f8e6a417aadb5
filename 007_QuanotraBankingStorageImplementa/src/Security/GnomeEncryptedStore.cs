/*
 * Keeps secrets in the desktop keyring by running the external secret-tool command once per
 * operation. Each entry is identified by the attributes provider=Banking, store=<store name> and
 * key=<key>, so stores with different names do not clash. Existence is derived from a lookup, and
 * setting a key first clears any existing entry. Anything the tool prints on standard error
 * becomes an exception, which each public method logs before returning false or null.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Storage.Security;

using Newtonsoft.Json;

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Banking.Storage.Implementation.Security
{
	internal class GnomeEncryptedStore : IEncryptedStore
	{
		public GnomeEncryptedStore(string storeName)
		{
			StoreName = storeName;
		}

		public async Task<bool> SetKey(IUserConfig config, string key, string value)
		{
			try
			{
				// Any existing entry is cleared before storing, which costs one extra lookup run
				// plus a clear run.
				if (await KeyExists(config, key))
				{
					await RemoveKey(config, key);
				}

				var label = GetLabel(key);
				var args = GetSecretToolArgs(key, "store", "--label", label);

				LaunchSecretTool(value, args);

				return await Task.FromResult(true);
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
				var args = GetSecretToolArgs(key, "clear");

				LaunchSecretTool(null, args);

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
				var value = await GetKey(config, key);

				// A key whose stored value is blank counts as absent.
				return !string.IsNullOrWhiteSpace(value);
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Cannot check if key {0} in encrypted store {1} exists", key, StoreName);
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

				return false;
			}
		}

		public async Task<string> GetKey(IUserConfig config, string key)
		{
			try
			{
				var args = GetSecretToolArgs(key, "lookup");

				var result = LaunchSecretTool(null, args);

				return await Task.FromResult(result.EnsureNull());
			}
			catch (Exception e)
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Cannot get key {0} in encrypted store {1}", key, StoreName);
				InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);

				return null;
			}
		}
		
		private readonly string StoreName;

		private string GetLabel(string key)
		{
			// Readable label for the entry; for example, store "Main" and key "Pin" give "Banking
			// Main store, Pin key".
			return $"Banking {StoreName} store, {key} key";
		}

		private string[] GetSecretToolArgs(string key, params string[] argsBeforeAttributes)
		{
			// The command word and its options come first, then the attribute pairs. For key "Pin"
			// in store "Main", ("lookup") yields lookup provider Banking store Main key Pin.
			return argsBeforeAttributes
				.Concat(new string[] { "provider", "Banking", "store", StoreName, "key", key })
				.ToArray();
		}

		private string LaunchSecretTool(string inputToPipe, params string[] args)
		{
			var process = new Process();
			var startInfo = process.StartInfo;

			startInfo.CreateNoWindow = true;
			startInfo.RedirectStandardError = true;
			startInfo.RedirectStandardOutput = true;

			// Standard input is redirected only when there is something to pipe; store is the only
			// caller that passes a value.
			if (!string.IsNullOrWhiteSpace(inputToPipe))
			{
				startInfo.RedirectStandardInput = true;
			}

			startInfo.UseShellExecute = false;
			startInfo.FileName = "secret-tool";

			foreach (var arg in args)
			{
				startInfo.ArgumentList.Add(arg);
			}

			process.Start();

			if (!string.IsNullOrWhiteSpace(inputToPipe))
			{
				process.StandardInput.Write(inputToPipe);
				// Closing standard input marks the end of the piped secret so the tool stops
				// reading.
				process.StandardInput.Close();
			}

			process.WaitForExit();

			var errStr = process.StandardError.ReadToEnd();
			var outStr = process.StandardOutput.ReadToEnd();

			if (!string.IsNullOrWhiteSpace(errStr))
			{
				throw new StandardErrorException(errStr);
			}

			// Trailing line breaks are removed, so a lookup returns the bare secret.
			return outStr.TrimEnd('\r', '\n');
		}
	}
}
