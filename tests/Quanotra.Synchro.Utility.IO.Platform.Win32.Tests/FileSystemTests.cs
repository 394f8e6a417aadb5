/*
 * Checks that FileSystem.CreateReader on a file that doesn't exist throws SyncException, carrying
 * ErrorCode.FileNotFound and the missing path as extra information.
 */
using Quanotra.Synchro.Exception;
using Quanotra.Synchro.Utility.IO.Platform.Win32;

namespace Quanotra.Synchro.Utility.IO.Platform.Win32.Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void ReadingAMissingFile_IsReportedWithItsErrorCode()
        {
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cre");

            var error = Assert.Throws<SyncException>(() => new FileSystem().CreateReader(missing));

            Assert.Equal((ErrorCode.FileNotFound, missing), (error.ErrorCode, error.ExtraInformation));
        }
    }
}
