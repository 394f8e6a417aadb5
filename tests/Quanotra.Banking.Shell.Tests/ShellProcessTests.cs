/*
 * Runs the shell as a child dotnet process. The option tests read its standard output. The route
 * tests wait for the JSON announce it posts to a local listener, build the shutdown URL from it,
 * call quit or shutdown, then wait for the process to exit.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Quanotra.Banking.Shell.Tests
{
    /// <summary>The shell started as a program: its options, and the quit and shutdown routes that end it.</summary>
    public sealed class ShellProcessTests
    {
        private static readonly string ShellDll = Path.Combine(AppContext.BaseDirectory, "Quanotra.Banking.Shell.dll");

        [Fact]
        public void HelpAndVersionArePrintedAndTheShellExits()
        {
            Assert.Contains("-l,--launch", Run("--help"));
            Assert.Contains("Release, Version: 1.0.0", Run("--version"));
        }

        [Theory]
        [InlineData("quit")]
        [InlineData("shutdown")]
        public async Task QuitAndShutdownEndTheShell(string route)
        {
            var announces = new BlockingCollection<string>();
            var own = $"http://127.0.0.1:{ShellHost.FreePort()}/";
            using var listener = ShellHost.Listen(own, announces.Add);
            // The announce URL points at this test's listener, whose handler adds each body to
            // announces.
            using var shell = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { ShellDll, "--launch", "--announce", own + "announce" }, RedirectStandardOutput = true, RedirectStandardInput = true });

            Assert.True(announces.TryTake(out var json, TimeSpan.FromSeconds(60)));
            var announce = JsonDocument.Parse(json).RootElement;
            // GetString throws unless Host, Port and ShutdownRoute are JSON strings.
            var shutdown = $"http://{announce.GetProperty("Host").GetString()}:{announce.GetProperty("Port").GetString()}{announce.GetProperty("ShutdownRoute").GetString()}";
            using var client = new HttpClient();
            // Quit is a GET on the URL with shutdown replaced by quit; shutdown is a POST whose
            // body gives a callback URL.
            var response = route == "quit"
                ? await client.GetAsync(shutdown.Replace("shutdown", "quit"))
                : await client.PostAsync(shutdown, new StringContent(JsonSerializer.Serialize(new { Url = own + "callback" }), Encoding.UTF8));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var exited = shell.WaitForExit(40_000);
            if (!exited)
            {
                // Kills the whole process tree so a hung shell does not outlive the failing test.
                shell.Kill(true);
            }
            Assert.True(exited);
        }

        private static string Run(string option)
        {
            using var shell = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { ShellDll, option }, RedirectStandardOutput = true });
            // Reading all output before waiting keeps the child from blocking on a full pipe.
            var output = shell.StandardOutput.ReadToEnd();
            Assert.True(shell.WaitForExit(60_000));
            Assert.Equal(0, shell.ExitCode);
            return output;
        }
    }
}
