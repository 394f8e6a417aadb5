// Stand-in for the banking front end, which is not in the repo: starts the shell, takes its announce, sends JSON requests and prints every callback.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace BankingFrontEnd;

/// <summary>
/// Usage: BankingFrontEnd [--secure] &lt;Quanotra.Banking.Shell.dll&gt; &lt;data folder&gt; [exec=file.json | query=file.json | abortQuery=file.json | wait=seconds]...
/// wait=N waits until every command sent so far has had its Completed or Error callback and every query its
/// QueryCompleted, QueryAborted or Error, N seconds at most; the end of the run waits so too, as long as the last wait=N, else 10 s.
/// With --secure a random key is written to a key file handed to the shell with -c, and every
/// body both ways is AES-256-CBC encrypted (16-byte IV in front).
/// In the JSON files $INSTANCE, $CALLBACK, $RESULT and $DATA are replaced by the shell's instance
/// id, this program's callback and result urls, and the data folder. Run the BankingFrontEnd
/// executable itself (not through "dotnet"): the shell exits when its parent's process name does
/// not name a banking front end.
/// </summary>
internal static class Program
{
    private static readonly BlockingCollection<string> Announces = new();
    private static DateTime LastCallback = DateTime.UtcNow;
    /// <summary>Commands and queries sent, by Identification or QueryId; true once their Completed, QueryCompleted, QueryAborted or Error callback came.</summary>
    private static readonly ConcurrentDictionary<Guid, bool> Sent = new();
    private static byte[] Key;

    private static int Main(string[] args)
    {
        var secureArgs = new List<string>();
        if (args.FirstOrDefault() == "--secure")
        {
            Key = RandomNumberGenerator.GetBytes(32);
            var keyFile = Path.Combine(Path.GetTempPath(), $"banking-frontend-{Environment.ProcessId}.key");
            File.WriteAllText(keyFile, JsonSerializer.Serialize(new { EncryptionKey = Convert.ToBase64String(Key) }));
            secureArgs.AddRange(new[] { "--secure", keyFile });
            args = args[1..];
        }
        if (args.Length < 2)
        {
            Console.WriteLine("Usage: BankingFrontEnd <Quanotra.Banking.Shell.dll> <data folder> [exec=file | query=file | abortQuery=file | wait=seconds]...");
            return 2;
        }

        var port = FreePort();
        var own = $"http://127.0.0.1:{port}";
        var listener = new HttpListener();
        listener.Prefixes.Add(own + "/");
        listener.Start();
        Task.Run(() => Listen(listener));

        var start = new ProcessStartInfo("dotnet")
        {
            ArgumentList = { args[0], "--launch", "--announce", own + "/announce", "--parent", $"{Environment.ProcessId};{Guid.NewGuid()}" },
        };
        secureArgs.ForEach(start.ArgumentList.Add);
        var shell = Process.Start(start);

        if (!Announces.TryTake(out var announceJson, TimeSpan.FromSeconds(60)))
        {
            Console.WriteLine("No announce from the shell");
            shell.Kill();
            return 1;
        }
        var announce = JsonDocument.Parse(announceJson).RootElement;
        var shellUrl = $"http://{announce.GetProperty("Host").GetString()}:{announce.GetProperty("Port").GetString()}";
        var instanceId = announce.GetProperty("InstanceId").GetString();
        var client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        var lastWait = TimeSpan.FromSeconds(10);

        foreach (var step in args.Skip(2))
        {
            var (kind, value) = (step[..step.IndexOf('=')], step[(step.IndexOf('=') + 1)..]);
            if (kind == "wait")
            {
                lastWait = TimeSpan.FromSeconds(double.Parse(value));
                WaitSent(lastWait);
                continue;
            }
            var route = announce.GetProperty(kind switch
            {
                "exec" => "CommandListeningRoute",
                "query" => "QueryRoute",
                "abortQuery" => "AbortQueryRoute",
                _ => throw new ArgumentException($"Unknown step {kind}"),
            }).GetString();
            var body = File.ReadAllText(value)
                .Replace("$INSTANCE", instanceId)
                .Replace("$CALLBACK", own + "/callback")
                .Replace("$RESULT", own + "/result")
                .Replace("$DATA", Path.GetFullPath(args[1]).Replace("\\", "\\\\"))
                .Replace("$NEWID", Guid.NewGuid().ToString());
            var id = kind switch { "exec" => Id(body, "Identification"), "query" => Id(body, "QueryId"), _ => null };
            if (id != null)
            {
                Sent.TryAdd(id.Value, false);
            }
            var response = client.PostAsync(shellUrl + route, Content(body)).Result;
            if (id != null && !response.IsSuccessStatusCode)
            {
                Sent.TryRemove(id.Value, out _);
            }
            Console.WriteLine($">>> {kind} {value}: {(int)response.StatusCode} {response.Content.ReadAsStringAsync().Result}");
            WaitQuiet(TimeSpan.FromSeconds(3));
        }

        WaitSent(lastWait);
        var shutdown = client.PostAsync(shellUrl + announce.GetProperty("ShutdownRoute").GetString(),
            Content(JsonSerializer.Serialize(new { Url = own + "/callback" }))).Result;
        Console.WriteLine($">>> shutdown: {(int)shutdown.StatusCode}");
        if (!shell.WaitForExit(40_000))
        {
            shell.Kill();
        }
        listener.Stop();
        if (secureArgs.Count > 0)
        {
            File.Delete(secureArgs[1]);
        }
        return 0;
    }

    /// <summary>
    /// Waits until no callback came for the given time.
    /// </summary>
    private static void WaitQuiet(TimeSpan quiet)
    {
        while (DateTime.UtcNow - LastCallback < quiet)
        {
            Thread.Sleep(200);
        }
    }

    /// <summary>
    /// Waits until every command and query sent so far has had its last callback, at most the given time.
    /// </summary>
    private static void WaitSent(TimeSpan most)
    {
        var until = DateTime.UtcNow + most;
        while (Sent.Values.Contains(false) && DateTime.UtcNow < until)
        {
            Thread.Sleep(200);
        }
    }

    private static void Listen(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            using var received = new MemoryStream();
            context.Request.InputStream.CopyTo(received);
            var body = Key == null ? Encoding.UTF8.GetString(received.ToArray()) : Decrypt(received.ToArray());
            LastCallback = DateTime.UtcNow;
            Console.WriteLine($"<<< {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {body}");
            Finish(body);
            if (context.Request.Url.AbsolutePath == "/announce")
            {
                Announces.Add(body);
            }
            context.Response.StatusCode = 200;
            context.Response.Close();
        }
    }

    /// <summary>
    /// Marks the command or query of a Completed, QueryCompleted, QueryAborted or Error callback finished.
    /// </summary>
    private static void Finish(string body)
    {
        try
        {
            var callback = JsonDocument.Parse(body).RootElement;
            if ((callback.TryGetProperty("CommandId", out var id) || callback.TryGetProperty("QueryId", out id))
                && callback.TryGetProperty("Type", out var type) && type.GetString() is "Completed" or "QueryCompleted" or "QueryAborted" or "Error")
            {
                Sent[id.GetGuid()] = true;
            }
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
        {
        }
    }

    /// <summary>
    /// The id a command or query body is tracked by; null when it has none or the body is no valid JSON (it is sent all the same).
    /// </summary>
    private static Guid? Id(string body, string name)
    {
        try
        {
            return JsonDocument.Parse(body).RootElement.TryGetProperty(name, out var id) && Guid.TryParse(id.GetString(), out var parsed) ? parsed : null;
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException)
        {
            return null;
        }
    }

    private static HttpContent Content(string body)
    {
        if (Key == null)
        {
            return new StringContent(body, Encoding.UTF8, "application/json");
        }
        using var aes = Aes.Create();
        aes.Key = Key;
        aes.GenerateIV();
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(body), aes.IV, PaddingMode.PKCS7);
        return new ByteArrayContent(aes.IV.Concat(cipher).ToArray());
    }

    private static string Decrypt(byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        return Encoding.UTF8.GetString(aes.DecryptCbc(data[16..], data[..16], PaddingMode.PKCS7));
    }

    private static int FreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }
}
