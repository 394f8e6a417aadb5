/*
 * Runs CresusPEProcessor.Synchro over temporary folders that hold a pe.ini, a ledger .cre with its
 * .crp period file, and an existing exchange file, then reads back through ExchangeFile_API the
 * links it wrote. In the first test the folder also has a salary .salx, which must be linked to
 * the ledger and the .ecs file, while the ledger itself gets a Facx link. In the second test the
 * folder has a .crx list and an .ecx file instead, and the ledger gets a Saxx link. Both tests
 * expect the code 4242 taken from the exchange line.
 */
using System.Text;
using Quanotra.Synchro.EntriesAccountFile;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Processor.PE;
using Quanotra.Synchro.Utility.IO.Platform.Win32;

namespace Quanotra.Synchro.Processor.PE.Tests
{
    public class CresusPEProcessorTests
    {
        /// <summary>
        /// In the files written below, this prefix comes right before the XML FileDescription block
        /// that holds the file id.
        /// </summary>
        private const string Marker = "*E7BCA81D14CD457E818CDB8578E14C8D*";

        [Fact]
        public async Task GestionPEFolder_IsSynchronisedIntoItsExchangeFiles()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "pe.ini"), "// Generated automatically by GestionPE\n");
            File.WriteAllText(Path.Combine(dir, "pe-2024.cre"), "bin" + Marker + $"<FileDescription><File id=\"{Guid.NewGuid()}\"/></FileDescription>rest");
            File.WriteAllText(Path.Combine(dir, "pe-2024.crp"), "DATEBEG=01.01.2024\nDATEEND=31.12.2024\nBEGIN=JOURNAUX\n");
            File.WriteAllText(Path.Combine(dir, "pe-2024.salx"), Marker + "<FileDescription><File id=\"x\"/><About><Data name=\"year\" value=\"2024\"/></About></FileDescription>");
            // Written in Latin-1 and named with the same period as the .crp dates; its #EXCHANGE
            // line carries the 4242 that the ledger's link must report as its code.
            File.WriteAllText(Path.Combine(dir, "pe-2024 (01-01-2024 ~ 31-12-2024).ecs"), "#FSC\t9.6.2\tECS\n#FILE\t\"pe-2024.cre\"; 01/01/2024 10:00:00\n#EXCHANGE\t1; \"pe-2024 (01-01-2024 ~ 31-12-2024).ecs\"; 4242\n#UNIQUE\t77\n#END\n", Encoding.Latin1);
            var fileSystem = new FileSystem();
            var exchange = new ExchangeFile_API(fileSystem);

            // Checks that the folder is recognised before it is synchronised, so a failure here
            // points at detection rather than at Synchro.
            Assert.True(await Identifier.IsGestionPE(dir, fileSystem));
            await new CresusPEProcessor(dir, Guid.NewGuid(), fileSystem, exchange, new EntriesAccountFile_API(fileSystem)).Synchro();

            var salaryLink = Assert.Single(exchange.ReadExchange(Path.Combine(dir, "pe-2024.salx")));
            Assert.Equal(("pe-2024.cre", "pe-2024 (01-01-2024 ~ 31-12-2024).ecs"), (salaryLink.Path, salaryLink.LongFile));
            var comptaLink = Assert.Single(exchange.ReadExchange(Path.Combine(dir, "pe-2024.cre")));
            Assert.Equal((EcxType.Facx, 4242L), (comptaLink.EcxType, comptaLink.Code));
        }

        [Fact]
        public async Task InvoiceListOfAGestionPEFolder_IsLinkedToItsLedger()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "pe.ini"), "// Generated automatically by GestionPE\n");
            File.WriteAllText(Path.Combine(dir, "pe-2024.cre"), "bin" + Marker + $"<FileDescription><File id=\"{Guid.NewGuid()}\"/></FileDescription>rest");
            File.WriteAllText(Path.Combine(dir, "pe-2024.crp"), "DATEBEG=01.01.2024\nDATEEND=31.12.2024\nBEGIN=JOURNAUX\n");
            File.WriteAllText(Path.Combine(dir, "pe.crx"), $"{{\"DocumentId\":\"{Guid.NewGuid()}\"}}");
            // Has the same header lines as the first test but with the .ecx extension and the ECX
            // tag, so the expected link type differs.
            File.WriteAllText(Path.Combine(dir, "pe (01-01-2024 ~ 31-12-2024).ecx"), "#FSC\t9.6.2\tECX\n#FILE\t\"pe-2024.cre\"; 01/01/2024 10:00:00\n#EXCHANGE\t1; \"pe (01-01-2024 ~ 31-12-2024).ecx\"; 4242\n#UNIQUE\t77\n#END\n", Encoding.Latin1);
            var fileSystem = new FileSystem();
            var exchange = new ExchangeFile_API(fileSystem);

            await new CresusPEProcessor(dir, Guid.NewGuid(), fileSystem, exchange, new EntriesAccountFile_API(fileSystem)).Synchro();

            var link = Assert.Single(exchange.ReadExchange(Path.Combine(dir, "pe-2024.cre")));
            Assert.Equal((EcxType.Saxx, 4242L), (link.EcxType, link.Code));
        }
    }
}
