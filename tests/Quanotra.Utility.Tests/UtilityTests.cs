/*
 * Checks helpers in Quanotra.Utility. Crc32 checksums must depend on content, and
 * TextFile.ManageFile must write lines in Latin-1 or UTF-8 depending on its mode. ManageFile and
 * ExecuteCopyFile must throw rather than write when the folder or the source is missing.
 * PathEx.IsRemotePath must return false for local, missing and empty paths.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Quanotra.Utility.Tests
{
    public class UtilityTests
    {
        [Fact]
        public async Task Crc32_ChangesWithContent()
        {
            var data = Encoding.ASCII.GetBytes("123456789");
            var same = await Crc32.Crc32.ComputeChecksum(new MemoryStream(data));
            Assert.Equal(same, await Crc32.Crc32.ComputeChecksum(new MemoryStream((byte[])data.Clone())));
            // Flipping the lowest bit of the fifth byte turns '5' into '4', so a checksum that
            // ignored content would fail here.
            data[4] ^= 1;
            Assert.NotEqual(same, await Crc32.Crc32.ComputeChecksum(new MemoryStream(data)));
        }

        [Fact]
        public void ManageFile_WritesByMode()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                // Without a type every line goes out in ISO-8859-1, one byte per character.
                TextFile.ManageFile(path, new[] { "Zürich", "Genève" });
                Assert.Equal(new[] { "Zürich", "Genève" }, TextFile.ReadAllLines(path));
                // Zürich and Genève have six characters each, giving 12 bytes plus one newline
                // after each line; UTF-8 would need one extra byte each for ü and è.
                Assert.Equal(12 + 2 * Environment.NewLine.Length, File.ReadAllBytes(path).Length);

                // Text mode replaces the file with the elements as lines, in UTF-8.
                TextFile.ManageFile(path, new[] { "{\"a\":\"é\"}", "next" }, WritingType.Text);
                Assert.Equal("{\"a\":\"é\"}" + Environment.NewLine + "next", TextFile.ReadAllText(path));
            }
            finally
            {
                TextFile.Delete(path);
            }
            // The TextFile.Delete call in the finally block must have removed the file.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ManageFileAndCopy_ThrowWhenNothingIsWritten()
        {
            var missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var target = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Assert.Throws<DirectoryNotFoundException>(() => TextFile.ManageFile(Path.Combine(missing, "a.txt"), new[] { "a" }, WritingType.Text));
            Assert.Throws<FileNotFoundException>(() => TextFile.ExecuteCopyFile(missing, target, true));
            // The failed copy must leave no target behind.
            Assert.False(File.Exists(target));
        }

        [Fact]
        public void IsRemotePath_LocalAndMissingPathsAreNotRemote()
        {
            Assert.False(PathEx.IsRemotePath(Path.GetTempPath()));
            Assert.False(PathEx.IsRemotePath(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
            Assert.False(PathEx.IsRemotePath(""));
        }
    }
}
