/*
 * Tests reading and editing exchange index files: the .ecc next to an accounting and the .ecs next
 * to a payroll. One test reads an entry, renames the document it points to and then removes it;
 * the other removes one of two ledgers from a payroll index and checks that the lines after the
 * entries are kept as written.
 */
using System.Text;
using Obretec.Synchro.Model;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Platform.Win32;

namespace Quanotra.Synchro.ExchangeFile.Tests
{
    public class ExchangeFileTests
    {
        [Fact]
        public void ExchangeOfAnAccounting_IsRead_ThenPathUpdated_ThenRemoved()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var cre = Path.Combine(dir, "Compta.cre");
            File.WriteAllText(cre, "");
            File.WriteAllText(Path.ChangeExtension(cre, ".ecc"), "#FSC\t9.6.2\tECC\n\n#ECS\t1; 01/01/2024 10:00:00; \"Pay (01-01-2024 ~ 31-12-2024).ecs\"; 55; 0\n#BACKUP\t x\n\n#END\n", Encoding.Latin1);
            var range = new DateRange(new Date(2024, 1, 1), new Date(2024, 12, 31));
            var api = new ExchangeFile_API(new FileSystem());

            var entry = Assert.Single(api.ReadExchange(cre));
            // The #ECS line gives index 1, code 55 and the path as written; the type read is Facx,
            // and the range equals the dates in the name.
            Assert.Equal(("Pay (01-01-2024 ~ 31-12-2024).ecs", EcxType.Facx, 55L, 1, range), (entry.Path, entry.EcxType, entry.Code, entry.Index, entry.Range));

            // Renaming Pay.salx to Wages.salx rewrites the entry to the new base name with the
            // same range, now as a full path, and keeps its code.
            api.UpdatePathFromExchanges(cre, Path.Combine(dir, "Pay.salx"), Path.Combine(dir, "Wages.salx"), range, 0, null);
            entry = Assert.Single(api.ReadExchange(cre));
            Assert.Equal(Path.Combine(dir, "Wages (01-01-2024 ~ 31-12-2024).ecs"), entry.Path);
            Assert.Equal(55L, entry.Code);

            // Removing the last entry deletes the .ecc altogether rather than leaving an empty
            // index.
            api.RemovePathFromExchanges(cre, Path.Combine(dir, "Wages.salx"), range, 0, null);
            Assert.Empty(api.ReadExchange(cre));
            Assert.False(File.Exists(Path.ChangeExtension(cre, ".ecc")));
        }

        [Fact]
        public void RemovingOneOfTwoLedgersFromAPayroll_KeepsTheRestOfItsIndexOnce()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var salx = Path.Combine(dir, "Pay.salx");
            var entries = "";
            foreach (var (index, name) in new[] { (1, "A"), (2, "B") })
            {
                // Each ledger adds an #EXCHANGE and an #OUTFILE line with the same index, so the
                // file holds two pairs: A with index 1 and B with index 2.
                entries += $"#EXCHANGE\t{index}; \"Pay (01-01-2024 ~ 31-12-2024).ecs\"; {index}\n#OUTFILE\t{index}; 01.01.2024; 31.12.2024; \"{name}.cre\"; {index}; 0\n";
            }
            File.WriteAllText(Path.ChangeExtension(salx, ".ecs"), "#FSC\t9.6.2\tECS\n\n#NEXT\t0\n#VALID\t0\n\n#FILE\t\"Pay.salx\"; 1/1/2024 10:00:00\n\n" + entries + "\n#UNIQUE\t7\n\n#SORT\t0; 0; 0\n#BACKUP\t x\n\n#NOFUTUR\n#END\n", Encoding.Latin1);

            new ExchangeFile_API(new FileSystem()).RemovePathFromExchanges(salx, Path.Combine(dir, "A.cre"), new DateRange(new Date(2024, 1, 1), new Date(2024, 12, 31)), 7, null);

            var lines = File.ReadAllLines(Path.ChangeExtension(salx, ".ecs"));
            // Seven header lines, B's remaining pair and one blank line make ten lines, so from
            // the eleventh on the tail must appear exactly once, from #UNIQUE to #END.
            Assert.Equal(new[] { "#UNIQUE\t7", "", "#SORT\t0; 0; 0", "#BACKUP\t x", "", "#NOFUTUR", "#END" }, lines.Skip(10));
        }
    }
}
