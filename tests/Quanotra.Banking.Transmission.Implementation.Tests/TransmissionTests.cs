/*
 * Drives the transmission layer end to end against three local servers, one per channel: EBICS key
 * setup with a statement download, e-finance login with a card challenge followed by a download,
 * and clx OAuth login with a payment upload and its status report. The constructor registers the
 * base, storage, model and transmission implementations and builds a config in a temporary folder.
 * That same folder is handed to each server, so the tests place files in it for download and check
 * what is left there after an ack or an upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Clx.Factories;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Storage.Implementation;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Implementation;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using Xunit;

namespace Quanotra.Banking.Transmission.Implementation.Tests
{
    /// <summary>
    /// 053 as the shell's initializers join it, against the EBICS, e-finance and clx stand-ins.
    /// </summary>
    public class TransmissionTests : IDisposable
    {
        /// <summary>
        /// Passed to every server as its root; files written under download here are what the
        /// download calls receive.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("transmission").FullName;
        private readonly IUserConfig config;

        public TransmissionTests()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            TransmissionInterfaceInitializer.Initialize();
            config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: folder, locale: "fr-CH", softwareName: "Quanotra Banking", softwareVersion: "1.0");
        }

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public async Task EbicsKeyInitialisationThenStatementDownload()
        {
            // Port 0 is passed, and the client only uses bank.Url afterwards. The single partner
            // and user pair matches the ids given to CreatePartner and CreateUser below.
            using var bank = new EbicsBankServer.BankServer(0, "TESTHOST", folder, new[] { ("PARTNER1", "USER1") });
            bank.Start();
            var signer = InterfaceProvider.Provide<IEbicsSigner>();
            // Combines the user, partner and bank records with the key store password "secret" and
            // version 2.5; the four trailing arguments are null.
            var session = signer.CreateSession(config,
                signer.CreateUser(config, "USER1", "PARTNER1", "Jo Test", "jo@example.ch", "ch", "Acme", "2.5"),
                signer.CreatePartner(config, "PARTNER1", "TESTHOST", "2.5"),
                signer.CreateBank(config, "TESTHOST", bank.Url, "Test bank", false, "2.5"),
                "secret", "2.5", null, null, null, null);
            // The order follows EBICS initialisation: keys are generated, the letters are printed,
            // INI and HIA send the customer keys, and HPB returns a new session that carries the
            // bank keys ExportBankKeys reads.
            session = signer.GenerateKeyStore(config, session);
            Assert.NotNull(signer.GenerateInitializationLetters(config, session));
            await signer.SendINIRequest(config, session);
            await signer.SendHIARequest(config, session);
            session = await signer.SendHPBRequest(config, session);
            Assert.NotNull(signer.ExportBankKeys(config, session));
            // Confirms that the exported key store opens with the session password.
            Assert.True(signer.IsPasswordCorrect(config, signer.ExportKeyStore(config, session), "secret", "2.5"));

            // The statement placed in download/Z53 is the one packet delivered; after the ack it
            // is found under download/Z53/sent.
            var downloads = Directory.CreateDirectory(Path.Combine(folder, "download", "Z53")).FullName;
            File.WriteAllText(Path.Combine(downloads, "statement.xml"), "<Document>camt.053</Document>");
            var transmitter = InterfaceProvider.Provide<IEbicsTransmitter>();
            // The window runs from seven days before today up to today.
            var packet = Assert.Single(await transmitter.DownloadFiles(config, session, EbicsOrderType.Camt053_Statement, "Z53", DateTime.Today.AddDays(-7), DateTime.Today));
            Assert.Equal("<Document>camt.053</Document>", Encoding.UTF8.GetString(packet.File.Content));
            await transmitter.AckFile(config, session, packet, CancellationToken.None);
            Assert.True(File.Exists(Path.Combine(downloads, "sent", "statement.xml")));
        }

        [Fact]
        public async Task EFinanceLoginDownloadAndRefusals()
        {
            using var server = new EFinanceServer.Server(0, folder, new[] { new EFinanceServer.EFinanceUser("123456", "jo", "pass", "card-key") });
            server.Start();
            // Points e-finance calls at the local server through this environment variable, before
            // any signer call.
            Environment.SetEnvironmentVariable("QUANOTRA_EFINANCE_URL", server.Url);
            var credentials = InterfaceProvider.Provide<ILoginCredentialsFactory>();
            var signer = InterfaceProvider.Provide<IEFinanceSigner>();

            // A wrong password is already refused in phase 1.
            await Assert.ThrowsAsync<EFinanceException>(() => signer.PostFinanceIdLoginPhase1(config, credentials.CreateEFinanceCredentials("123456", "jo", "wrong"), CancellationToken.None));
            var refused = await signer.PostFinanceIdLoginPhase1(config, credentials.CreateEFinanceCredentials("123456", "jo", "pass"), CancellationToken.None);
            // Phase 1 succeeds with the right password, but a passcode that does not answer the
            // challenge makes phase 2 throw LoginException.
            await Assert.ThrowsAsync<LoginException>(() => signer.PostFinanceIdLoginPhase2(config, refused, "00000000", CancellationToken.None));

            var challenge = await signer.PostFinanceIdLoginPhase1(config, credentials.CreateEFinanceCredentials("123456", "jo", "pass"), CancellationToken.None);
            // The valid passcode comes from the server's own Passcode, computed from the user's
            // card key and this challenge. Phase 2 then returns the session used for the
            // transfers.
            var session = await signer.PostFinanceIdLoginPhase2(config, challenge, EFinanceServer.Server.Passcode("card-key", challenge.Challenge), CancellationToken.None);

            var statements = Directory.CreateDirectory(Path.Combine(folder, "download", "statement")).FullName;
            File.WriteAllText(Path.Combine(statements, "camt053.xml"), "<Document>camt.053</Document>");
            var transmitter = InterfaceProvider.Provide<IEFinanceTransmitter>();
            var packet = Assert.Single(await transmitter.DownloadFiles(config, session, FileType.Statement, false));
            Assert.Equal("<Document>camt.053</Document>", Encoding.UTF8.GetString(packet.File.Content));
            await transmitter.AckFile(config, session, packet, CancellationToken.None);
            // Once acknowledged, the statement is no longer offered.
            Assert.Empty(await transmitter.DownloadFiles(config, session, FileType.Statement, false));
            Assert.True(await signer.Logout(config, session, CancellationToken.None));
        }

        [Fact]
        public async Task ClxLoginThenPainUploadGivesItsStatusReport()
        {
            // Takes one user login and one client id and secret pair; the client pair reappears in
            // both login phases and in the transfers.
            using var server = new ClxServer.Server(0, folder, ("jo", "pass"), ("client", "secret"));
            server.Start();
            const string iban = "CH9300762011623852957";
            // Creates the account folder for this IBAN before any upload or download refers to it.
            Directory.CreateDirectory(Path.Combine(folder, "accounts", iban));
            var urls = new Urls(server.Url);
            var versions = InterfaceProvider.Provide<IBankFactory>().CreateCustomVersions("2", "1", "1", "1");
            var signer = InterfaceProvider.Provide<IClxSigner>();

            // Phase 1 returns a listener together with the login page address. The HttpClient
            // below posts the form to that address in place of a browser.
            var (listener, address) = signer.LoginPhase1(config, "C-1", "781", urls, versions, "client", CancellationToken.None);
            using (var browser = new HttpClient())
            {
                var wrong = await browser.PostAsync(address, new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "jo" }, { "password", "wrong" } }));
                // A wrong password is answered with 401; only the second post succeeds.
                Assert.Equal(System.Net.HttpStatusCode.Unauthorized, wrong.StatusCode);
                (await browser.PostAsync(address, new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "jo" }, { "password", "pass" } }))).EnsureSuccessStatusCode();
            }
            // Phase 2 takes the listener from phase 1 along with the client id and secret, and
            // yields a session that carries a refresh token.
            var session = await signer.LoginPhase2(config, urls, versions, listener, "client", "secret", "781", "1.0", CancellationToken.None);
            Assert.NotNull(signer.RefreshTokenFromSession(session));

            // A minimal pain.001 whose message id M1 is what the status report later refers to.
            var pain001 = "<Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:pain.001.001.03\"><CstmrCdtTrfInitn><GrpHdr><MsgId>M1</MsgId></GrpHdr>" +
                          "<PmtInf><PmtInfId>P1</PmtInfId><CdtTrfTxInf><PmtId><EndToEndId>E1</EndToEndId></PmtId><Amt><InstdAmt Ccy=\"CHF\">10.50</InstdAmt></Amt>" +
                          "<CdtrAcct><Id><IBAN>CH5604835012345678009</IBAN></Id></CdtrAcct></CdtTrfTxInf></PmtInf></CstmrCdtTrfInitn></Document>";
            // Access record with a new id and empty maps of dates and report ids.
            var access = InterfaceProvider.Provide<IClxAccessFactory>().Create(Guid.NewGuid(), "client", "C-1", new Dictionary<string, DateTime>(), new Dictionary<string, IEnumerable<Model.Clx.IClxReportId>>());
            var transmitter = InterfaceProvider.Provide<IClxTransmitter>();
            var file = InterfaceProvider.Provide<IFileFactory>().Create("payment.xml", Encoding.UTF8.GetBytes(pain001));
            // Returns a session together with the acceptance flag; the server keeps the upload as
            // exactly one file under upload.
            var (session1, accepted) = await transmitter.UploadPaymentFile(config, session, "C-1", iban, file, access, "client", "secret", "1.0", CancellationToken.None);
            Assert.True(accepted);
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "upload")));

            // After the server expires its access tokens the download still succeeds, and it
            // returns a session object other than session1.
            server.ExpireAccessTokens();
            var (packet, session2) = Assert.Single(await transmitter.DownloadIbansFiles(config, session1, "C-1", ServiceType.DownloadStatusReports, false, "client", "secret", access, "1.0", iban));
            var report = Encoding.UTF8.GetString(packet.File.Content);
            // The report answers message M1 with the ISO 20022 group status ACCP.
            Assert.Contains("<OrgnlMsgId>M1</OrgnlMsgId>", report);
            Assert.Contains("<GrpSts>ACCP</GrpSts>", report);
            Assert.NotSame(session1, session2);
        }

        /// <summary>
        /// Builds every clx endpoint from the local server root and supplies fixed OAuth parameter
        /// names.
        /// </summary>
        private sealed class Urls(string root) : IClxServerUrls
        {
            public string RootUrl => root;
            public string AuthorizeUrl => root + "/oauth/authorize";
            public string TokenUrl => root + "/oauth/token";
            public string CommunicationUrl => root + "/api";
            public string ClientIdParam => "client_id";
            public string RedirectParam => "redirect_uri";
            public string ResponseTypeParam => "response_type";
            public string ScopeParam => "scope";
            public string LoginIdParam => "login_id";
            public string CodeParam => "code";
            public string GrantTypeParam => "grant_type";
            public string AccessTokenParam => "access_token";
            public string RefreshTokenParam => "refresh_token";
            public string LocaleParam => "locale";
            public string ContractNumberParam => "contract_number";
        }
    }
}
