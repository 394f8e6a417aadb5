/*
 * Checks that PathComparer.Equals matches identical paths, ignores case only where the path's file
 * system does, and compares paths under a folder that doesn't exist without case, all without
 * creating any file.
 */
using System.IO;
using Quanotra.Synchro.Utility.IO.Model;

namespace Quanotra.Synchro.Utility.IO.Model.Tests
{
    public class PathComparerTests
    {
        [Fact]
        public void Equals_FollowsCaseRulesOfTheFileSystem()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var path = Path.Combine(dir, "Compta.cre");

            Assert.True(PathComparer.Equals(path, Path.Combine(dir, "Compta.cre")));
            Assert.Equal(!PathComparer.IsFileSystemCaseSensitive(path), PathComparer.Equals(path, Path.Combine(dir, "COMPTA.CRE")));
            // A folder that does not exist compares without case.
            Assert.True(PathComparer.Equals("/no/such/dir/a.cre", "/NO/SUCH/DIR/A.CRE"));
            Assert.Empty(Directory.GetFiles(dir));
        }
    }
}
