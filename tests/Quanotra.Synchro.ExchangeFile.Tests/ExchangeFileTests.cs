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
            // The .ecc file sits next to the .cre and is written in Latin-1. Its one #ECS line
            // gives index 1, the .ecs file name and code 55.
            File.WriteAllText(Path.ChangeExtension(cre, ".ecc"), "#FSC\t9.6.2\tECC\n\n#ECS\t1; 01/01/2024 10:00:00; \"Pay (01-01-2024 ~ 31-12-2024).ecs\"; 55; 0\n#BACKUP\t x\n\n#END\n", Encoding.Latin1);
            var range = new DateRange(new Date(2024, 1, 1), new Date(2024, 12, 31));
            var api = new ExchangeFile_API(new FileSystem());

            var entry = Assert.Single(api.ReadExchange(cre));
            // The entry's range equals the dates carried in the .ecs file name.
            Assert.Equal(("Pay (01-01-2024 ~ 31-12-2024).ecs", EcxType.Facx, 55L, 1, range), (entry.Path, entry.EcxType, entry.Code, entry.Index, entry.Range));

            // Renaming Pay.salx to Wages.salx swaps the base name of the entry path, keeps the
            // date suffix and keeps code 55.
            api.UpdatePathFromExchanges(cre, Path.Combine(dir, "Pay.salx"), Path.Combine(dir, "Wages.salx"), range, 0, null);
            entry = Assert.Single(api.ReadExchange(cre));
            Assert.Equal(Path.Combine(dir, "Wages (01-01-2024 ~ 31-12-2024).ecs"), entry.Path);
            Assert.Equal(55L, entry.Code);

            // Removing the last entry deletes the .ecc file itself.
            api.RemovePathFromExchanges(cre, Path.Combine(dir, "Wages.salx"), range, 0, null);
            Assert.Empty(api.ReadExchange(cre));
            Assert.False(File.Exists(Path.ChangeExtension(cre, ".ecc")));
        }
    }
}
