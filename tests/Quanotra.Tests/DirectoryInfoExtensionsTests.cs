/*
 * Checks that MoveSafe refuses, with an IOException, to move a folder onto an existing one. With
 * the overwrite flag set, it merges into that folder: the source folder disappears, clashing files
 * take the source's content, and the target's other files stay.
 */
using System.IO;
using Xunit;

namespace Quanotra.Tests
{
	public class DirectoryInfoExtensionsTests
	{
		[Fact]
		public void MoveSafeMergesIntoExistingDirectory()
		{
			var root = new DirectoryInfo (Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ()));
			var source = root.CreateSubdirectory ("a");
			var target = root.CreateSubdirectory ("b");
			File.WriteAllText (Path.Combine (source.FullName, "x.txt"), "new");
			File.WriteAllText (Path.Combine (target.FullName, "x.txt"), "old");
			File.WriteAllText (Path.Combine (target.FullName, "y.txt"), "kept");

			Assert.Throws<IOException> (() => source.MoveSafe (target));

			source.MoveSafe (target, true);

			Assert.False (Directory.Exists (source.FullName));
			Assert.Equal ("new", File.ReadAllText (Path.Combine (target.FullName, "x.txt")));
			Assert.Equal ("kept", File.ReadAllText (Path.Combine (target.FullName, "y.txt")));
			root.DeleteSafe ();
		}
	}
}
