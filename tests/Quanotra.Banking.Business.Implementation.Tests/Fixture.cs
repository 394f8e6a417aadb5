/*
 * Abstract base for the business tests. It registers the base, storage, model and business
 * implementations, then creates a user config whose data path is a fresh temporary folder, deleted
 * again on Dispose. Get resolves a registered interface, and File wraps UTF-8 text as an IFile.
 */
using System.Text;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Implementation;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Storage.Implementation;

namespace Quanotra.Banking.Business.Implementation.Tests
{
    /// <summary>
    /// Registers the implementations the shell registers, and gives a user config on a temporary folder.
    /// </summary>
    public abstract class Fixture : IDisposable
    {
        protected readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        protected readonly IUserConfig Config;

        protected Fixture()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            BusinessInterfaceInitializer.Initialize();
            // Comes after the initializers because IUserConfigFactory is resolved through the
            // InterfaceProvider they fill.
            Config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: DataPath);
        }

        public void Dispose() => Directory.Delete(DataPath, true);

        protected static T Get<T>() => InterfaceProvider.Provide<T>();

        protected static IFile File(string name, string content) => Get<IFileFactory>().Create(name, Encoding.UTF8.GetBytes(content));
    }
}
