/*
 * Checks the store-version and model-version gates, which read version files in a temporary data
 * folder. CheckStore writes the given text into the version file and captures what
 * EnsureCorrectStoreVersion throws, or null if the version is accepted. The model test first lets
 * EnsureCorrectModelVersion create its file, then raises the version above the supported one.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Infrastructure.Exceptions;
using Quanotra.Banking.Infrastructure.Implementation.Migration;
using Quanotra.Banking.Storage.Implementation;
using Xunit;

namespace Quanotra.Banking.Infrastructure.Implementation.Tests
{
    public sealed class VersioningTests : IDisposable
    {
        private readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly IUserConfig Config;

        public VersioningTests()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            Config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: DataPath);
        }

        public void Dispose()
        {
            Directory.Delete(DataPath, true);
        }

        private Exception CheckStore(string version)
        {
            File.WriteAllText(Path.Combine(DataPath, "version"), version);
            return Record.Exception(() => Versioning.Instance.EnsureCorrectStoreVersion(Config));
        }

        [Fact]
        public void StoreVersionIsAcceptedOrRefused()
        {
            // Version 4 passes, 3 is refused as old and 5 as unsupported, with each error code
            // matched by its ending. Empty text fails to parse, and the last check shows the
            // version file still holds the text that was written.
            Assert.Null(CheckStore("4"));
            Assert.EndsWith(nameof(VersionException.Errors.OldStoreVersion), Assert.IsType<VersionException>(CheckStore("3")).ErrorCode);
            Assert.EndsWith(nameof(VersionException.Errors.UnsupportedStoreVersion), Assert.IsType<VersionException>(CheckStore("5")).ErrorCode);
            Assert.IsType<FormatException>(CheckStore(""));
            Assert.Equal("", File.ReadAllText(Path.Combine(DataPath, "version")));
        }

        [Fact]
        public void MissingOrNewerModelVersion()
        {
            // With no model-version file, the check writes the current "1.1" instead of failing.
            Versioning.Instance.EnsureCorrectModelVersion(Config);
            Assert.Equal("1.1", File.ReadAllText(Path.Combine(DataPath, "model-version")));

            File.WriteAllText(Path.Combine(DataPath, "model-version"), "2.0");
            var ex = Assert.IsType<VersionException>(Record.Exception(() => Versioning.Instance.EnsureCorrectModelVersion(Config)));
            // A newer model version "2.0" is refused with the same UnsupportedStoreVersion code as
            // a newer store.
            Assert.EndsWith(nameof(VersionException.Errors.UnsupportedStoreVersion), ex.ErrorCode);
        }
    }
}
