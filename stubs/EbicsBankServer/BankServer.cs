// Stand-in for a bank's EBICS server: keeps subscriber keys, answers key management, serves and receives files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Quanotra.Ebics.Core.Certificates;
using Quanotra.Ebics.Core.Helpers;
using Stubs;

namespace EbicsBankServer
{
    /// <summary>
    /// One EBICS host on http://127.0.0.1:port/ebics/ for the subscribers it is given. A subscriber
    /// sends its A005 key (INI) and its X002/E002 keys (HIA), fetches the bank keys (HPB), then
    /// signs every request with X002; order data travels AES-encrypted under a key wrapped with
    /// the receiver's E002 key, and uploads carry an A005 signature that is checked.
    /// </summary>
    public sealed class BankServer : IDisposable
    {
        private static readonly XNamespace Ds = "http://www.w3.org/2000/09/xmldsig#";
        private static readonly XNamespace S001 = "http://www.ebics.org/S001";
        private const int SegmentSize = 1024 * 1024;

        private readonly LoopbackHttpServer http;
        private readonly string hostId;
        private readonly string folder;
        private readonly ConcurrentDictionary<string, Subscriber> subscribers;
        private readonly ConcurrentDictionary<string, Transaction> transactions = new ConcurrentDictionary<string, Transaction>();
        /// <summary>
        /// The bank keys are made anew for each instance, and subscriber keys live only in memory.
        /// A real bank keeps both, but here INI, HIA and HPB must run again after every start.
        /// </summary>
        private readonly RSA bankE002 = RSA.Create(2048);
        private readonly RSA bankX002 = RSA.Create(2048);

        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public BankServer(int port, string hostId, string folder, IEnumerable<(string PartnerId, string UserId)> subscribers)
        {
            this.hostId = hostId;
            this.folder = folder;
            this.subscribers = new ConcurrentDictionary<string, Subscriber>(subscribers.ToDictionary(s => s.PartnerId + "/" + s.UserId, s => new Subscriber()));
            this.http = new LoopbackHttpServer(port, Handle, "/ebics/");
        }

        public string Url => this.http.Url + "/ebics/";

        public void Start() => this.http.Start();

        public void Dispose() => this.http.Dispose();

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                byte[] reply = Encoding.UTF8.GetBytes(Answer(body.ToArray()).ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=UTF-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }

        private XDocument Answer(byte[] message)
        {
            var request = XDocument.Load(new MemoryStream(message)).Root;
            XNamespace ns = request.Name.Namespace;
            if (ns != "urn:org:ebics:H003" && ns != "urn:org:ebics:H004")
            {
                return KeyManagementResponse("urn:org:ebics:H004", Codes.InvalidRequest, null);
            }
            var header = request.Element(ns + "header");
            var staticHeader = header.Element(ns + "static");
            string Static(string name) => staticHeader.Element(ns + name)?.Value;
            if (Static("HostID") != this.hostId)
            {
                return KeyManagementResponse(ns, Codes.InvalidHost, null);
            }

            switch (request.Name.LocalName)
            {
                case "ebicsUnsecuredRequest":
                    return KeyManagement(ns, request, Static("PartnerID"), Static("UserID"), staticHeader.Element(ns + "OrderDetails").Element(ns + "OrderType").Value);
                case "ebicsNoPubKeyDigestsRequest":
                    return Hpb(ns, message, Static("PartnerID"), Static("UserID"));
                case "ebicsRequest":
                    string phase = header.Element(ns + "mutable").Element(ns + "TransactionPhase").Value;
                    if (phase == "Initialisation")
                    {
                        return Initialisation(ns, message, request, staticHeader);
                    }
                    return Continue(ns, message, request, phase, Convert.FromHexString(Static("TransactionID")));
                default:
                    return KeyManagementResponse(ns, Codes.InvalidRequest, null);
            }
        }

        /// <summary>
        /// INI keeps the A005 key, HIA the X002 and E002 keys, of a known subscriber.
        /// </summary>
        private XDocument KeyManagement(XNamespace ns, XElement request, string partnerId, string userId, string orderType)
        {
            if (!this.subscribers.TryGetValue(partnerId + "/" + userId, out var subscriber))
            {
                return KeyManagementResponse(ns, Codes.UserUnknown, null);
            }
            byte[] zipped = Convert.FromBase64String(request.Element(ns + "body").Element(ns + "DataTransfer").Element(ns + "OrderData").Value);
            var orderData = XDocument.Load(new MemoryStream(Compression.Unzip(zipped))).Root;
            if (orderData.Elements().First(e => e.Name.LocalName == "PartnerID").Value != partnerId || orderData.Elements().First(e => e.Name.LocalName == "UserID").Value != userId)
            {
                return KeyManagementResponse(ns, Codes.InvalidRequest, null);
            }
            switch (orderType)
            {
                case "INI" when orderData.Name == S001 + "SignaturePubKeyOrderData":
                    subscriber.A005 = ReadKey(orderData.Element(S001 + "SignaturePubKeyInfo"));
                    break;
                case "HIA" when orderData.Name == ns + "HIARequestOrderData":
                    subscriber.X002 = ReadKey(orderData.Element(ns + "AuthenticationPubKeyInfo"));
                    subscriber.E002 = ReadKey(orderData.Element(ns + "EncryptionPubKeyInfo"));
                    break;
                default:
                    return KeyManagementResponse(ns, Codes.InvalidOrderType, null);
            }
            return KeyManagementResponse(ns, Codes.Ok, null);
        }

        /// <summary>
        /// HPB: the bank's public keys, encrypted for the subscriber's E002 key.
        /// </summary>
        private XDocument Hpb(XNamespace ns, byte[] message, string partnerId, string userId)
        {
            var (subscriber, code) = Authenticate(message, partnerId, userId);
            if (code != Codes.Ok)
            {
                return KeyManagementResponse(ns, code, null);
            }
            var keys = new XElement(ns + "HPBResponseOrderData", new XAttribute(XNamespace.Xmlns + "ds", Ds),
                PubKeyInfo(ns, "AuthenticationPubKeyInfo", this.bankX002, "AuthenticationVersion", "X002"),
                PubKeyInfo(ns, "EncryptionPubKeyInfo", this.bankE002, "EncryptionVersion", "E002"),
                new XElement(ns + "HostID", this.hostId));
            var (transactionKey, encrypted) = Encrypt(subscriber, Encoding.UTF8.GetBytes(keys.ToString()));
            return KeyManagementResponse(ns, Codes.Ok, DataTransfer(ns, subscriber, transactionKey, encrypted));
        }

        private XDocument Initialisation(XNamespace ns, byte[] message, XElement request, XElement staticHeader)
        {
            var (subscriber, code) = Authenticate(message, staticHeader.Element(ns + "PartnerID").Value, staticHeader.Element(ns + "UserID").Value);
            if (code != Codes.Ok)
            {
                return Response(ns, code, "Initialisation", null, null, null);
            }
            var digests = staticHeader.Element(ns + "BankPubKeyDigests");
            if (Convert.FromBase64String(digests.Element(ns + "Authentication").Value).AsSpan().SequenceEqual(Digest(this.bankX002)) == false
                || Convert.FromBase64String(digests.Element(ns + "Encryption").Value).AsSpan().SequenceEqual(Digest(this.bankE002)) == false)
            {
                return Response(ns, Codes.BankPubKeyUpdateRequired, "Initialisation", null, null, null);
            }

            var orderDetails = staticHeader.Element(ns + "OrderDetails");
            string orderType = orderDetails.Element(ns + "OrderType").Value;
            var transactionId = RandomNumberGenerator.GetBytes(16);
            var dataTransfer = request.Element(ns + "body").Element(ns + "DataTransfer");
            if (dataTransfer == null)
            {
                string file = Directory.Exists(Path.Combine(this.folder, "download", orderType))
                    ? Directory.GetFiles(Path.Combine(this.folder, "download", orderType)).OrderBy(File.GetLastWriteTimeUtc).FirstOrDefault()
                    : null;
                if (file == null)
                {
                    return Response(ns, Codes.NoDownloadDataAvailable, "Initialisation", null, null, null);
                }
                var (transactionKey, encrypted) = Encrypt(subscriber, File.ReadAllBytes(file));
                var segments = Enumerable.Range(0, Math.Max(1, (encrypted.Length + SegmentSize - 1) / SegmentSize))
                    .Select(i => encrypted.Skip(i * SegmentSize).Take(SegmentSize).ToArray()).ToList();
                this.transactions[Convert.ToHexString(transactionId)] = new Transaction { Subscriber = subscriber, File = file, Segments = segments };
                var body = DataTransfer(ns, subscriber, transactionKey, segments[0]);
                return Response(ns, Codes.Ok, "Initialisation", transactionId, (1, segments.Count), body);
            }

            // Upload: the order data follows in the transfer phase.
            var encryptionInfo = dataTransfer.Element(ns + "DataEncryptionInfo");
            byte[] key = this.bankE002.Decrypt(Convert.FromBase64String(encryptionInfo.Element(ns + "TransactionKey").Value), RSAEncryptionPadding.Pkcs1);
            var signatures = XDocument.Load(new MemoryStream(Compression.Unzip(Encryption.Decrypt(Convert.FromBase64String(dataTransfer.Element(ns + "SignatureData").Value), key)))).Root;
            this.transactions[Convert.ToHexString(transactionId)] = new Transaction
            {
                Subscriber = subscriber,
                OrderType = orderType,
                OrderId = orderDetails.Element(ns + "OrderID")?.Value ?? Convert.ToHexString(transactionId),
                Key = key,
                Signature = Convert.FromBase64String(signatures.Descendants(S001 + "SignatureValue").First().Value),
            };
            return Response(ns, Codes.Ok, "Initialisation", transactionId, null, null);
        }

        private XDocument Continue(XNamespace ns, byte[] message, XElement request, string phase, byte[] transactionId)
        {
            if (!this.transactions.TryGetValue(Convert.ToHexString(transactionId), out var transaction))
            {
                return Response(ns, Codes.UnknownTransaction, phase, transactionId, null, null);
            }
            if (!Verify(message, transaction.Subscriber))
            {
                return Response(ns, Codes.AuthenticationFailed, phase, transactionId, null, null);
            }
            var body = request.Element(ns + "body");
            if (phase == "Receipt")
            {
                this.transactions.TryRemove(Convert.ToHexString(transactionId), out _);
                if (body.Element(ns + "TransferReceipt").Element(ns + "ReceiptCode").Value != "0")
                {
                    return Response(ns, Codes.DownloadPostprocessSkipped, phase, transactionId, null, null);
                }
                string sent = Path.Combine(Path.GetDirectoryName(transaction.File), "sent");
                Directory.CreateDirectory(sent);
                File.Move(transaction.File, Path.Combine(sent, Path.GetFileName(transaction.File)), true);
                return Response(ns, Codes.DownloadPostprocessDone, phase, transactionId, null, null);
            }

            var segmentNumber = request.Element(ns + "header").Element(ns + "mutable").Element(ns + "SegmentNumber");
            int number = int.Parse(segmentNumber.Value);
            if (transaction.File != null)
            {
                if (number > transaction.Segments.Count)
                {
                    return Response(ns, Codes.SegmentNumberExceeded, phase, transactionId, null, null);
                }
                var orderData = new XElement(ns + "DataTransfer", new XElement(ns + "OrderData", Convert.ToBase64String(transaction.Segments[number - 1])));
                return Response(ns, Codes.Ok, phase, transactionId, (number, transaction.Segments.Count), orderData);
            }

            // Upload segments are appended in the order they arrive, and their SegmentNumber is
            // not compared with the segments already received. A real EBICS server follows the
            // segment sequence of the transaction.
            transaction.Data.Write(Convert.FromBase64String(body.Element(ns + "DataTransfer").Element(ns + "OrderData").Value));
            if (segmentNumber.Attribute("lastSegment")?.Value == "true")
            {
                this.transactions.TryRemove(Convert.ToHexString(transactionId), out _);
                byte[] content = Compression.Unzip(Encryption.Decrypt(transaction.Data.ToArray(), transaction.Key));
                if (!transaction.Subscriber.A005.VerifyData(RemoveOsSpecificChars(content), transaction.Signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    return Response(ns, Codes.SignatureVerificationFailed, phase, transactionId, null, null);
                }
                string target = Path.Combine(this.folder, "upload", transaction.OrderType);
                Directory.CreateDirectory(target);
                File.WriteAllBytes(Path.Combine(target, transaction.OrderId), content);
            }
            return Response(ns, Codes.Ok, phase, transactionId, null, null);
        }

        /// <summary>
        /// Finds an initialised subscriber and checks the X002 signature of its request.
        /// </summary>
        private (Subscriber, string) Authenticate(byte[] message, string partnerId, string userId)
        {
            if (!this.subscribers.TryGetValue(partnerId + "/" + userId, out var subscriber))
            {
                return (null, Codes.UserUnknown);
            }
            // Having all three keys on file is enough to count as initialised here. A real EBICS
            // bank also waits for the subscriber's signed initialisation letter before it accepts
            // requests.
            if (subscriber.A005 == null || subscriber.X002 == null || subscriber.E002 == null)
            {
                return (null, Codes.InvalidUserOrUserState);
            }
            return (subscriber, Verify(message, subscriber) ? Codes.Ok : Codes.AuthenticationFailed);
        }

        private static bool Verify(byte[] message, Subscriber subscriber)
        {
            // Only the digest and the X002 signature are checked. The Nonce and Timestamp that a
            // real EBICS server uses to refuse a repeated request are never read.
            var signature = XDocument.Load(new MemoryStream(message)).Root.Elements().FirstOrDefault(e => e.Name.LocalName == "AuthSignature");
            if (signature == null)
            {
                return false;
            }
            byte[] digest = Convert.FromBase64String(signature.Descendants(Ds + "DigestValue").First().Value);
            byte[] value = Convert.FromBase64String(signature.Element(Ds + "SignatureValue").Value);
            return digest.AsSpan().SequenceEqual(SHA256.HashData(Utils.Canonize(message)))
                && subscriber.X002.VerifyData(Utils.CanonizeSignedInfo(message), value, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        /// <summary>
        /// Zips and AES-encrypts order data under a fresh key, wrapped with the subscriber's E002 key.
        /// </summary>
        private static (byte[], byte[]) Encrypt(Subscriber subscriber, byte[] data)
        {
            byte[] key = RandomNumberGenerator.GetBytes(16);
            return (subscriber.E002.Encrypt(key, RSAEncryptionPadding.Pkcs1), Encryption.Encrypt(Compression.Zip(data), key));
        }

        private static XElement DataTransfer(XNamespace ns, Subscriber subscriber, byte[] transactionKey, byte[] orderData)
        {
            return new XElement(ns + "DataTransfer",
                new XElement(ns + "DataEncryptionInfo", new XAttribute("authenticate", "true"),
                    new XElement(ns + "EncryptionPubKeyDigest", new XAttribute("Version", "E002"), new XAttribute("Algorithm", "http://www.w3.org/2001/04/xmlenc#sha256"), Convert.ToBase64String(Digest(subscriber.E002))),
                    new XElement(ns + "TransactionKey", Convert.ToBase64String(transactionKey))),
                new XElement(ns + "OrderData", Convert.ToBase64String(orderData)));
        }

        private XDocument KeyManagementResponse(XNamespace ns, string code, XElement dataTransfer)
        {
            return new XDocument(new XElement(ns + "ebicsKeyManagementResponse", Version(ns),
                new XElement(ns + "header", new XAttribute("authenticate", "true"),
                    new XElement(ns + "static"),
                    new XElement(ns + "mutable", new XElement(ns + "ReturnCode", code), new XElement(ns + "ReportText", code))),
                new XElement(ns + "body", dataTransfer, new XElement(ns + "ReturnCode", new XAttribute("authenticate", "true"), code))));
        }

        /// <summary>
        /// An ebicsResponse signed with the bank's X002 key.
        /// </summary>
        private XDocument Response(XNamespace ns, string code, string phase, byte[] transactionId, (int Number, int Count)? segment, XElement dataTransfer)
        {
            var response = new XElement(ns + "ebicsResponse", Version(ns), new XAttribute(XNamespace.Xmlns + "ds", Ds),
                new XElement(ns + "header", new XAttribute("authenticate", "true"),
                    new XElement(ns + "static",
                        transactionId == null ? null : new XElement(ns + "TransactionID", Convert.ToHexString(transactionId)),
                        segment == null || phase != "Initialisation" ? null : new XElement(ns + "NumSegments", segment.Value.Count)),
                    new XElement(ns + "mutable",
                        new XElement(ns + "TransactionPhase", phase),
                        segment == null ? null : new XElement(ns + "SegmentNumber", new XAttribute("lastSegment", segment.Value.Number == segment.Value.Count ? "true" : "false"), segment.Value.Number),
                        new XElement(ns + "ReturnCode", code),
                        new XElement(ns + "ReportText", code))),
                new XElement(ns + "body", dataTransfer, new XElement(ns + "ReturnCode", new XAttribute("authenticate", "true"), code)));

            byte[] unsigned = Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting));
            var signedInfo = new XElement(Ds + "SignedInfo",
                new XElement(Ds + "CanonicalizationMethod", new XAttribute("Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315")),
                new XElement(Ds + "SignatureMethod", new XAttribute("Algorithm", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")),
                new XElement(Ds + "Reference", new XAttribute("URI", "#xpointer(//*[@authenticate='true'])"),
                    new XElement(Ds + "Transforms", new XElement(Ds + "Transform", new XAttribute("Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315"))),
                    new XElement(Ds + "DigestMethod", new XAttribute("Algorithm", "http://www.w3.org/2001/04/xmlenc#sha256")),
                    new XElement(Ds + "DigestValue", Convert.ToBase64String(SHA256.HashData(Utils.Canonize(unsigned))))));
            var signature = new XElement(ns + "AuthSignature", signedInfo);
            response.Element(ns + "header").AddAfterSelf(signature);
            byte[] canonical = Utils.CanonizeSignedInfo(Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting)));
            signature.Add(new XElement(Ds + "SignatureValue", Convert.ToBase64String(this.bankX002.SignData(canonical, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))));
            return new XDocument(response);
        }

        private static XElement PubKeyInfo(XNamespace ns, string name, RSA key, string versionName, string version)
        {
            var parameters = key.ExportParameters(false);
            return new XElement(ns + name,
                new XElement(ns + "PubKeyValue", new XElement(Ds + "RSAKeyValue",
                    new XElement(Ds + "Modulus", Convert.ToBase64String(parameters.Modulus)),
                    new XElement(Ds + "Exponent", Convert.ToBase64String(parameters.Exponent)))),
                new XElement(ns + versionName, version));
        }

        private static RSA ReadKey(XElement pubKeyInfo)
        {
            var rsa = RSA.Create();
            rsa.ImportParameters(new RSAParameters
            {
                Modulus = Convert.FromBase64String(pubKeyInfo.Descendants(Ds + "Modulus").First().Value),
                Exponent = Convert.FromBase64String(pubKeyInfo.Descendants(Ds + "Exponent").First().Value),
            });
            return rsa;
        }

        /// <summary>
        /// The key digest as the subscriber computes it (hex text of SHA-256 over exponent and modulus).
        /// </summary>
        private static byte[] Digest(RSA key)
        {
            return Convert.FromHexString(Encoding.ASCII.GetString(KeyUtil.GetKeyDigest(key.ExportParameters(false), true)));
        }

        private static XAttribute[] Version(XNamespace ns)
        {
            return new[] { new XAttribute("Version", ns == "urn:org:ebics:H003" ? "H003" : "H004"), new XAttribute("Revision", "1") };
        }

        private static byte[] RemoveOsSpecificChars(byte[] data)
        {
            return data.Where(b => b != 13 && b != 10 && b != 26).ToArray();
        }

        private sealed class Subscriber
        {
            public RSA A005;
            public RSA X002;
            public RSA E002;
        }

        private sealed class Transaction
        {
            public Subscriber Subscriber;
            public string File;
            public List<byte[]> Segments;
            public string OrderType;
            public string OrderId;
            public byte[] Key;
            public byte[] Signature;
            public MemoryStream Data = new MemoryStream();
        }

        private static class Codes
        {
            public const string Ok = "000000";
            public const string DownloadPostprocessDone = "011000";
            public const string DownloadPostprocessSkipped = "011001";
            public const string AuthenticationFailed = "061001";
            public const string InvalidRequest = "061002";
            public const string NoDownloadDataAvailable = "090005";
            public const string InvalidUserOrUserState = "091002";
            public const string UserUnknown = "091003";
            public const string InvalidOrderType = "091005";
            public const string BankPubKeyUpdateRequired = "091008";
            public const string InvalidHost = "091011";
            public const string UnknownTransaction = "091101";
            public const string SegmentNumberExceeded = "091104";
            public const string SignatureVerificationFailed = "091301";
        }
    }
}
