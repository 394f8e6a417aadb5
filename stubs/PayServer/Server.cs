// Stand-in for the pay server's bank-info service (see Program.cs).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Stubs;

namespace PayServer
{
    /// <summary>
    /// GET {root}/iban/{IBAN}: the bank named by the IBAN's institution id (CH and LI IBANs);
    /// GET {root}/iban/{account}/{BIC}: the IBAN of an account at the bank with that BIC;
    /// GET {root}/updates/{bank code}/{format version}: the bank's channels and servers (format 5).
    /// Body status codes: 100 found, 300 no such bank, 400 invalid IBAN or account.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private const string FormatVersion = "5";
        private readonly LoopbackHttpServer http;
        private readonly string banksFile;

        public Server(int port, string banksFile)
        {
            http = new LoopbackHttpServer(port, Handle);
            this.banksFile = banksFile;
        }

        public string Url => http.Url;

        public void Start() => http.Start();

        public void Dispose() => http.Dispose();

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var segments = context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(WebUtility.UrlDecode).ToList();
                var iban = segments.LastIndexOf("iban");
                var updates = segments.LastIndexOf("updates");
                // The banks file is read at each request, so edits to it are served at once.
                var banks = JsonNode.Parse(File.ReadAllText(banksFile)).AsArray().Select(b => b.AsObject()).ToList();
                JsonObject answer = null;
                if (iban >= 0 && segments.Count == iban + 2)
                {
                    answer = FromIban(banks, segments[iban + 1].Replace(" ", "").ToUpperInvariant());
                }
                else if (iban >= 0 && segments.Count == iban + 3)
                {
                    answer = FromAccount(banks, segments[iban + 1], segments[iban + 2].ToUpperInvariant());
                }
                else if (updates >= 0 && segments.Count == updates + 3)
                {
                    answer = Updates(banks.FirstOrDefault(b => SameIid((string)b["Iid"], segments[updates + 1])));
                }
                Write(response, answer == null ? 404 : 200, (answer ?? new JsonObject { ["Status"] = "Not found" }).ToJsonString());
            }
            catch (Exception ex)
            {
                Write(response, 500, ex.Message);
            }
            finally
            {
                response.Close();
            }
        }

        private static JsonObject FromIban(System.Collections.Generic.List<JsonObject> banks, string iban)
        {
            if (!IsValid(iban) || !(iban.StartsWith("CH") || iban.StartsWith("LI")))
            {
                return Status(400, "Invalid IBAN", iban);
            }
            var bank = banks.FirstOrDefault(b => SameIid((string)b["Iid"], iban.Substring(4, 5)));
            return bank == null ? Status(300, "Bank not found", iban) : Found(bank, iban);
        }

        private static JsonObject FromAccount(System.Collections.Generic.List<JsonObject> banks, string account, string bic)
        {
            var bank = banks.FirstOrDefault(b => ((string)b["Bic"] ?? "").Length >= 8 && bic.StartsWith(((string)b["Bic"]).Substring(0, 8)));
            var number = new string(account.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            if (bank == null)
            {
                return Status(300, "Bank not found", null);
            }
            if (number.Length == 0 || number.Length > 12)
            {
                return Status(400, "Invalid account", null);
            }
            var country = (string)bank["Address"]?["CountryCode"] == "LI" ? "LI" : "CH";
            var bban = ((string)bank["Iid"]).PadLeft(5, '0') + number.PadLeft(12, '0');
            var check = 98 - Mod97(bban + country + "00");
            return Found(bank, $"{country}{check:00}{bban}");
        }

        private static JsonObject Updates(JsonObject bank)
        {
            if (bank == null)
            {
                return null;
            }
            return new JsonObject
            {
                ["Status"] = "OK",
                ["StatusCode"] = 100,
                ["FormatVersion"] = FormatVersion,
                ["Revision"] = (int?)bank["Revision"] ?? 1,
                ["AvailableChannels"] = bank["AvailableChannels"]?.DeepClone() ?? new JsonArray(),
                ["EbicsServers"] = bank["EbicsServers"]?.DeepClone() ?? new JsonArray(),
                ["ClxServers"] = bank["ClxServers"]?.DeepClone() ?? new JsonArray(),
                ["EBankingPlatform"] = bank["EBankingPlatform"]?.DeepClone(),
            };
        }

        private static JsonObject Found(JsonObject bank, string iban)
        {
            var payBank = new JsonObject();
            foreach (var field in new[] { "Bic", "Iid", "PC", "Name", "ShortName", "Address" })
            {
                payBank[field] = bank[field]?.DeepClone();
            }
            var answer = Status(100, "OK", iban);
            answer["MainBank"] = payBank;
            answer["BankBranch"] = payBank.DeepClone();
            return answer;
        }

        private static JsonObject Status(int code, string status, string iban) =>
            new JsonObject { ["Status"] = status, ["StatusCode"] = code, ["Iban"] = iban };

        private static bool SameIid(string iid, string code) =>
            int.TryParse(iid, out var a) && int.TryParse(code, out var b) && a == b;

        /// <summary>ISO 13616: the first four characters moved to the end, letters as 10-35, mod 97 is 1.</summary>
        private static bool IsValid(string iban) =>
            iban.Length >= 15 && iban.Length <= 34 && iban.All(char.IsLetterOrDigit) && Mod97(iban.Substring(4) + iban.Substring(0, 4)) == 1;

        private static int Mod97(string text) =>
            text.Aggregate(0, (rest, c) => char.IsDigit(c) ? (rest * 10 + (c - '0')) % 97 : (rest * 100 + (c - 'A' + 10)) % 97);

        private static void Write(HttpListenerResponse response, int status, string text)
        {
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
        }
    }
}
