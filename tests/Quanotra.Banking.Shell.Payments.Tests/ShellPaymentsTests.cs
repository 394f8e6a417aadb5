/*
 * Drives the shell's payment jobs end to end: each test loads its own issuer in its own temporary
 * folder, sends jobs through Exec and checks the resulting rows through View. Both go to one
 * ShellHost shared by every test of the class. Start creates that host on the first Exec or View,
 * after a pay server is started and its URL is handed to ShellHost. Within a test the order of
 * jobs matters: LoadIssuer comes first, and accounts are set before the payments and orders that
 * name them. The order test also checks the generated and the written pain.001 XML against the
 * schema in the output folder.
 */
using System.Xml.Linq;
using System.Xml.Schema;
using Newtonsoft.Json.Linq;
using Quanotra.Banking.Shell.Tests;
using Xunit;

namespace Quanotra.Banking.Shell.Payments.Tests
{
    /// <summary>
    /// The shell's payment jobs, sent as JSON to its exec and query routes as the front end sends them,
    /// on a data folder loaded with LoadIssuer. The server is a process-wide singleton started once.
    /// </summary>
    public sealed class ShellPaymentsTests
    {
        /// <summary>
        /// Debtor IBAN of the account LoadWithAccount sets; payments go to another IBAN, the
        /// creditor one that Payment writes and the pain.001 check expects.
        /// </summary>
        private const string Iban = "CH9300762011623852957";
        /// <summary>
        /// Static and lazy, so Start runs on the first Shell.Value read and every test of the class
        /// shares one host; Lazy's default mode also lets only one thread run Start when tests
        /// race.
        /// </summary>
        private static readonly Lazy<ShellHost> Shell = new Lazy<ShellHost>(Start);
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own issuer name and
        /// folder and sees no rows another test created; the N format gives 32 hex digits without
        /// hyphens.
        /// </summary>
        private readonly string issuer = "Acme" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// A fresh empty folder per instance; nothing here deletes it.
        /// </summary>
        private readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public async Task BankAccountsAreSetAndRemoved()
        {
            // The returned IBAN account id is what the BVR account below links to through
            // IbanAccountId.
            var ibanId = await this.LoadWithAccount();
            Assert.Equal(Iban, (string)Assert.Single(await this.View("IbanAccounts"))["Iban"]);
            var bvrId = Guid.NewGuid();
            // Doubled braces are literal braces in the interpolated string; the id is chosen here
            // so RemoveBankAccount can name the same account.
            await this.Exec("SetBvrAccount", $",\"Account\":{{\"Type\":\"Bvr\",\"Identification\":\"{bvrId}\",\"Title\":\"BVR\",\"BvrNumber\":\"010001628\",\"IbanAccountId\":\"{ibanId}\"}}");
            Assert.Equal("010001628", (string)Assert.Single(await this.View("BvrAccounts"))["BvrNumber"]);
            await this.Exec("RemoveBankAccount", $",\"AccountId\":\"{bvrId}\"");
            Assert.Empty(await this.View("BvrAccounts"));
        }

        [Fact]
        public async Task PaymentsAreCreatedModifiedAndDeletedAndBadOnesKeepTheirValidationErrors()
        {
            var accountId = await this.LoadWithAccount();
            // Amounts go into the JSON unquoted, so 12.50 and 7 reach the shell as numbers; both
            // payments start out pending.
            await this.Exec("CreatePayments", $",\"Payments\":[{Payment("P1", accountId, "12.50")},{Payment("P2", accountId, "7")}]");
            Assert.Equal(2, (await this.View("PendingPayments")).Count);
            var orderId = await this.CreateOrder(accountId);
            // Changes P1's amount from 12.50 to 20.25; the released view below must show 20.25, so
            // the change holds once P1 joins the order.
            await this.Exec("ModifyPayment", $",\"PaymentIdentification\":\"P1\",\"RequestedExecutionDate\":\"2030-01-15\",\"IbanAccountId\":\"{accountId}\",\"Amount\":20.25,\"Communication\":\"Changed\",\"Fields\":{{}}");
            await this.Exec("ModifyPaymentsIbanAccount", $",\"PaymentsIdentifications\":[\"P1\"],\"IbanAccountId\":\"{accountId}\"");
            // Adding both payments to the order moves them from PendingPayments to
            // ReleasedPayments.
            await this.Exec("AddPayments", $",\"PaymentsIdentifications\":[\"P1\",\"P2\"],\"OrderId\":\"{orderId}\"");
            var released = await this.View("ReleasedPayments");
            Assert.Equal(20.25m, (decimal)released.Single(p => (string)p["Identification"] == "P1")["Amount"]);
            // Taking P2 out of the order returns it to PendingPayments, where it is the only row
            // because P1 stays in the order.
            await this.Exec("RemovePayments", $",\"PaymentsIdentifications\":[\"P2\"],\"OrderId\":\"{orderId}\"");
            Assert.Equal("P2", (string)Assert.Single(await this.View("PendingPayments"))["Identification"]);
            // After P2 is deleted no pending payment is left, which the single-row check on the
            // next payment relies on.
            await this.Exec("DeletePayments", ",\"PaymentsIdentifications\":[\"P2\"]");
            Assert.Empty(await this.View("PendingPayments"));

            // Replace swaps the creditor IBAN that Payment writes for another value, and the
            // amount is negative; the job still stores the payment as pending.
            await this.Exec("CreatePayments", $",\"Payments\":[{Payment("P3", accountId, "-5").Replace("CH5604835012345678009", "CH0000000000000000000")}]");
            var bad = Assert.Single(await this.View("PendingPayments"));
            // Assert.Equal compares the sequences in order, so the IBAN error must come before the
            // amount error, each written as field name then code.
            Assert.Equal(new[] { "Payment.Creditor.Account.Iban IbanFormat", "Payment.Amount Amount" }, bad["Validation"]["Errors"].Select(e => $"{e["FieldName"]} {e["Code"]}"));
        }

        [Fact]
        public async Task OrdersAreModifiedArchivedDeletedAndWrittenAsPain001()
        {
            var accountId = await this.LoadWithAccount();
            await this.Exec("CreatePayments", $",\"Payments\":[{Payment("P1", accountId, "12.50")}]");
            var orderId = await this.CreateOrder(accountId);
            await this.Exec("AddPayments", $",\"PaymentsIdentifications\":[\"P1\"],\"OrderId\":\"{orderId}\"");
            // Renames the order from Salaries, set by CreateOrder, to Rent.
            await this.Exec("ModifyOrderInfo", $",\"OrderId\":\"{orderId}\",\"Title\":\"Rent\",\"Text\":\"January\",\"IbanAccountId\":\"{accountId}\"");
            Assert.Equal("Rent", (string)Assert.Single(await this.View("PendingOrders"))["Title"]);
            // The generated file is stored on the pending order as base64 in RawFileContent,
            // decoded next and validated below with the transmitted file.
            await this.Exec("GenerateOrdersFiles", $",\"OrdersIds\":[\"{orderId}\"]");
            var generated = Convert.FromBase64String((string)Assert.Single(await this.View("PendingOrders"))["RawFileContent"]);
            // After an offline transmission the order is listed in TransmittedOrders and exactly
            // one pain001_*.xml file must exist somewhere under the data folder.
            await this.Exec("TransmitPaymentOrders", $",\"OrdersIds\":[\"{orderId}\"],\"ForceOfflineTransmission\":true");
            Assert.Single(await this.View("TransmittedOrders"));
            var pain = Assert.Single(Directory.GetFiles(this.dataPath, "pain001_*.xml", SearchOption.AllDirectories));
            var schemas = new XmlSchemaSet();
            // A null target namespace lets the set take the namespace declared in the xsd file
            // itself.
            schemas.Add(null, Path.Combine(AppContext.BaseDirectory, "Resources", "pain.001.xsd"));
            foreach (var document in new[] { XDocument.Load(new MemoryStream(generated)), XDocument.Load(pain) })
            {
                // Any validation event the handler receives fails the test with the validator's
                // message.
                document.Validate(schemas, (sender, e) => Assert.Fail(e.Message));
                // Matching is by local name, so namespaces are ignored; NbOfTxs, CtrlSum and IBAN
                // can occur more than once in pain.001, and Last takes the latest in document
                // order. One payment of 12.50 gives 1, a sum written as 12.5, and the creditor
                // IBAN.
                Assert.Equal(new[] { "1", "12.5", "CH5604835012345678009" }, new[] { "NbOfTxs", "CtrlSum", "IBAN" }.Select(name => document.Descendants().Last(e => e.Name.LocalName == name).Value));
            }
            await this.Exec("SetOrderPaymentsStatus", $",\"OrderId\":\"{orderId}\",\"PaymentsIdentifications\":[\"P1\"],\"Status\":\"Executed\"");
            Assert.Equal("Executed", (string)Assert.Single(await this.View("TransmittedOrders"))["Payments"][0]["Status"]);
            // Archiving lists the order in ArchivedOrders; unarchiving empties that view again, so
            // the later steps act on an unarchived order.
            await this.Exec("ArchiveOrder", $",\"OrderId\":\"{orderId}\"");
            Assert.Single(await this.View("ArchivedOrders"));
            await this.Exec("UnarchiveOrder", $",\"OrderId\":\"{orderId}\"");
            Assert.Empty(await this.View("ArchivedOrders"));
            // Untransmitting returns the order to PendingOrders and resets the payment from
            // Executed to Released, both in the order and in ReleasedPayments.
            await this.Exec("SetOrderUntransmitted", $",\"OrderId\":\"{orderId}\"");
            var untransmitted = Assert.Single(await this.View("PendingOrders"));
            Assert.Equal(new[] { "Untransmitted", "Released", "Released" }, new[] { untransmitted["TransmissionStatus"], untransmitted["Payments"][0]["Status"], Assert.Single(await this.View("ReleasedPayments"))["Status"] }.Select(status => (string)status));
            // Deleting the order keeps its payment: P1 goes back to PendingPayments but keeps the
            // Released status.
            await this.Exec("DeleteOrder", $",\"OrderId\":\"{orderId}\"");
            Assert.Empty(await this.View("PendingOrders"));
            Assert.Equal("Released", (string)Assert.Single(await this.View("PendingPayments"))["Status"]);
        }

        [Fact]
        public async Task BvrsFromAGivenFileAreAckedRemovedRestoredAndDeleted()
        {
            var ibanId = await this.LoadWithAccount();
            // The BVR account and its reference format are set before Synchronize reads the file,
            // which must then yield exactly one pending BVR.
            await this.Exec("SetBvrAccount", $",\"Account\":{{\"Type\":\"Bvr\",\"Identification\":\"{Guid.NewGuid()}\",\"Title\":\"BVR\",\"BvrNumber\":\"010001628\",\"IbanAccountId\":\"{ibanId}\","
                + "\"ReferenceFormat\":{\"Prefix\":\"\",\"ReferenceNumberSize\":27,\"BillPositionStart\":1,\"BillPositionEnd\":26}}");
            var file = Path.Combine(this.dataPath, "bvr.v11");
            File.WriteAllText(file, "002010001628210000000003139471430009017000001255000000000002612102612102612100000000000000000000000000\r\n");
            // Online false limits the job to the listed file paths.
            await this.Exec("Synchronize", $",\"FilePaths\":[\"{file}\"],\"Online\":false");
            var bvr = (string)Assert.Single(await this.View("PendingBvrs"))["Identification"];
            // Each pair of jobs moves the BVR and back: ack to AckedBvrs and unack to pending,
            // remove to RemovedBvrs and restore to pending.
            await this.Exec("AckBvrs", $",\"BvrsIds\":[\"{bvr}\"]");
            Assert.Single(await this.View("AckedBvrs"));
            await this.Exec("UnackBvrs", $",\"BvrsIds\":[\"{bvr}\"]");
            Assert.Single(await this.View("PendingBvrs"));
            await this.Exec("RemoveBvrs", $",\"BvrsIds\":[\"{bvr}\"]");
            Assert.Single(await this.View("RemovedBvrs"));
            await this.Exec("RestoreBvrs", $",\"BvrsIds\":[\"{bvr}\"]");
            Assert.Single(await this.View("PendingBvrs"));
            await this.Exec("GetBvrs", "");
            // Removed again first, so DeleteBvrs acts on a removed BVR and the RemovedBvrs view
            // ends empty.
            await this.Exec("RemoveBvrs", $",\"BvrsIds\":[\"{bvr}\"]");
            await this.Exec("DeleteBvrs", $",\"BvrsIds\":[\"{bvr}\"]");
            Assert.Empty(await this.View("RemovedBvrs"));
        }

        [Fact]
        public async Task NotificationsAreAddedAndRemoved()
        {
            await this.Exec("LoadIssuer", "");
            // Each element id gets its own namespace, built as Elements-, the namespace, a hyphen
            // and the id, so P1 gives Elements-Payments-P1.
            await this.Exec("AddElementsNotifications", ",\"Namespace\":\"Payments\",\"ElementsIds\":[\"P1\",\"P2\"]");
            Assert.Equal("Elements-Payments-P1", (string)(await this.View("Notifications"))[0]["Namespace"]);
            // With RemoveChildren, the Elements-Payments prefix removes the notifications of both
            // P1 and P2 in one call.
            await this.Exec("RemoveNotifications", ",\"Namespaces\":[\"Elements-Payments\"],\"RemoveChildren\":true");
            Assert.Empty(await this.View("Notifications"));
        }

        [Fact]
        public async Task QRInvoicesAreWrittenAsPng()
        {
            await this.Exec("LoadIssuer", "");
            var folder = Path.Combine(this.dataPath, "qr");
            Directory.CreateDirectory(folder);
            // Each \\n in the source is a backslash and an n, which the JSON parser turns into a
            // newline, so the shell gets the invoice as newline-separated fields.
            var raw = "SPC\\n0200\\n1\\nCH4431999123000889012\\nS\\nRobert Schneider AG\\nRue du Lac\\n1268\\n2501\\nBiel\\nCH\\n\\n\\n\\n\\n\\n\\n\\n1949.75\\nCHF\\n"
                + "S\\nPia Rutschmann\\nMarktgasse\\n28\\n9400\\nRorschach\\nCH\\nQRR\\n210000000003139471430009017\\nOrder of 15 June\\nEPD";
            await this.Exec("GenerateQRInvoices", $",\"DestinationFolder\":\"{folder}\",\"RawInvoices\":[\"{raw}\"],\"Locale\":\"fr-CH\"");
            var png = Assert.Single(Directory.GetFiles(folder, "*.png"));
            // Compares the file's first four bytes with the start of the PNG signature, 0x89
            // followed by PNG.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png)[..4]);
        }

        private async Task<Guid> CreateOrder(Guid accountId)
        {
            // Chosen here so the caller can name the order in later jobs.
            var orderId = Guid.NewGuid();
            await this.Exec("CreateOrder", $",\"OrderId\":\"{orderId}\",\"IbanAccountId\":\"{accountId}\",\"Title\":\"Salaries\"");
            return orderId;
        }

        private static string Payment(string id, Guid accountId, string amount)
        {
            // The amount is inserted without quotes, so it must already be JSON number text such
            // as 12.50 or -5; the creditor IBAN is the fixed value the pain.001 check expects.
            return $"{{\"Identification\":\"{id}\",\"IbanAccountId\":\"{accountId}\",\"Amount\":{amount},\"Currency\":\"CHF\",\"RequestedExecutionDate\":\"2030-01-10\",\"RemittanceInformation\":{{\"Communication\":\"Invoice {id}\"}},"
                + "\"Creditor\":{\"Name\":\"Bob Meier\",\"Address\":{\"StreetName\":\"Hauptstrasse\",\"BuildingNumber\":\"2\",\"Postcode\":\"3000\",\"TownName\":\"Bern\",\"Country\":\"CH\"},\"Account\":{\"Iban\":\"CH5604835012345678009\"},\"FinancialInstitution\":{\"Name\":\"PostFinance\",\"Bic\":\"POFICHBEXXX\"}}}";
        }

        private async Task<Guid> LoadWithAccount()
        {
            // LoadIssuer comes first, so the account is set on an issuer loaded in this test's own
            // folder.
            await this.Exec("LoadIssuer", "");
            var accountId = Guid.NewGuid();
            await this.Exec("SetIbanAccount", $",\"Account\":{{\"Type\":\"Iban\",\"Identification\":\"{accountId}\",\"Title\":\"Main\",\"Iban\":\"{Iban}\",\"Currency\":\"CHF\",\"OwnerName\":\"Acme SA\","
                + "\"OwnerAddress\":{\"StreetName\":\"Rue Haute\",\"BuildingNumber\":\"1\",\"Postcode\":\"1000\",\"TownName\":\"Lausanne\",\"Country\":\"CH\"}}");
            return accountId;
        }

        /// <summary>
        /// Each fields string here is empty or a JSON fragment starting with a comma; this
        /// instance's issuer and folder keep the test's jobs apart from other tests.
        /// </summary>
        private Task<List<JObject>> Exec(string type, string fields) => Shell.Value.Exec(type, fields, this.issuer, this.dataPath, $"{this.dataPath}/acme.crb");

        private Task<List<JObject>> View(string table) => Shell.Value.View(table, this.issuer, this.dataPath);

        /// <summary>
        /// Starts the shell with its bank-info addresses set to the pay server's stand-in, which finds the test IBAN's bank.
        /// </summary>
        private static ShellHost Start()
        {
            // The banks file is read from the test output folder.
            var pay = new PayServer.Server(0, Path.Combine(AppContext.BaseDirectory, "banks.json"));
            pay.Start();
            // The URL is read after Start and set before the host is built.
            ShellHost.UsePayServer(pay.Url);
            return new ShellHost();
        }
    }
}
