/*
 * Chooses the encrypted store from the platform reported by IPlatform. Windows gets the encrypted
 * file store and MacOS and Gnome get their command-line secret stores. Any other platform gets the
 * dummy store, which stores nothing.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Storage.Security;

namespace Quanotra.Banking.Storage.Implementation.Security
{
	internal class EncryptedStoreFactory : IEncryptedStoreFactory
	{
		public IEncryptedStore Create(string storeName)
		{
			var platform = InterfaceProvider.Provide<IPlatform>().GetPlatform();

			switch (platform)
			{
				case Platforms.Windows:
					return new DefaultEncryptedStore(storeName);

				case Platforms.MacOS:
					return new OsxEncryptedStore(storeName);

				case Platforms.Gnome:
					return new GnomeEncryptedStore(storeName);

				default:
					return new DummyEncryptedStore(storeName);
			}
		}
	}
}
