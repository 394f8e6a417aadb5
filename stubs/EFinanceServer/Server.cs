// Stand-in for PostFinance's e-finance file-transfer server (see Program.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Stubs;

namespace EFinanceServer
{
    public record EFinanceUser(string EFinanceNumber, string UserId, string Password, string PasscodeKey);

    /// <summary>
    /// Answers the e-finance form posts with the BEGIN_/END_ line format. Status numbers: 0 ok,
    /// 4 processing error (unknown user, wrong password, refused file), 5 session expired,
    /// 6 incorrect passcode.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly LoopbackHttpServer http;
        private readonly string folder;
        private readonly List<EFinanceUser> users;
        private readonly ConcurrentDictionary<string, (EFinanceUser User, string Challenge)> pending = new();
        private readonly ConcurrentDictionary<string, EFinanceUser> sessions = new();

        /// <summary>File kinds by the bit of the requested file type.</summary>
        private static readonly Dictionary<int, string> Kinds = new()
        {
            { 0b100_0000_0000, "edocument" }, { 0b10_0000_0000, "bvr" }, { 0b1_0000_0000, "debitdirect" },
            { 0b1000_0000, "statement" }, { 0b100_0000, "status" }, { 0b10_0000, "debitdirectstatus" }, { 0b1_0000, "depot" },
        };

        public Server(int port, string folder, IEnumerable<EFinanceUser> users)
        {
            http = new LoopbackHttpServer(port, Handle);
            this.folder = folder;
            this.users = users.ToList();
        }

        public string Url => http.Url;

        public void Start() => http.Start();

        public void Dispose() => http.Dispose();

        /// <summary>The passcode a user's PostFinance ID device shows for a challenge.</summary>
        public static string Passcode(string passcodeKey, string challenge)
        {
            var mac = HMACSHA256.HashData(Encoding.UTF8.GetBytes(passcodeKey), Encoding.UTF8.GetBytes(challenge));
            return (BitConverter.ToUInt32(mac, 0) % 100_000_000).ToString("D8");
        }

        private void Handle(HttpListenerContext context)
        {
            byte[] reply;
            try
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var contentType = context.Request.ContentType ?? "";
                var form = contentType.StartsWith("multipart/form-data")
                    ? ParseMultipart(body.ToArray(), contentType.Split("boundary=")[1])
                    : ParseUrlEncoded(Encoding.UTF8.GetString(body.ToArray()));
                reply = context.Request.Url.AbsolutePath switch
                {
                    "/ap/ba/ef/fsw/onl_kdl_sess.sw_login_a" => Login1(form),
                    "/ap/ba/ef/fsw/onl_kdl_sess.sw_login_b" => Login2(form),
                    "/ap/ba/ef/fsw/onl_kdl_sess.sw_sess_exit" => Logout(form),
                    "/ap/ba/ef/fsw/onl_kdl_file.sw_file_list_get" => Session(form, user => FileList(user, form)),
                    "/ap/ba/ef/fsw/appl/download/file" => Session(form, user => Download(form)),
                    "/ap/ba/ef/fsw/onl_kdl_file.sw_file_ok" => Session(form, user => Acknowledge(form)),
                    "/ap/ba/ef/fsw/appl/upload/xmlfile" => Session(form, user => Upload(form)),
                    _ => null,
                };
                context.Response.StatusCode = reply == null ? 404 : 200;
            }
            catch (Exception ex)
            {
                reply = Encoding.UTF8.GetBytes(ex.Message);
                context.Response.StatusCode = 500;
            }
            if (reply != null)
            {
                context.Response.OutputStream.Write(reply);
            }
            context.Response.Close();
        }

        private byte[] Login1(Dictionary<string, string> form)
        {
            var user = users.FirstOrDefault(u => u.EFinanceNumber == form.GetValueOrDefault("p_etn_nr") && u.UserId == form.GetValueOrDefault("p_userid"));
            if (user == null || user.Password != form.GetValueOrDefault("p_passw"))
            {
                return Reply(4, "Unknown user or wrong password");
            }
            var tempId = Guid.NewGuid().ToString("N");
            var challenge = RandomNumberGenerator.GetInt32(100_000_000).ToString("D8");
            switch (form.GetValueOrDefault("p_log_ver"))
            {
                case "PFID":
                    pending[tempId] = (user, challenge);
                    return Reply(0, "", ("CHALLENGE", challenge), ("SESS_TEMP_ID", tempId));
                case "MobileSignature":
                    // No phone here: the signature counts as given at once.
                    pending[tempId] = (user, null);
                    return Reply(0, "", ("SESS_TEMP_ID", tempId));
                case "FIDO-Push":
                    pending[tempId] = (user, null);
                    // As with Mobile ID, no approval in an app is awaited: Login2 accepts this
                    // login at once because no challenge is stored, and the random FIDO key sent
                    // back is never checked again.
                    return Reply(0, "", ("FIDO_KEY", Convert.ToHexString(RandomNumberGenerator.GetBytes(16))), ("SESS_TEMP_ID", tempId));
                default:
                    return Reply(4, "Unknown login method");
            }
        }

        private byte[] Login2(Dictionary<string, string> form)
        {
            if (!pending.TryRemove(form.GetValueOrDefault("p_sess_temp_id") ?? "", out var login))
            {
                return Reply(5, "The session has expired");
            }
            if (login.Challenge != null && Passcode(login.User.PasscodeKey, login.Challenge) != form.GetValueOrDefault("p_passcode"))
            {
                return Reply(6, "Incorrect passcode");
            }
            var sessionId = Guid.NewGuid().ToString("N");
            sessions[sessionId] = login.User;
            return Reply(0, "", ("SESS_ID", sessionId));
        }

        private byte[] Logout(Dictionary<string, string> form)
        {
            return Reply(0, "", ("SESS_EXIT", sessions.TryRemove(form.GetValueOrDefault("p_sess_id") ?? "", out _) ? "0" : "1"));
        }

        private byte[] Session(Dictionary<string, string> form, Func<EFinanceUser, byte[]> action)
        {
            return sessions.TryGetValue(form.GetValueOrDefault("p_sess_id") ?? "", out var user) ? action(user) : Reply(5, "The session has expired");
        }

        private byte[] FileList(EFinanceUser user, Dictionary<string, string> form)
        {
            var type = Convert.ToInt32(form.GetValueOrDefault("p_file_type") ?? "0", 2);
            var onlyNew = form.GetValueOrDefault("p_file_status") == "1";
            var text = new StringBuilder();
            foreach (var kind in Kinds.Where(k => (type & k.Key) != 0).Select(k => k.Value))
            {
                var dir = Path.Combine(folder, "download", kind);
                var files = Directory.Exists(dir) ? Directory.GetFiles(dir).Select(f => (f, "1")) : Enumerable.Empty<(string, string)>();
                if (!onlyNew && Directory.Exists(Path.Combine(dir, "sent")))
                {
                    files = files.Concat(Directory.GetFiles(Path.Combine(dir, "sent")).Select(f => (f, "0")));
                }
                foreach (var (file, _) in files)
                {
                    var name = Path.GetFileName(file);
                    text.Append($"BEGIN_FILE\nBEGIN_AUNR\n{kind}/{name}\nEND_AUNR\nBEGIN_FILE_NAME\n{name}\nEND_FILE_NAME\nBEGIN_FILETYP\n{kind}\nEND_FILETYP\nBEGIN_FILE_FORMAT\n1\nEND_FILE_FORMAT\nEND_FILE\n");
                }
            }
            return Encoding.UTF8.GetBytes(Header(0, "") + "BEGIN_DATA\n" + text + "END_DATA\n");
        }

        private byte[] Download(Dictionary<string, string> form)
        {
            var path = FindFile(form.GetValueOrDefault("p_aunr"));
            if (path == null)
            {
                return Reply(4, "Unknown file");
            }
            return Encoding.UTF8.GetBytes(Header(0, "") + "BEGIN_FILE\n").Concat(File.ReadAllBytes(path)).Concat(Encoding.UTF8.GetBytes("END_FILE\n")).ToArray();
        }

        private byte[] Acknowledge(Dictionary<string, string> form)
        {
            var path = FindFile(form.GetValueOrDefault("p_aunr"));
            if (path == null)
            {
                return Reply(4, "Unknown file");
            }
            var sent = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(path), "sent")).FullName;
            if (Path.GetDirectoryName(path) != sent)
            {
                File.Move(path, Path.Combine(sent, Path.GetFileName(path)), true);
            }
            return Reply(0, "");
        }

        /// <summary>Stores a pain.001 payment file; anything else is refused.</summary>
        private byte[] Upload(Dictionary<string, string> form)
        {
            var content = form.GetValueOrDefault("p_kd_file_name") ?? "";
            try
            {
                var root = XDocument.Parse(content).Root;
                if (root.Elements().FirstOrDefault()?.Name.LocalName != "CstmrCdtTrfInitn")
                {
                    return Reply(0, "", ("", "FILE_REJECTED"));
                }
            }
            catch (System.Xml.XmlException)
            {
                return Reply(0, "", ("", "FILE_REJECTED"));
            }
            var upload = Directory.CreateDirectory(Path.Combine(folder, "upload")).FullName;
            File.WriteAllText(Path.Combine(upload, Guid.NewGuid().ToString("N") + ".xml"), content);
            return Reply(0, "", ("", "FILE_ACCEPTED"));
        }

        private string FindFile(string id)
        {
            if (string.IsNullOrEmpty(id) || id.Contains(".."))
            {
                return null;
            }
            var kind = Path.GetDirectoryName(id);
            var name = Path.GetFileName(id);
            return new[] { Path.Combine(folder, "download", kind, name), Path.Combine(folder, "download", kind, "sent", name) }.FirstOrDefault(File.Exists);
        }

        private static string Header(int status, string message) =>
            $"BEGIN_HEADER\nBEGIN_ERROR_NUMB\n{status}\nEND_ERROR_NUMB\nBEGIN_ERROR_MSG\n{message}\nEND_ERROR_MSG\nEND_HEADER\n";

        /// <summary>A reply; an element with an empty key is written as a bare line of DATA.</summary>
        private static byte[] Reply(int status, string message, params (string Key, string Value)[] data)
        {
            var text = new StringBuilder(Header(status, message));
            if (data.Length > 0)
            {
                text.Append("BEGIN_DATA\n");
                foreach (var (key, value) in data)
                {
                    text.Append(key == "" ? value + "\n" : $"BEGIN_{key}\n{value}\nEND_{key}\n");
                }
                text.Append("END_DATA\n");
            }
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        private static Dictionary<string, string> ParseUrlEncoded(string body) =>
            body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");

        private static Dictionary<string, string> ParseMultipart(byte[] body, string boundary)
        {
            var result = new Dictionary<string, string>();
            var text = Encoding.UTF8.GetString(body);
            foreach (var part in text.Split("--" + boundary.Trim('"')).Skip(1))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0)
                {
                    continue;
                }
                var headers = part.Substring(0, split);
                var nameStart = headers.IndexOf("name=", StringComparison.Ordinal) + 5;
                var name = headers.Substring(nameStart).Split(';', '\r')[0].Trim('"', '\\', ' ');
                var value = part.Substring(split + 4);
                result[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
            return result;
        }
    }
}
