/*
 * Tests the entries-account reader on long exchange files, whose names add a date range in
 * parentheses to the document's base name. One test checks which files match a document and what
 * is read from them; the other checks that a header alone counts as no account entries. All files
 * are written in Latin-1 through the real file system.
 */
using System.Text;
using Obretec.Synchro.Model;
using Quanotra.Synchro.EntriesAccountFile;
using Quanotra.Synchro.Utility.IO.Platform.Win32;

namespace Quanotra.Synchro.EntriesAccountFile.Tests
{
    public class EntriesAccountFileTests
    {
        [Fact]
        public void LongExchangeFilesOfADocument_AreFoundWithTheirRange()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var salx = Path.Combine(dir, "Pay.salx");
            File.WriteAllText(salx, "");
            // Only this file matches Pay.salx: Other has another base name, and Pay.ecs has no
            // range in its name.
            var longFile = Path.Combine(dir, "Pay (01-01-2024 ~ 31-12-2024).ecs");
            File.WriteAllText(longFile, "#FSC\t9.6.2\tECS\n#FILE\t\"Compta.cre\"; 01/01/2024 10:00:00\n#EXCHANGE\t2; \"Pay (01-01-2024 ~ 31-12-2024).ecs\"; 4242\n#UNIQUE\t77\n#END\n", Encoding.Latin1);
            File.WriteAllText(Path.Combine(dir, "Other (01-01-2024 ~ 31-12-2024).ecs"), "");
            File.WriteAllText(Path.Combine(dir, "Pay.ecs"), "");
            var api = new EntriesAccountFile_API(new FileSystem());

            Assert.Equal(new[] { longFile }, api.GetCompatibleLongFiles(salx));
            var info = Assert.Single(api.GetInfosForExchange(salx)).Value;
            // Code 4242 comes from the #EXCHANGE line and Unique 77 from #UNIQUE; the range
            // matches the dates in the file name.
            Assert.Equal((new DateRange(new Date(2024, 1, 1), new Date(2024, 12, 31)), 4242L, 77L, "Pay (01-01-2024 ~ 31-12-2024).ecs"), (info.Range, info.Code, info.Unique, info.LongFile));
            // A .cre with no long file of its own gets an empty list.
            Assert.Empty(api.GetCompatibleLongFiles(Path.Combine(dir, "Compta.cre")));
        }

        [Fact]
        public void LongFileWithOnlyItsHeader_HasNoAccountEntries()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var crx = Path.Combine(dir, "Books.crx");
            File.WriteAllText(crx, "");
            var longFile = Path.Combine(dir, "Books (01-01-2024 ~ 31-12-2024).ecx");
            var header = "#FSC\t1.1\tECX\n#FILE\t\"Books.crx\"; 1/1/2024 10:00:00\n#EXCHANGE\t1; \"Books (01-01-2024 ~ 31-12-2024).ecx\"; 0\n" +
                         "#OUTFILE\t1; 01.01.2024; 31.12.2024; \"Books (01-01-2024 ~ 31-12-2024).ecx\"; 42; 0\n#UNIQUE\t7\n#BACKUP\t Books.crx|%1.crx|%1.ecx/n\n";
            File.WriteAllText(longFile, header + "#END\n", Encoding.Latin1);
            var api = new EntriesAccountFile_API(new FileSystem());

            // With only the header before #END there are no entries; one tab-separated booking row
            // before #END makes the same call return true.
            Assert.False(api.HasAccountEntries(crx, 1));
            File.WriteAllText(longFile, header + "01.02.2024\t1\t\t1000\tD\t10.00\tRent\n#END\n", Encoding.Latin1);
            Assert.True(api.HasAccountEntries(crx, 1));
        }
    }
}
