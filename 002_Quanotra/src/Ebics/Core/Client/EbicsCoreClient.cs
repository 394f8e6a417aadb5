using System;
using System.IO;
using System.Security.Cryptography;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Certificates;
using Quanotra.Ebics.Core.Client;
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.Core.Letters;
// The EBICS protocol flow, compiled into 002 for H004 (EBICS 2.5) and into 052, with H003
// defined, for H003 (EBICS 2.4).
#if H003
namespace Quanotra.Ebics.V24.Core.Client
{
    using Quanotra.Ebics.V24.Core.Xml;
    using Letters = Quanotra.Ebics.Core.Client.Letters;
#else
namespace Quanotra.Ebics.Core.Client
{
    using Quanotra.Ebics.Core.Xml;
#endif

    /// <summary>
    /// Key management (INI, HIA, HPB), downloads with receipt and uploads against the bank of a
    /// session; every bank answer other than OK throws an EbicsException.
    /// </summary>
    public static class EbicsCoreClient
    {
        public static BankParams CreateBank(string hostId, string url, string name, bool useCertificate)
        {
            return new EbicsBank(hostId, url, name, useCertificate).Export();
        }

        public static PartnerParams CreatePartner(string partnerId, string hostId)
        {
            return new EbicsPartner(partnerId, hostId).Export();
        }

        public static UserParams CreateUser(string userId, string partnerId, string name, string email, string country, string organization)
        {
            return new EbicsUser(userId, partnerId, name, email, country, organization, null).Export();
        }

        public static BankKeys ExportBankKeys(IEbicsCoreSession session)
        {
            return new BankKeys(session.Bank.HostId, ToKeyData(session.Bank.E002Key), ToKeyData(session.Bank.X002Key));
        }

        /// <summary>
        /// Makes the user's three key pairs and returns them as a password-protected PKCS#12 store.
        /// </summary>
        public static byte[] GenerateKeyStore(EbicsCoreSession session)
        {
            session.User.CreateUserCertificates();
            return session.User.ExportKeyStore();
        }

        public static Letters CreateLetters(IEbicsCoreSession session, LetterType type)
        {
            var manager = session.Configuration.LetterManager;
            return new Letters(Render(manager.CreateA005Letter(session, type)), Render(manager.CreateE002Letter(session, type)), Render(manager.CreateX002Letter(session, type)));
        }

        /// <summary>
        /// True when the password opens the key store.
        /// </summary>
        public static bool ValidatePassword(byte[] keyStore, string password)
        {
            try
            {
                new KeyStoreManager().Load(keyStore, password.ToCharArray());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void SendINIRequest(EbicsCoreSession session)
        {
            var request = new INIRequestElement(session, null);
            request.Build();
            CheckKeyManagementResponse(session, request, "INIResponse");
        }

        public static void SendHIARequest(EbicsCoreSession session)
        {
            var request = new HIARequestElement(session, null);
            request.Build();
            CheckKeyManagementResponse(session, request, "HIAResponse");
        }

        /// <summary>
        /// Downloads the bank's E002 and X002 keys, decrypted with the user's E002 key, and sets
        /// them with their digests on the session's bank.
        /// </summary>
        public static HPBResult SendHPBRequest(EbicsCoreSession session)
        {
            var request = new HPBRequestElement(session);
            request.Build();
            var response = CheckKeyManagementResponse(session, request, "HPBResponse");

            var orderData = Compression.Unzip(session.User.Decrypt(response.OrderData, response.TransactionKey));
            var keys = new HPBResponseOrderDataElement(session, new ContentFactory(orderData));
            keys.Build();

            var e002Key = new RSAParameters { Modulus = keys.BankE002PublicKeyModulus, Exponent = keys.BankE002PublicKeyExponent };
            var x002Key = new RSAParameters { Modulus = keys.BankX002PublicKeyModulus, Exponent = keys.BankX002PublicKeyExponent };
            session.Bank.SetBankKeys(e002Key, x002Key);
            session.Bank.SetDigests(KeyUtil.GetKeyDigest(e002Key, true), KeyUtil.GetKeyDigest(x002Key, true));

            return new HPBResult(ExportBankKeys(session), session.User.ExportKeyStore());
        }

        /// <summary>
        /// SPR: a signed upload of a single space, which makes the bank suspend the subscriber.
        /// </summary>
        public static void RevokeSubscriber(EbicsCoreSession session)
        {
            SendFile(session, OrderType.SPR, new byte[] { 0x20 }, OrderAttribute.UZHNN);
        }

        public static void SendFile(EbicsCoreSession session, OrderType orderType, byte[] content, OrderAttribute orderAttribute)
        {
            var initializer = new UploadInitializationRequestElement(session, orderType, orderAttribute, content);
            initializer.Build();
            var response = new InitializationResponseElement(session, Send(session, initializer), orderType, DefaultEbicsRootElement.GenerateName(orderType));
            response.Build();

            var state = new TransferState(initializer.Segments.Count);
            while (state.HasNext())
            {
                int segmentNumber = state.Next();
                var transfer = new UploadTransferRequestElement(session, orderType, segmentNumber, state.IsLastSegment, response.TransactionId, initializer.Segments[segmentNumber - 1]);
                transfer.Build();
                new TransferResponseElement(session, orderType, Send(session, transfer), DefaultEbicsRootElement.GenerateName(orderType)).Build();
            }
        }

        /// <summary>
        /// Downloads and confirms with a receipt.
        /// </summary>
        public static byte[] FetchFile(EbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest)
        {
            var result = FetchFileSafe(session, orderType, start, end, isTest);
            AckFile(session, orderType, result.Item2);
            return result.Item1;
        }

        /// <summary>
        /// Downloads every segment and returns the decrypted, uncompressed data with the
        /// transaction id that AckFile confirms; without a receipt the bank serves it again.
        /// </summary>
        public static Tuple<byte[], byte[]> FetchFileSafe(EbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest)
        {
            session.AddSessionParam("TEST", isTest.ToString());
            var initializer = new DownloadInitializationRequestElement(session, orderType, start, end);
            initializer.Build();
            var response = new DownloadInitializationResponseElement(session, Send(session, initializer), orderType, DefaultEbicsRootElement.GenerateName(orderType));
            response.Build();

            var orderData = new MemoryStream();
            orderData.Write(response.OrderData, 0, response.OrderData.Length);
            var state = new TransferState(response.NumSegments, response.SegmentNumber);
            while (state.HasNext())
            {
                int segmentNumber = state.Next();
                var transfer = new DownloadTransferRequestElement(session, orderType, segmentNumber, state.IsLastSegment, response.TransactionId);
                transfer.Build();
                var segment = new DownloadTransferResponseElement(session, orderType, Send(session, transfer), DefaultEbicsRootElement.GenerateName(orderType));
                segment.Build();
                orderData.Write(segment.OrderData, 0, segment.OrderData.Length);
            }

            var content = Compression.Unzip(session.User.Decrypt(orderData.ToArray(), response.TransactionKey));
            return Tuple.Create(content, response.TransactionId);
        }

        public static void AckFile(EbicsCoreSession session, OrderType orderType, byte[] transactionId)
        {
            var receipt = new ReceiptRequestElement(session, transactionId, 0);
            receipt.Build();
            new ReceiptResponseElement(session, orderType, Send(session, receipt), DefaultEbicsRootElement.GenerateName(orderType)).Build();
        }

        private static KeyManagementResponseElement CheckKeyManagementResponse(EbicsCoreSession session, DefaultEbicsRootElement request, string name)
        {
            var response = new KeyManagementResponseElement(session, Send(session, request), name);
            response.Build();
            response.Report();
            return response;
        }

        private static IContentFactory Send(EbicsCoreSession session, DefaultEbicsRootElement request)
        {
            request.Validate();
            request.Trace();
            var sender = new HttpRequestSender(session, request);
            sender.Send().GetAwaiter().GetResult();
            return sender.ResponseBody;
        }

        private static byte[] Render(IInitLetter letter)
        {
            var output = new MemoryStream();
            letter.WriteTo(output);
            return output.ToArray();
        }

        /// <summary>
        /// Public key as a CSP blob, the form KeyUtil.GetPublicKeyFromData reads.
        /// </summary>
        private static byte[] ToKeyData(RSAParameters key)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = key.Modulus, Exponent = key.Exponent });
                return rsa.ExportCspBlob(false);
            }
        }
    }
}
