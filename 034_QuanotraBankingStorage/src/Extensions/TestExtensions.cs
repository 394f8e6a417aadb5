/*
 * Gives a user configuration a disposable wrapper for using blocks. Test() wraps the config, and
 * disposal asks the IFileSystem from InterfaceProvider to delete the config's folder at the empty
 * relative path if it exists.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.File;
using System;

namespace Quanotra.Banking.Storage.Extensions
{
    public static class TestExtensions
    {
        public static TestWrapper Test(this IUserConfig config)
        {
            return new TestWrapper(config);
        }
    }

    public class TestWrapper : IDisposable
    {
        private IUserConfig Config;

        public TestWrapper(IUserConfig config)
        {
            this.Config = config;
        }

        public void Dispose()
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            if (fileSystem.FolderExists(Config, ""))
            {
                fileSystem.DeleteFolder(Config, "");
            }
        }
    }
}
