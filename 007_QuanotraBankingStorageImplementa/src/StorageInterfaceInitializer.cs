/*
 * Registers a creation delegate for each Storage interface with InterfaceProvider, so no
 * implementation is built inside Initialize. Configuration, for example, reads its file only when
 * IConfiguration is provided, and IFileSystem and IFileReader must be registered by then.
 * IPlatform and ISessionEncrypterFactory, which the security stores request, are not registered
 * here.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Storage.Security;
using Quanotra.Banking.Storage.Store;


namespace Quanotra.Banking.Storage.Implementation
{
	/// <summary>
	/// This initializer class registers all available Storage interface providers with the
	/// <see cref="InterfaceProvider"/> class.
	/// </summary>
	public sealed class StorageInterfaceInitializer
	{
		public static void Initialize()
		{
			InterfaceProvider.Register<ILogger>(() => new Implementation.Log.Logger());

			InterfaceProvider.Register<IFileSystem>(() => new Implementation.File.FileSystem());
			InterfaceProvider.Register<IFileReader>(() => new Implementation.File.FileReader());
			InterfaceProvider.Register<IFileWriter>(() => new Implementation.File.FileWriter());

			InterfaceProvider.Register<IStorageFactory>(() => new StorageFactory());

			InterfaceProvider.Register<IEncryptedStoreFactory>(() => new Implementation.Security.EncryptedStoreFactory());
			InterfaceProvider.Register<IStoreFactory>(() => new Implementation.Store.StoreFactory());

			InterfaceProvider.Register<IConfiguration>(() => new Configuration());
		}
	}
}
