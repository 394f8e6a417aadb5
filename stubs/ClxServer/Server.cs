// Stand-in for a bank's clx REST server (see Program.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Stubs;

namespace ClxServer
{
    public sealed class Server : IDisposable
    {
        private readonly LoopbackHttpServer http;
        private readonly string folder;
        private readonly (string Login, string Password) user;
        private readonly (string Id, string Secret) client;
        private readonly ConcurrentDictionary<string, string> codes = new();
        private readonly ConcurrentDictionary<string, bool> accessTokens = new();
        private readonly ConcurrentDictionary<string, bool> refreshTokens = new();
        private readonly ConcurrentDictionary<string, byte[]> reports = new();

        public Server(int port, string folder, (string Login, string Password) user, (string Id, string Secret) client)
        {
            http = new LoopbackHttpServer(port, Handle);
            this.folder = folder;
            this.user = user;
            this.client = client;
        }

        public string Url => http.Url;

        public void Start() => http.Start();

        public void Dispose() => http.Dispose();

        /// <summary>Expires every access token, so that the next call must renew it.</summary>
        public void ExpireAccessTokens() => accessTokens.Clear();

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var body = new StreamReader(request.InputStream).ReadToEnd();
                var path = request.Url.AbsolutePath;
                if (path == "/oauth/authorize")
                {
                    Authorize(request, response, body);
                }
                else if (path == "/oauth/token")
                {
                    Token(response, Form(body));
                }
                else if (!accessTokens.ContainsKey((request.Headers["Authorization"] ?? "").Replace("Bearer ", "")))
                {
                    Json(response, 401, new JsonObject { ["code"] = "UNAUTHORIZED", ["message"] = "Invalid or expired access token", ["status"] = 401 });
                }
                else if (request.HttpMethod == "POST" && path.StartsWith("/api/assets/api/v2/") && path.EndsWith("/accounts/search"))
                {
                    var accounts = Directory.Exists(Path.Combine(folder, "accounts")) ? Directory.GetDirectories(Path.Combine(folder, "accounts")).Select(Path.GetFileName).Order() : Enumerable.Empty<string>();
                    Json(response, 200, new JsonObject { ["accountList"] = new JsonArray(accounts.Select(iban => (JsonNode)new JsonObject { ["id"] = iban, ["iban"] = iban }).ToArray()) });
                }
                else if (request.HttpMethod == "GET" && path.StartsWith("/api/assets/api/v2/") && path.EndsWith("/transactions/camt"))
                {
                    Camt(response, path.Split('/')[^3], request.QueryString["isoType"]);
                }
                else if (request.HttpMethod == "POST" && path == "/api/payments/pain/v1/credittransfer")
                {
                    CreditTransfer(response, body);
                }
                else if (request.HttpMethod == "GET" && path == "/api/payments/pain/v1/statusreport")
                {
                    var id = request.QueryString["reportId"] ?? "";
                    if (reports.TryGetValue(id, out var report))
                    {
                        Json(response, 200, new JsonObject { ["state"] = "READY", ["report"] = Convert.ToBase64String(report) });
                    }
                    else
                    {
                        response.StatusCode = 404;
                    }
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Json(response, 500, new JsonObject { ["code"] = "INTERNAL", ["message"] = ex.Message, ["status"] = 500 });
            }
            response.Close();
        }

        /// <summary>GET shows the sign-in form; POST checks the user and redirects with a code.</summary>
        private void Authorize(HttpListenerRequest request, HttpListenerResponse response, string body)
        {
            var redirect = request.QueryString["redirect_uri"];
            if (request.QueryString["client_id"] != client.Id || string.IsNullOrEmpty(redirect))
            {
                Text(response, 400, "Unknown client or missing redirect address");
                return;
            }
            if (request.HttpMethod == "GET")
            {
                Text(response, 200, $"<html><body><form method=\"post\" action=\"{WebUtility.HtmlEncode(request.Url.PathAndQuery)}\">" +
                    "<input name=\"username\"/><input name=\"password\" type=\"password\"/><button>Sign in</button></form></body></html>", "text/html");
                return;
            }
            var form = Form(body);
            if (form.GetValueOrDefault("username") != user.Login || form.GetValueOrDefault("password") != user.Password)
            {
                Text(response, 401, "Wrong user or password", "text/html");
                return;
            }
            var code = Guid.NewGuid().ToString("N");
            codes[code] = redirect;
            response.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code + "&state=" + WebUtility.UrlEncode(request.QueryString["state"] ?? ""));
        }

        private void Token(HttpListenerResponse response, Dictionary<string, string> form)
        {
            var granted = form.GetValueOrDefault("client_id") == client.Id && form.GetValueOrDefault("client_secret") == client.Secret
                && (form.GetValueOrDefault("grant_type") switch
                {
                    "authorization_code" => codes.TryRemove(form.GetValueOrDefault("code") ?? "", out var redirect) && redirect == form.GetValueOrDefault("redirect_uri"),
                    "refresh_token" => refreshTokens.TryRemove(form.GetValueOrDefault("refresh_token") ?? "", out _),
                    _ => false,
                });
            if (!granted)
            {
                Json(response, 400, new JsonObject { ["error"] = "invalid_grant" });
                return;
            }
            var access = Guid.NewGuid().ToString("N");
            var refresh = Guid.NewGuid().ToString("N");
            accessTokens[access] = true;
            refreshTokens[refresh] = true;
            // The reply announces expires_in of 3600, but this stub never lets an access token run
            // out by time: a token stays valid until ExpireAccessTokens clears them all. OAuth 2.0
            // defines expires_in as the access token's lifetime in seconds.
            Json(response, 200, new JsonObject { ["access_token"] = access, ["refresh_token"] = refresh, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
        }

        /// <summary>The account's camt files of the asked type, zipped; 204 when there are none.</summary>
        private void Camt(HttpListenerResponse response, string accountId, string isoType)
        {
            var dir = Path.Combine(folder, "accounts", Path.GetFileName(accountId), Path.GetFileName(isoType ?? ""));
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir) : Array.Empty<string>();
            if (files.Length == 0)
            {
                response.StatusCode = 204;
                return;
            }
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
            response.ContentType = "application/zip";
            response.OutputStream.Write(zip.ToArray());
        }

        /// <summary>Stores the pain.001 and builds its pain.002 status report.</summary>
        private void CreditTransfer(HttpListenerResponse response, string body)
        {
            byte[] pain001;
            XDocument document;
            try
            {
                pain001 = Convert.FromBase64String(JsonNode.Parse(body)?["file"]?.GetValue<string>() ?? "");
                document = XDocument.Load(new MemoryStream(pain001));
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException || ex is System.Xml.XmlException)
            {
                Json(response, 400, new JsonObject { ["code"] = "INVALID_FILE", ["developerMessage"] = ex.Message, ["message"] = "The file is not a pain.001 document", ["status"] = 400 });
                return;
            }
            var initiation = document.Root?.Elements().FirstOrDefault(e => e.Name.LocalName == "CstmrCdtTrfInitn");
            if (initiation == null)
            {
                Json(response, 400, new JsonObject { ["code"] = "INVALID_FILE", ["message"] = "The file is not a pain.001 document", ["status"] = 400 });
                return;
            }
            var reportId = Guid.NewGuid().ToString("N");
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "upload")).FullName, reportId + ".xml"), pain001);
            reports[reportId] = StatusReport(initiation);
            Json(response, 200, new JsonObject
            {
                ["reportId"] = reportId,
                ["state"] = "IN_PROCESS",
                ["_links"] = new JsonObject
                {
                    ["delete"] = new JsonObject { ["href"] = "/payments/pain/v1/credittransfer/" + reportId },
                    ["statusReport"] = new JsonObject { ["href"] = "/payments/pain/v1/statusreport?reportId=" + reportId },
                },
            });
        }

        /// <summary>
        /// pain.002.001.03, in the scheme of the pain.001 (the Swiss .ch.02 one answers a Swiss
        /// pain.001): a transaction is accepted when it names the creditor's account and a
        /// positive amount; a payment, and the group, are accepted, partly accepted or rejected
        /// after their transactions.
        /// </summary>
        public static byte[] StatusReport(XElement initiation)
        {
            XNamespace ns = initiation.Name.NamespaceName.Replace("pain.001", "pain.002");
            string Value(XElement element, params string[] path) =>
                path.Aggregate((IEnumerable<XElement>)new[] { element }, (found, name) => found.Elements().Where(e => e.Name.LocalName == name)).FirstOrDefault()?.Value;
            string Status(IEnumerable<string> statuses) =>
                statuses.All(s => s == "ACCP") ? "ACCP" : statuses.All(s => s == "RJCT") ? "RJCT" : "PART";

            var payments = initiation.Elements().Where(e => e.Name.LocalName == "PmtInf").Select(payment =>
            {
                var transactions = payment.Elements().Where(e => e.Name.LocalName == "CdtTrfTxInf").Select(tx =>
                {
                    var ok = decimal.TryParse(Value(tx, "Amt", "InstdAmt"), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var amount)
                             && amount > 0 && (Value(tx, "CdtrAcct", "Id", "IBAN") ?? Value(tx, "CdtrAcct", "Id", "Othr", "Id")) != null;
                    return (EndToEnd: Value(tx, "PmtId", "EndToEndId"), Status: ok ? "ACCP" : "RJCT");
                }).ToList();
                return (Id: Value(payment, "PmtInfId"), Status: Status(transactions.Select(t => t.Status)), Transactions: transactions);
            }).ToList();

            var report = new XDocument(new XElement(ns + "Document",
                new XElement(ns + "CstmrPmtStsRpt",
                    new XElement(ns + "GrpHdr",
                        new XElement(ns + "MsgId", Guid.NewGuid().ToString("N").Substring(0, 20)),
                        new XElement(ns + "CreDtTm", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"))),
                    new XElement(ns + "OrgnlGrpInfAndSts",
                        new XElement(ns + "OrgnlMsgId", Value(initiation, "GrpHdr", "MsgId")),
                        new XElement(ns + "OrgnlMsgNmId", "pain.001.001.03"),
                        new XElement(ns + "OrgnlNbOfTxs", payments.Sum(p => p.Transactions.Count)),
                        new XElement(ns + "GrpSts", Status(payments.SelectMany(p => p.Transactions).Select(t => t.Status)))),
                    payments.Select(p => new XElement(ns + "OrgnlPmtInfAndSts",
                        new XElement(ns + "OrgnlPmtInfId", p.Id),
                        new XElement(ns + "PmtInfSts", p.Status),
                        p.Transactions.Select(t => new XElement(ns + "TxInfAndSts",
                            new XElement(ns + "OrgnlEndToEndId", t.EndToEnd),
                            new XElement(ns + "TxSts", t.Status))))))));
            var output = new MemoryStream();
            report.Save(output);
            return output.ToArray();
        }

        private static Dictionary<string, string> Form(string body) =>
            body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");

        private static void Json(HttpListenerResponse response, int status, JsonObject json)
        {
            Text(response, status, json.ToJsonString(), "application/json");
        }

        private static void Text(HttpListenerResponse response, int status, string text, string contentType = "text/plain")
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
        }
    }
}
