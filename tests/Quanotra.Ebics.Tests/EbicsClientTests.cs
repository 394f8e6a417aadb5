/*
 * Runs the EBICS 2.5 wrapper against a local bank server started for each test in its own temp
 * folder, with the single pair PARTNER1/USER1. Initialise returns a session rebuilt from the
 * generated key store and the HPB bank keys, and every later order uses that session. Downloads
 * read files the test places under download/<order type>, and the receipt moves them into sent.
 * Uploads land under upload/<order type>.
 */
using System;
using System.IO;
using System.Text;
using Quanotra.Ebics;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Interfaces;
using Quanotra.Ebics.Wrappers;
using Xunit;

namespace Quanotra.Ebics.Tests
{
    /// <summary>
    /// The EBICS 2.5 wrapper against the bank stand-in: key initialisation, download with
    /// receipt, upload, and refusals.
    /// </summary>
    public class EbicsClientTests : IDisposable
    {
        /// <summary>
        /// One folder per test instance. The bank server serves from it and Dispose deletes it.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("ebics").FullName;
        private readonly EbicsBankServer.BankServer bank;
        private readonly EbicsClientWrapper client = new EbicsClientWrapper(new Product("Quanotra Banking", "fr-CH"), EbicsTracing.Off);
        private readonly IBank ebicsBank;
        /// <summary>
        /// Set by Initialise; tests that read it must call Initialise first.
        /// </summary>
        private IKeyStore keyStore;

        public EbicsClientTests()
        {
            // Only PARTNER1/USER1 is registered, so any other user id is unknown to the bank.
            this.bank = new EbicsBankServer.BankServer(0, "TESTHOST", this.folder, new[] { ("PARTNER1", "USER1") });
            this.bank.Start();
            this.ebicsBank = this.client.CreateBank("TESTHOST", this.bank.Url, "Test bank", false);
        }

        public void Dispose()
        {
            this.bank.Dispose();
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// INI, HIA and HPB as the signer runs them; the session for later orders is rebuilt from
        /// the stored key store and bank keys.
        /// </summary>
        private EbicsCoreSession Initialise(string userId = "USER1")
        {
            var user = this.client.CreateUser(userId, "PARTNER1", "Jo Test", "jo@example.ch", "ch", "Quanotra");
            var partner = this.client.CreatePartner("PARTNER1", "TESTHOST");
            // Without a key store or bank keys, this first session serves only key generation and
            // the three initialisation orders.
            var session = this.client.CreateSession(user, partner, this.ebicsBank, "secret", null, null);
            this.keyStore = this.client.GenerateKeyStore(session);
            this.client.SendINIRequest(session);
            this.client.SendHIARequest(session);
            var hpb = this.client.SendHPBRequest(session);
            return this.client.CreateSession(user, partner, this.ebicsBank, "secret", this.keyStore, hpb.BankKeys);
        }

        [Fact]
        public void KeyInitialisationGivesTheBankKeys()
        {
            var session = Initialise();

            var keys = this.client.ExportBankKeys(session);
            // The digest length is 64, and the two digests must differ.
            Assert.Equal(64, keys.E002Digest.Length);
            Assert.NotEqual(keys.E002Digest, keys.X002Digest);
            // The password given at session creation opens the generated store.
            Assert.True(this.client.IsPasswordCorrect(this.keyStore.Store, "secret"));
        }

        [Fact]
        public void DownloadReturnsTheBankFileAndTheReceiptConsumesIt()
        {
            var session = Initialise();
            string downloads = Directory.CreateDirectory(Path.Combine(this.folder, "download", "Z53")).FullName;
            File.WriteAllText(Path.Combine(downloads, "statement.xml"), "<Document>camt.053</Document>");

            // Item1 holds the file content, and Item2 is passed to Ack as the receipt.
            var result = this.client.FetchSafe(session, OrderType.Z53, DateTime.Today.AddDays(-7), DateTime.Today);
            Assert.Equal("<Document>camt.053</Document>", Encoding.UTF8.GetString(result.Item1));

            this.client.Ack(session, OrderType.Z53, result.Item2);
            // Ack moved the file into sent, so a second fetch finds nothing and fails with
            // EBICS_NO_DOWNLOAD_DATA_AVAILABLE.
            Assert.True(File.Exists(Path.Combine(downloads, "sent", "statement.xml")));
            var none = Assert.Throws<EbicsException>(() => this.client.Fetch(session, OrderType.Z53, DateTime.Today, DateTime.Today));
            Assert.Equal(ReturnCode.EBICS_NO_DOWNLOAD_DATA_AVAILABLE, none.ReturnCode);
        }

        [Fact]
        public void UploadArrivesIntact()
        {
            var session = Initialise();
            // The CRLF inside checks that the bytes arrive unchanged.
            byte[] payment = Encoding.UTF8.GetBytes("<Document>pain.001\r\n</Document>");

            this.client.Send(session, new OrderType("XE2"), OrderAttribute.OZHNN, payment);

            var uploaded = Directory.GetFiles(Path.Combine(this.folder, "upload", "XE2"));
            // Assert.Single requires exactly one uploaded file, and its bytes must equal the
            // payment.
            Assert.Equal(payment, File.ReadAllBytes(Assert.Single(uploaded)));
        }

        [Fact]
        public void UnknownUserAndWrongPasswordAreRefused()
        {
            // INTRUDER is not registered, so initialising it fails with EBICS_USER_UNKNOWN.
            var refused = Assert.Throws<EbicsException>(() => Initialise("INTRUDER"));
            Assert.Equal(ReturnCode.EBICS_USER_UNKNOWN, refused.ReturnCode);

            // A registered user initialises next, so the password check runs against a real key
            // store.
            Initialise();
            Assert.False(this.client.IsPasswordCorrect(this.keyStore.Store, "wrong"));
        }
    }
}
