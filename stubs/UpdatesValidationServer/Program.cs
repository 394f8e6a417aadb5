// Stand-in for the licence updates-subscription validation server: it refuses every licence ("Invalid").
using System.Text;
using Stubs;

namespace UpdatesValidationServer;

/// <summary>
/// Serves GET http://127.0.0.1:&lt;port&gt;/&lt;anything&gt;/&lt;licence id&gt; and always answers that the
/// subscription is not valid. Point the shell's setting "UpdatesValidationUrl" at
/// http://127.0.0.1:&lt;port&gt;/validate/ (Banking.config in the user data folder).
/// Usage: UpdatesValidationServer [--port 8098] (or UPDATES_VALIDATION_PORT).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var index = Array.IndexOf(args, "--port");
        var port = int.Parse(index >= 0 ? args[index + 1] : Environment.GetEnvironmentVariable("UPDATES_VALIDATION_PORT") ?? "8098");
        using var listener = Start(port);
        Console.WriteLine($"Refusing licence validations on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public static IDisposable Start(int port) => new LoopbackHttpServer(port, context =>
    {
        var body = Encoding.UTF8.GetBytes($"{{\"status\":\"Invalid\",\"date\":\"{DateTime.Today:yyyy-MM-dd}\"}}");
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }).Start();
}
