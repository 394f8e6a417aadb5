/*
 * Keeps string key/value pairs as one JSON dictionary, encrypted with a session encrypter and
 * written to a file named after the store in the user data folder. The dictionary is loaded
 * lazily: each public method first calls CheckLoad. CheckLoad reads the file once, migrates it
 * from a "Service" subfolder, or creates and saves an empty one. Every change rewrites the whole
 * file through Save. Public methods log failures and return false or null instead of throwing.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Storage.Security;

using Newtonsoft.Json;

using System;
using System.Threading.Tasks;

namespace Quanotra.Banking.Storage.Implementation.Security
{
	internal class DefaultEncryptedStore : IEncryptedStore
	{
		public DefaultEncryptedStore(string storeName)
		{
			var factory = InterfaceProvider.Provide<ISessionEncrypterFactory>();
			Encrypter = factory.Create();
			StoreName = storeName;
		}

		public async Task<bool> SetKey(IUserConfig config, string key, string value)
		{
			try
			{
				await CheckLoad(config);

				if (Keys.ContainsKey(key))
				{
					Keys[key] = value;
				}
				else
				{
					Keys.Add(key, value);
				}

				// Keys is changed before Save runs, so if Save throws, the in-memory value stays
				// updated while the method returns false.
				Save(config);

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
				await CheckLoad(config);

				if (Keys.ContainsKey(key))
				{
					Keys.Remove(key);

					// The file is saved only when something was removed; removing an absent key
					// still returns true without touching the file.
					Save(config);
				}

				return true;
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
				await CheckLoad(config);

				return Keys.ContainsKey(key);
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
				await CheckLoad(config);

				if (await KeyExists(config, key))
				{
					return Keys[key];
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

		/// <summary>
		/// Null until CheckLoad runs; afterwards it holds the whole decrypted store for the life of
		/// this instance.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> Keys;
		private readonly ISessionEncrypter Encrypter;
		private readonly string StoreName;

		private async Task CheckLoad(IUserConfig config)
		{
			// Once loaded, the cached dictionary is used and the file is not read again, so later
			// changes to the file are not seen by this instance.
			if (Keys != null)
			{
				return;
			}

			var fileSystem = InterfaceProvider.Provide<IFileSystem>();

			if (fileSystem.FileExists(config, GetStorePath()))
			{
				Load(config);

				return;
			}

			// The legacy location adds a "Service" subfolder under the user data folder;
			// GetStorePath uses the user data folder directly.
			var legacyStorePath = fileSystem.CombinePath(fileSystem.GetUserDataPath(), "Service", StoreName);
			var newStorePath = GetStorePath();

			if (fileSystem.FileExists(config, legacyStorePath))
			{
				try
				{
					InterfaceProvider
						.Provide<ILogger>()
						.WriteLine(config, "Storage::Security - Migrating encrypted store {0} from legacy location {1} to new location {2}", StoreName, legacyStorePath, newStorePath);

					// The legacy file is moved, not copied, so after success only the new path
					// exists and the next instance takes the first branch.
					fileSystem.MoveFile(config, legacyStorePath, newStorePath);

					Load(config);

					return;
				}
				catch (Exception e)
				{
					// A failed move is only logged; execution falls through to create an empty
					// store at the new path.
					InterfaceProvider
						.Provide<ILogger>()
						.WriteLine(config, "Storage::Security - Cannot copy encrypted store to new location, creating a new one");

					InterfaceProvider.Provide<ILogger>().WriteLine(config, e, 0);
				}
			}

			// Reached when no store file exists or migration failed. The empty store is saved
			// before EncryptPath is called on its path.
			Keys = new System.Collections.Generic.Dictionary<string, string>();

			Save(config);

			await Encrypter.EncryptPath(newStorePath);
		}

		private void Load(IUserConfig config)
		{
			try
			{
				var fileReader = InterfaceProvider.Provide<IFileReader>();

				var bytes = fileReader.ReadBytes(config, GetStorePath());
				var json = Encrypter.DecryptBytes(bytes).ToUTF8String();

				if (string.IsNullOrWhiteSpace(json))
				{
					Keys = new System.Collections.Generic.Dictionary<string, string>();
				}
				else
				{
					Keys = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(json);
				}
			}
			catch (Exception)
			{
				// Any read, decrypt or parse error gives an empty dictionary, which the next
				// SetKey or RemoveKey save writes over the file.
				Keys = new System.Collections.Generic.Dictionary<string, string>();
			}
		}

		private void Save(IUserConfig config)
		{
			var fileWriter = InterfaceProvider.Provide<IFileWriter>();

			// Keys are serialized to JSON, then to UTF-8 bytes, then encrypted; Load undoes these
			// steps in reverse order.
			var json = JsonConvert.SerializeObject(Keys);
			var bytes = Encrypter.EncryptBytes(json.ToUTF8Bytes());

			fileWriter.Write(config, GetStorePath(), bytes);
		}

		private string GetStorePath()
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var newStorePath = fileSystem.CombinePath(fileSystem.GetUserDataPath(), StoreName);

			return newStorePath;
		}
	}
}
