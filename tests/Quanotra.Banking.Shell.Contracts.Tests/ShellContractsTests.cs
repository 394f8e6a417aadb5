/*
 * Runs the shell's contract, login, transmission and synchronisation commands against local EBICS,
 * e-finance, CLX and pay servers whose files live under one temporary Banks folder. The servers
 * and the shell host are static. The host is built lazily by Start on first use, after the bank
 * addresses in banks.json are rewritten to the servers' URLs. Each test calls LoadWithAccount to
 * get a fresh issuer with one IBAN account, then creates a contract, logs in and links the
 * contract through LinkAccount. It then fills a server's download folders or reads its upload
 * folder to check what Synchronize and TransmitOrder exchanged. Exec keeps the last command's
 * responses in Responses, which Event searches.
 */
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Quanotra.Banking.Shell.Tests;
using Xunit;

namespace Quanotra.Banking.Shell.Contracts.Tests
{
    /// <summary>
    /// The shell's contract, login, download and transmission jobs, sent as JSON to its exec route as the
    /// front end sends them, against the EBICS, e-finance and CLX stand-ins. Banking.config (the settings
    /// file) points the pay server's bank lookup at the PayServer stand-in, whose banks file names the bank
    /// stand-ins' addresses.
    /// The server is a process-wide singleton started once.
    /// </summary>
    public sealed class ShellContractsTests
    {
        private const string Iban = "CH9300762011623852957";
        private static readonly string Banks = Directory.CreateTempSubdirectory("banks").FullName;
        /// <summary>
        /// Port 0 lets each server choose its own port. The EBICS server knows host TESTHOST and
        /// one partner/user pair, which the contract must use.
        /// </summary>
        private static readonly EbicsBankServer.BankServer Ebics = new EbicsBankServer.BankServer(0, "TESTHOST", Path.Combine(Banks, "ebics"), new[] { ("PARTNER1", "USER1") });
        private static readonly ClxServer.Server Clx = new ClxServer.Server(0, Path.Combine(Banks, "clx"), ("jo", "pass"), ("client", "secret"));
        private static readonly PayServer.Server Pay = new PayServer.Server(0, Path.Combine(Banks, "banks.json"));
        /// <summary>
        /// Static fields initialize in text order, and EFinance is declared after this Lazy.
        /// Deferring Start to the first Value keeps it from reading EFinance too early, and it runs
        /// once for the whole process.
        /// </summary>
        private static readonly Lazy<ShellHost> Shell = new Lazy<ShellHost>(Start);
        private static readonly EFinanceServer.Server EFinance = new EFinanceServer.Server(0, Path.Combine(Banks, "efinance"), new[] { new EFinanceServer.EFinanceUser("123456", "jo", "pass", "card-key") });
        /// <summary>
        /// Set by LoadWithAccount and sent with every command; a later LoadWithAccount moves all
        /// following commands to a new issuer.
        /// </summary>
        private string issuer;
        private string dataPath;

        /// <summary>
        /// The responses to the last command, its Completed or Error last.
        /// </summary>
        private List<JObject> Responses = new List<JObject>();

        [Fact]
        public async Task EbicsContractIsCreatedActivatedExportedAndImported()
        {
            var (accountId, bankId) = await this.LoadWithAccount();
            var contractId = Guid.NewGuid();
            await this.Exec("CreateEbicsContract", $",\"ContractId\":\"{contractId}\",\"BankId\":\"{bankId}\",\"Platform\":\"Production\",\"UserId\":\"USER1\",\"PartnerId\":\"PARTNER1\","
                + "\"Password\":\"secret\",\"SavePassword\":false,\"UserName\":\"Jo Test\",\"UserEmail\":\"jo@example.ch\",\"UserCountry\":\"CH\",\"UserOrganization\":\"Acme\"");
            // A wrong password completes with a Warning event coded IncorrectPassword, not with an
            // Error response.
            await this.Exec("EbicsLogin", $",\"ContractId\":\"{contractId}\",\"Password\":\"wrong\"");
            Assert.Equal("IncorrectPassword", (string)this.Event("Warning")["Code"]);
            await this.Exec("EbicsLogin", $",\"ContractId\":\"{contractId}\",\"Password\":\"secret\"");
            await this.Exec("CheckContractActivation", $",\"ContractId\":\"{contractId}\"");
            await this.LinkAccount(contractId);
            await this.TransmitOrder(accountId);
            // The transmitted order lands as a single pain.001 file in the server's XE2 upload
            // folder.
            var pain001 = Assert.Single(Directory.GetFiles(Path.Combine(Banks, "ebics", "upload", "XE2")));
            // A status report for that order goes into the Z01 download folder; StatusReport
            // builds it from the first child of the pain.001's root.
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(Banks, "ebics", "download", "Z01")).FullName, "pain002.xml"), ClxServer.Server.StatusReport(XDocument.Load(pain001).Root.Elements().First()));
            await this.Exec("SetSetting", ",\"Name\":\"Reconciliation.Enabled\",\"Value\":\"true\"");
            // The statement comes zipped, as banks send camt; the status report comes as it is.
            using (var zip = new ZipArchive(File.Create(Path.Combine(Directory.CreateDirectory(Path.Combine(Banks, "ebics", "download", "Z53")).FullName, "camt053.zip")), ZipArchiveMode.Create))
            using (var entry = new StreamWriter(zip.CreateEntry("camt053.xml").Open()))
            {
                entry.Write(Camt053("EBICS-1"));
            }
            // Downloads the waiting files. The import summary counts two imported statements, and
            // the report marks the payment Accepted.
            await this.Exec("Synchronize", $",\"Online\":true,\"FromContractId\":\"{contractId}\"");
            Assert.Equal(2, (int)this.Event("ImportSummary")["ImportedStatementsNo"]);
            Assert.Equal("Accepted", (string)Assert.Single(await this.View("TransmittedPayments"))["Status"]);
            await this.Exec("CheckAllContractsActivation", ",\"Logout\":true");
            await this.Exec("ModifyEbicsContract", $",\"ContractId\":\"{contractId}\",\"UseBankSigningService\":false");

            // The export event carries the archive as base64 content, which must contain
            // letters.json.
            await this.Exec("ExportEbicsUser", $",\"ContractId\":\"{contractId}\"");
            var export = this.Event("EbicsExport");
            using (var archive = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)export["Archive"]["Content"]))))
            {
                Assert.Contains(archive.Entries, e => e.Name == "letters.json");
            }
            await this.Exec("ExportEbicsUsers", ",\"MainBankCode\":\"762\"");

            // A new issuer and data path, so the import below brings the exported user into a
            // store that never had it.
            await this.LoadWithAccount();
            // The archive object is sent back as exported, in compact JSON.
            await this.Exec("ImportEbicsUser", $",\"MainBankCode\":\"762\",\"UserId\":\"USER1\",\"PartnerId\":\"PARTNER1\",\"HostId\":\"TESTHOST\",\"Platform\":\"Production\","
                + $"\"Archive\":{export["Archive"].ToString(Newtonsoft.Json.Formatting.None)}");
        }

        [Fact]
        public async Task EFinanceContractLogsInByEachMethodAndIsRemoved()
        {
            var (accountId, bankId) = await this.LoadWithAccount();
            var contractId = await this.EFinanceLogin(accountId, bankId);
            // With expectError the command may end in an Error response, which Exec returns; its
            // code names the refused user.
            var refused = await this.Exec("EFinancePostFinanceIdLogin", $",\"ContractId\":\"{contractId}\",\"Password\":\"wrong\"", expectError: true);
            Assert.Equal("TransmissionEFinanceUnauthorizedUser", (string)refused["Code"]);
            await this.TransmitOrder(accountId);
            // The order reaches the e-finance upload folder, where the status part of this test
            // finds it later.
            Assert.Single(Directory.GetFiles(Path.Combine(Banks, "efinance", "upload")));
            await this.Exec("Logout", $",\"ContractId\":\"{contractId}\"");

            await this.Exec("ModifyEFinanceContract", $",\"ContractId\":\"{contractId}\",\"LoginMethod\":\"MobileId\"");
            await this.Exec("EFinanceMobileIdLogin", $",\"ContractId\":\"{contractId}\",\"Password\":\"pass\"");
            var mobile = this.Event("MobileSession");
            await this.Exec("EFinanceMobileIdSessionLogin", $",\"ContractId\":\"{contractId}\",\"Session\":{mobile["Session"].ToString(Newtonsoft.Json.Formatting.None)}");

            await this.Exec("ModifyEFinanceContract", $",\"ContractId\":\"{contractId}\",\"LoginMethod\":\"PostFinanceApp\"");
            await this.Exec("EFinancePostFinanceAppLogin", $",\"ContractId\":\"{contractId}\",\"Password\":\"pass\"");
            var app = this.Event("PostFinanceAppSession");
            await this.Exec("EFinancePostFinanceAppSessionLogin", $",\"ContractId\":\"{contractId}\",\"Session\":{app["Session"].ToString(Newtonsoft.Json.Formatting.None)}");

            await this.Exec("RemoveContractPassword", $",\"ContractId\":\"{contractId}\"");
            await this.Exec("RemoveTransmissionContract", $",\"ContractId\":\"{contractId}\",\"ForceRemoveFromSystem\":true");

            // The older PostFinance commands: the same contract and logins under their first names, three times in a row.
            var older = Guid.Empty;
            for (var run = 0; run < 3; run++)
            {
                older = Guid.NewGuid();
                await this.Exec("CreatePostFinanceContract", $",\"ContractId\":\"{older}\",\"BankId\":\"{bankId}\",\"EFinanceNumber\":\"123456\",\"UserId\":\"jo\",\"IsMobile\":false");
                await this.Exec("LoginPostFinance", $",\"ContractId\":\"{older}\",\"Password\":\"pass\"");
                var challenge = this.Event("PostFinanceChallenge");
                // The server computes the passcode from the card key and the challenge text, as a
                // card reader would, and the Challenge object is sent back as received.
                await this.Exec("LoginPostFinancePasscode", $",\"ContractId\":\"{older}\",\"Challenge\":{challenge["Challenge"].ToString(Newtonsoft.Json.Formatting.None)},"
                    + $"\"Passcode\":\"{EFinanceServer.Server.Passcode("card-key", (string)challenge["Challenge"]["Challenge"])}\"");
                // No event among the responses means the login asked for no further step.
                Assert.DoesNotContain(this.Responses, r => r["Event"] != null);
                await this.Exec("MobileLoginPostFinance", $",\"ContractId\":\"{older}\",\"Password\":\"pass\"");
                await this.Exec("MobileSessionPostFinance", $",\"ContractId\":\"{older}\",\"Session\":{this.Event("MobileSession")["Session"].ToString(Newtonsoft.Json.Formatting.None)}");
                Assert.DoesNotContain(this.Responses, r => r["Event"] != null);
            }

            // Through its session: the order's status report, then its debit notification and a BVR.
            await this.LinkAccount(older, "DownloadNotifications", "DownloadBvrs");
            // The order transmitted earlier in this test is the single file in the e-finance
            // upload folder.
            var pain001 = XDocument.Load(Assert.Single(Directory.GetFiles(Path.Combine(Banks, "efinance", "upload")))).Root.Elements().First();
            var status = Directory.CreateDirectory(Path.Combine(Banks, "efinance", "download", "status")).FullName;
            File.WriteAllBytes(Path.Combine(status, "pain002.xml"), ClxServer.Server.StatusReport(pain001));
            // With only the status report waiting, the payment becomes Accepted.
            await this.Exec("Synchronize", $",\"Online\":true,\"FromContractId\":\"{older}\"");
            Assert.Equal("Accepted", (string)Assert.Single(await this.View("TransmittedPayments"))["Status"]);
            // A debit notification quoting the order's message, payment-information and end-to-end
            // ids then moves the payment to Executed.
            File.WriteAllText(Path.Combine(status, "camt054.xml"), Camt054(pain001));
            // One BVR record file is also waiting, and after synchronising it shows as one pending
            // BVR.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Banks, "efinance", "download", "bvr")).FullName, "bvr.v11"),
                "002010001628210000000003139471430009017000001255000000000002612102612102612100000000000000000000000000\r\n");
            await this.Exec("Synchronize", $",\"Online\":true,\"FromContractId\":\"{older}\"");
            Assert.Equal("Executed", (string)Assert.Single(await this.View("TransmittedPayments"))["Status"]);
            Assert.Single(await this.View("PendingBvrs"));
        }

        [Fact]
        public async Task TransmittedOrderIsUploadedAndItsStatusReportDownloaded()
        {
            var (accountId, bankId) = await this.LoadWithAccount();
            var contractId = await this.ClxLogin(bankId);
            // The activation check only concerns EBICS contracts; a CLX contract passes through.
            await this.Exec("CheckContractActivation", $",\"ContractId\":\"{contractId}\"");
            await this.Exec("ModifyClxContract", $",\"ContractId\":\"{contractId}\",\"Desactivated\":false");
            await this.LinkAccount(contractId);
            await this.Exec("SetSetting", ",\"Name\":\"Reconciliation.Enabled\",\"Value\":\"true\"");
            // The CLX server serves statements from a folder per IBAN and file type.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Banks, "clx", "accounts", Iban, "CAMT053")).FullName, "camt053.xml"), Camt053("CLX-1"));
            await this.TransmitOrder(accountId);
            // One Synchronize uploads the order, downloads its status report and the statement,
            // then logs out.
            await this.Exec("Synchronize", $",\"Online\":true,\"FromContractId\":\"{contractId}\",\"Logout\":true");
            Assert.Single(Directory.GetFiles(Path.Combine(Banks, "clx", "upload")));
            // The status report's downloaded file name starts with PAIN002_.
            Assert.Contains(this.Event("ImportSummary")["DownloadedFiles"], f => ((string)f).StartsWith("PAIN002_"));
            Assert.Equal("Accepted", (string)Assert.Single(await this.View("TransmittedPayments"))["Status"]);
            // The statement's two entries become pending transactions.
            Assert.Equal(2, (await this.View("PendingTransactions")).Count);
        }

        /// <summary>
        /// Creates a payment and its order, and transmits it through the account's upload contract.
        /// </summary>
        private async Task TransmitOrder(Guid accountId)
        {
            // One payment P1 of 12.50 CHF from the account, due on 2030-01-10; the debit
            // notification quotes the same amount and date.
            await this.Exec("CreatePayments", $",\"Payments\":[{{\"Identification\":\"P1\",\"IbanAccountId\":\"{accountId}\",\"Amount\":12.50,\"Currency\":\"CHF\",\"RequestedExecutionDate\":\"2030-01-10\","
                + "\"RemittanceInformation\":{\"Communication\":\"Invoice P1\"},\"Creditor\":{\"Name\":\"Bob Meier\",\"Address\":{\"StreetName\":\"Hauptstrasse\",\"BuildingNumber\":\"2\",\"Postcode\":\"3000\",\"TownName\":\"Bern\",\"Country\":\"CH\"},"
                + "\"Account\":{\"Iban\":\"CH5604835012345678009\"},\"FinancialInstitution\":{\"Name\":\"PostFinance\",\"Bic\":\"POFICHBEXXX\"}}}]");
            var orderId = Guid.NewGuid();
            // The order is created empty, P1 is added by its identification, then the order is
            // transmitted.
            await this.Exec("CreateOrder", $",\"OrderId\":\"{orderId}\",\"IbanAccountId\":\"{accountId}\",\"Title\":\"Rent\"");
            await this.Exec("AddPayments", $",\"PaymentsIdentifications\":[\"P1\"],\"OrderId\":\"{orderId}\"");
            await this.Exec("TransmitPaymentOrders", $",\"OrdersIds\":[\"{orderId}\"]");
            Assert.Single(await this.View("TransmittedOrders"));
        }

        private async Task<Guid> ClxLogin(Guid bankId)
        {
            var contractId = Guid.NewGuid();
            await this.Exec("CreateClxContract", $",\"ContractId\":\"{contractId}\",\"BankId\":\"{bankId}\",\"ContractNumber\":\"C-1\",\"Platform\":\"Production\"");
            await this.Exec("ClxLogin", $",\"ContractId\":\"{contractId}\"");
            // The login returns a sign-in URL instead of finishing. The test posts the credentials
            // the CLX server was created with, and EnsureSuccessStatusCode throws if the sign-in
            // fails.
            var address = (string)this.Event("Url")["Url"];
            var signIn = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "jo" }, { "password", "pass" } });
            (await ShellHost.Client.PostAsync(address, signIn)).EnsureSuccessStatusCode();
            // Once signed in, the session login completes the contract's login and saves the
            // session.
            await this.Exec("ClxSessionLogin", $",\"ContractId\":\"{contractId}\",\"SaveSession\":true");
            Assert.DoesNotContain(this.Responses, r => r["Event"] != null);
            return contractId;
        }

        [Fact]
        public async Task SynchronizeDownloadsStatementsOnlineAndReadsGivenFiles()
        {
            var (accountId, bankId) = await this.LoadWithAccount();
            var contractId = await this.EFinanceLogin(accountId, bankId);
            await this.Exec("SetSetting", ",\"Name\":\"Reconciliation.Enabled\",\"Value\":\"true\"");
            var statements = Directory.CreateDirectory(Path.Combine(Banks, "efinance", "download", "statement")).FullName;
            File.WriteAllText(Path.Combine(statements, "camt053.xml"), Camt053("STMT-1"));
            await this.Exec("Synchronize", $",\"Online\":true,\"FromContractId\":\"{contractId}\"");
            // The amounts are sorted descending, so the view's row order doesn't matter: 250.50,
            // then 20.00.
            Assert.Equal(new[] { 250.50m, 20.00m }, (await this.View("PendingTransactions")).Select(t => (decimal)t["Amount"]).Order().Reverse());
            // The downloaded statement ends up in the server's sent subfolder.
            Assert.True(File.Exists(Path.Combine(statements, "sent", "camt053.xml")));

            // A second statement with its own ids (STMT-2, entries STMT-2-1 and STMT-2-2), given
            // offline as a file, adds two pending transactions for four in all.
            var file = Convert.ToBase64String(Encoding.UTF8.GetBytes(Camt053("STMT-2")));
            await this.Exec("Synchronize", $",\"Online\":false,\"Files\":[{{\"FileName\":\"stmt2.xml\",\"Content\":\"{file}\"}}]");
            Assert.Equal(4, (await this.View("PendingTransactions")).Count);
        }

        /// <summary>
        /// Creates a contract with PostFinanceId login, answers the passcode challenge from the
        /// card key, and links the contract to the account.
        /// </summary>
        private async Task<Guid> EFinanceLogin(Guid accountId, Guid bankId)
        {
            var contractId = Guid.NewGuid();
            await this.Exec("CreateEFinanceContract", $",\"ContractId\":\"{contractId}\",\"BankId\":\"{bankId}\",\"LoginMethod\":\"PostFinanceId\",\"EFinanceNumber\":\"123456\",\"UserId\":\"jo\"");
            await this.Exec("EFinancePostFinanceIdLogin", $",\"ContractId\":\"{contractId}\",\"Password\":\"pass\"");
            var challenge = this.Event("PostFinanceChallenge");
            await this.Exec("EFinancePostFinanceIdPasscodeLogin", $",\"ContractId\":\"{contractId}\",\"Challenge\":{challenge["Challenge"].ToString(Newtonsoft.Json.Formatting.None)},"
                + $"\"Passcode\":\"{EFinanceServer.Server.Passcode("card-key", (string)challenge["Challenge"]["Challenge"])}\"");
            await this.LinkAccount(contractId);
            return contractId;
        }

        /// <summary>
        /// The id becomes the message id, the statement id and the entries' references id-1 and
        /// id-2, so statements built with different ids share no reference. The balances go from
        /// 1000.00 to 1230.50 through +250.50 and -20.00.
        /// </summary>
        private static string Camt053(string id)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:camt.053.001.04\"><BkToCstmrStmt>"
                + $"<GrpHdr><MsgId>{id}</MsgId><CreDtTm>2024-03-01T06:00:00</CreDtTm></GrpHdr><Stmt><Id>{id}</Id><ElctrncSeqNb>7</ElctrncSeqNb><CreDtTm>2024-03-01T06:00:00</CreDtTm>"
                + $"<Acct><Id><IBAN>{Iban}</IBAN></Id><Ccy>CHF</Ccy></Acct>"
                + "<Bal><Tp><CdOrPrtry><Cd>OPBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1000.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-01</Dt></Dt></Bal>"
                + "<Bal><Tp><CdOrPrtry><Cd>CLBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1230.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-29</Dt></Dt></Bal>"
                + $"<Ntry><Amt Ccy=\"CHF\">250.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2024-02-10</Dt></BookgDt><AcctSvcrRef>{id}-1</AcctSvcrRef>"
                + "<BkTxCd><Domn><Cd>PMNT</Cd><Fmly><Cd>RCDT</Cd><SubFmlyCd>DMCT</SubFmlyCd></Fmly></Domn></BkTxCd></Ntry>"
                + $"<Ntry><Amt Ccy=\"CHF\">20.00</Amt><CdtDbtInd>DBIT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2024-02-29</Dt></BookgDt><AcctSvcrRef>{id}-2</AcctSvcrRef>"
                + "<BkTxCd><Domn><Cd>ACMT</Cd><Fmly><Cd>MDOP</Cd><SubFmlyCd>CHRG</SubFmlyCd></Fmly></Domn></BkTxCd></Ntry></Stmt></BkToCstmrStmt></Document>";
        }

        /// <summary>
        /// A camt.054 debit notification of the pain.001's payment.
        /// </summary>
        private static string Camt054(XElement pain001)
        {
            // Finds the first element with the given local name below the pain.001 element,
            // whatever its namespace; First throws if there is none.
            string Ref(string name) => pain001.Descendants().First(e => e.Name.LocalName == name).Value;
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:camt.054.001.04\"><BkToCstmrDbtCdtNtfctn>"
                + "<GrpHdr><MsgId>NTF-1</MsgId><CreDtTm>2030-01-10T06:00:00</CreDtTm></GrpHdr><Ntfctn><Id>NTF-1</Id><CreDtTm>2030-01-10T06:00:00</CreDtTm>"
                + $"<Acct><Id><IBAN>{Iban}</IBAN></Id></Acct><Ntry><Amt Ccy=\"CHF\">12.50</Amt><CdtDbtInd>DBIT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2030-01-10</Dt></BookgDt>"
                + "<BkTxCd><Domn><Cd>PMNT</Cd><Fmly><Cd>ICDT</Cd><SubFmlyCd>DMCT</SubFmlyCd></Fmly></Domn></BkTxCd>"
                + $"<NtryDtls><Btch><MsgId>{Ref("MsgId")}</MsgId><PmtInfId>{Ref("PmtInfId")}</PmtInfId></Btch><TxDtls><Refs><EndToEndId>{Ref("EndToEndId")}</EndToEndId></Refs>"
                + "<Amt Ccy=\"CHF\">12.50</Amt><CdtDbtInd>DBIT</CdtDbtInd></TxDtls></NtryDtls></Ntry></Ntfctn></BkToCstmrDbtCdtNtfctn></Document>";
        }

        /// <summary>
        /// Looks for exactly one event of the type among the last command's responses. Single
        /// throws on none or several, and the null check skips responses without an Event.
        /// </summary>
        private JToken Event(string type)
        {
            return this.Responses.Select(r => r["Event"]).Single(e => (string)e?["Type"] == type);
        }

        /// <summary>
        /// Each call starts a new issuer in a new temporary data folder, loads it and adds the IBAN
        /// account with the owner's address; the bank id comes from the view's first account row.
        /// </summary>
        private async Task<(Guid Account, Guid Bank)> LoadWithAccount()
        {
            this.issuer = "Acme" + Guid.NewGuid().ToString("N");
            this.dataPath = Directory.CreateTempSubdirectory().FullName;
            await this.Exec("LoadIssuer", "");
            var accountId = Guid.NewGuid();
            await this.Exec("SetIbanAccount", $",\"Account\":{{\"Type\":\"Iban\",\"Identification\":\"{accountId}\",\"Title\":\"Main\",\"Iban\":\"{Iban}\",\"Currency\":\"CHF\",\"OwnerName\":\"Acme SA\","
                + "\"OwnerAddress\":{\"StreetName\":\"Rue Haute\",\"BuildingNumber\":\"1\",\"Postcode\":\"1000\",\"TownName\":\"Lausanne\",\"Country\":\"CH\"}}");
            return (accountId, (Guid)(await this.View("IbanAccounts"))[0]["BankId"]);
        }

        /// <summary>
        /// Sets the contract that serves each transmission of the account, sent back as the view gives it.
        /// </summary>
        private async Task LinkAccount(Guid contractId, params string[] more)
        {
            // The view's account row is sent back whole without its _id, followed by one contract
            // field per transmission. For example, passing "DownloadBvrs" appends
            // ,"DownloadBvrsContractId":"<id>".
            var account = (await this.View("IbanAccounts"))[0];
            account.Remove("_id");
            var contracts = string.Concat(new[] { "UploadPayments", "DownloadStatusReports", "DownloadStatements" }.Concat(more).Select(c => $",\"{c}ContractId\":\"{contractId}\""));
            await this.Exec("SetIbanAccount", $",\"Account\":{account.ToString(Newtonsoft.Json.Formatting.None)}{contracts}");
        }

        /// <summary>
        /// Sends a command and returns its last response: Completed or Error.
        /// </summary>
        private async Task<JObject> Exec(string type, string fields, bool expectError = false)
        {
            // The file path is acme.crb in the data path, and the responses replace those of the
            // previous command.
            this.Responses = await Shell.Value.Exec(type, fields, this.issuer, this.dataPath, $"{this.dataPath}/acme.crb", expectError);
            return this.Responses.Last();
        }

        private Task<List<JObject>> View(string table) => Shell.Value.View(table, this.issuer, this.dataPath);

        private static ShellHost Start()
        {
            // Replaces the default local addresses in banks.json with the EBICS and CLX servers'
            // actual URLs and writes the result where the pay server reads its banks.
            var banks = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "banks.json")).Replace("http://127.0.0.1:8095/ebics/", Ebics.Url).Replace("http://127.0.0.1:8097", Clx.Url);
            File.WriteAllText(Path.Combine(Banks, "banks.json"), banks);
            // The pay server's URL is registered and the e-finance URL set in the environment,
            // both before the host is created.
            Pay.Start();
            ShellHost.UsePayServer(Pay.Url);
            Ebics.Start();
            EFinance.Start();
            Clx.Start();
            Environment.SetEnvironmentVariable("QUANOTRA_EFINANCE_URL", EFinance.Url);
            return new ShellHost();
        }
    }
}
