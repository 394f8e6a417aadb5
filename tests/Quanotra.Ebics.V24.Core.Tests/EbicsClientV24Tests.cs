/*
 * Runs the EBICS 2.4 wrapper against a local bank server with host HOST24 and the pair
 * PARTNER1/USER1. Each test gets its own temp folder, deleted on Dispose. Initialise runs INI, HIA
 * and HPB and returns a session rebuilt with the key store and bank keys. One test checks that the
 * text letter names the host and the A005 key digest. The other fetches an FDL file placed in the
 * download folder and sends an FUL order into the upload folder.
 */
using System;
using System.IO;
using System.Text;
using Quanotra.Ebics;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Interfaces;
using Quanotra.Ebics.V24.Wrappers;
using Xunit;

namespace Quanotra.Ebics.V24.Core.Tests
{
    /// <summary>
    /// The EBICS 2.4 (H003) wrapper against the bank stand-in.
    /// </summary>
    public class EbicsClientV24Tests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("ebics24").FullName;
        private readonly EbicsBankServer.BankServer bank;
        private readonly EbicsClientWrapper client = new EbicsClientWrapper(new Product("Quanotra Banking", "de-CH"), EbicsTracing.Off);

        public EbicsClientV24Tests()
        {
            this.bank = new EbicsBankServer.BankServer(0, "HOST24", this.folder, new[] { ("PARTNER1", "USER1") });
            this.bank.Start();
        }

        public void Dispose()
        {
            this.bank.Dispose();
            Directory.Delete(this.folder, true);
        }

        private IEbicsCoreSession Initialise()
        {
            // The bank object is made inside Initialise, so each call creates a new one.
            var ebicsBank = this.client.CreateBank("HOST24", this.bank.Url, "Test bank", false);
            var user = this.client.CreateUser("USER1", "PARTNER1", "Jo Test", null, "ch", null);
            var partner = this.client.CreatePartner("PARTNER1", "HOST24");
            var session = this.client.CreateSession(user, partner, ebicsBank, "secret", null, null);
            var keyStore = this.client.GenerateKeyStore(session);
            this.client.SendINIRequest(session);
            this.client.SendHIARequest(session);
            var hpb = this.client.SendHPBRequest(session);
            // Compares the X002 digest in the HPB answer with the one the first session exports.
            Assert.Equal(hpb.BankKeys.X002Digest, this.client.ExportBankKeys(session).X002Digest);
            return this.client.CreateSession(user, partner, ebicsBank, "secret", keyStore, hpb.BankKeys);
        }

        [Fact]
        public void KeyInitialisationLettersNameTheSentKeys()
        {
            var session = Initialise();

            var letters = this.client.GenerateInitializationLetters(session, Quanotra.Ebics.Core.Letters.LetterType.Text);
            string a005 = Encoding.UTF8.GetString(letters.A005Letter);
            Assert.Contains("HOST24", a005);
            // The digest bytes are read as ASCII to match the letter's text.
            Assert.Contains(Encoding.ASCII.GetString(Quanotra.Ebics.Core.Certificates.KeyUtil.GetKeyDigest(session.User.A005PublicKey)), a005);
        }

        [Fact]
        public void DownloadAndUploadReachTheBankFolders()
        {
            var session = Initialise();
            string downloads = Directory.CreateDirectory(Path.Combine(this.folder, "download", "FDL")).FullName;
            File.WriteAllText(Path.Combine(downloads, "report.xml"), "<Document>camt.054</Document>");

            // No separate receipt call follows, yet the file is already in sent once Fetch
            // returns.
            Assert.Equal("<Document>camt.054</Document>", Encoding.UTF8.GetString(this.client.Fetch(session, OrderType.FDL, DateTime.Today, DateTime.Today)));
            Assert.True(File.Exists(Path.Combine(downloads, "sent", "report.xml")));

            byte[] payment = Encoding.UTF8.GetBytes("<Document>pain.001</Document>");
            this.client.Send(session, OrderType.FUL, OrderAttribute.OZHNN, payment);
            // Exactly one file must land in upload/FUL, byte for byte equal to the payment.
            Assert.Equal(payment, File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(this.folder, "upload", "FUL")))));
        }
    }
}
