/*
 * Stands in as an encrypted store for platforms without a supported secret backend and stores
 * nothing. Each method logs the attempted operation with the key and store name, then reports
 * failure: false for changes and checks, and null for reads.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Log;

using System.Threading.Tasks;

namespace Quanotra.Banking.Storage.Implementation.Security
{
	internal class DummyEncryptedStore : Quanotra.Banking.Storage.Security.IEncryptedStore
	{
		public DummyEncryptedStore(string storeName)
		{
			StoreName = storeName;
		}
		
		public async Task<bool> SetKey(IUserConfig config, string key, string value)
		{
			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Trying to set key {0} in dummy encrypted store {1}", key, StoreName);

			// Task.FromResult gives an already completed task, so the method finishes
			// synchronously despite being async.
			return await Task.FromResult(false);
		}

		public async Task<bool> RemoveKey(IUserConfig config, string key)
		{
			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Trying to remove key {0} in dummy encrypted store {1}", key, StoreName);

			return await Task.FromResult(false);
		}

		public async Task<bool> KeyExists(IUserConfig config, string key)
		{
			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Trying to check if key {0} exists in dummy encrypted store {1}", key, StoreName);

			return await Task.FromResult(false);
		}

		public async Task<string> GetKey(IUserConfig config, string key)
		{
			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Security - Trying to get key {0} in dummy encrypted store {1}", key, StoreName);
			
			return await Task.FromResult<string>(null);
		}

		private readonly string StoreName;
	}
}
