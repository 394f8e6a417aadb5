using Newtonsoft.Json;
using Quanotra.Account.Communication;
using Quanotra.Account.Model;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Configuration.Model;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Mandate.Store;
using Quanotra.Sync.Client.Environment;
using Quanotra.Sync.Client.Environment.Host;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Sync.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Cresus
{
    /// <summary>
    /// Command-line start: the first argument is the command, SyncEnvironment.Compose prepares it
    /// with CommandParser, and the command runs through SyncEngine.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// No cancellation token is ever passed, so every service call runs to completion.
        /// </summary>
        private static readonly CancellationToken ct = CancellationToken.None;

        public static async Task<int> Main(string[] args)
        {
            // Settings are loaded before any command runs. set-auth and set-id-srv-uri then write
            // back the stored settings with only their own value changed. Without the file, the
            // defaults stay.
            var settingsPath = Path.Combine(LocalStore.Current.SyncFolder, "sync.settings");
            if (File.Exists(settingsPath))
            {
                JsonConvert.PopulateObject(File.ReadAllText(settingsPath), SyncConfiguration.Current);
            }

            // Exit codes are 0 on success, 2 for a SyncException (printed with its error code),
            // and 1 for any other exception.
            try
            {
                // With no argument the help text is printed. The remaining arguments are passed on
                // without the command.
                await Run(args.Length > 0 ? args[0] : "help", args.Skip(1).ToArray(), settingsPath);
                return 0;
            }
            catch (SyncException e)
            {
                Console.Error.WriteLine($"{e.ErrorCode}: {e.Message}");
                return 2;
            }
            catch (System.Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static async Task Run(string command, string[] args, string settingsPath)
        {
            // These commands are handled before SyncEnvironment.Compose, so they work without an
            // account or a selected configuration.
            switch (command)
            {
                case "set-auth":
                    SyncConfiguration.Current.Auth = Enum.Parse<AuthType>(args[0]);
                    File.WriteAllText(settingsPath, SyncConfiguration.Current.Serialize());
                    return;
                case "set-id-srv-uri":
                    SyncConfiguration.Current.IdsSrvUri = new Uri(args[0]);
                    File.WriteAllText(settingsPath, SyncConfiguration.Current.Serialize());
                    return;
                case "buckets":
                    foreach (var config in await ConfigCatalog.GetAllConfigurations())
                    {
                        Console.WriteLine($"{config.Id}\t{config.Name}");
                    }
                    return;
                case "is-attached":
                    var path = Path.GetFullPath(args[0]);
                    var machineId = new HostInfo().MachineId;
                    // The full path of the given file is compared with Path.Combine(Path,
                    // FullName) of each folder this machine holds. The first matching
                    // configuration wins.
                    var owner = (await ConfigCatalog.GetAllConfigurations(false)).Cast<ConfigurationInfo>()
                        .FirstOrDefault(c => c.Shared.GetLocal(machineId)?.Folders.Any(f => Path.Combine(f.Path, f.FullName) == path) == true);
                    Console.WriteLine(owner?.Id ?? "no");
                    return;
                case "sync-all":
                    foreach (var config in await ConfigCatalog.GetAllConfigurations())
                    {
                        // Each configuration goes through the normal sync path with its id as the
                        // argument. An exception stops the remaining ones.
                        await Run("sync", new[] { config.Id }, settingsPath);
                    }
                    return;
            }

            // The first argument, or null when there is none, tells the environment which
            // configuration or ticket the command works on.
            var environment = new SyncEnvironment(command, args.FirstOrDefault());
            await environment.Compose();
            var accountManager = environment.Resolver.Resolve<IAccountManager>();
            var accountService = environment.Resolver.Resolve<IAccountService>();

            switch (command)
            {
                case "help":
                    Console.WriteLine("help | set-auth <None|Libcreact|OAuthV1|OAuthV2> | set-id-srv-uri <uri> | login <user> <password> | get-user | logout");
                    Console.WriteLine("create <name> <file>... | buckets | register <ticket> | save|share <id> <ticket> | is-attached <file>");
                    Console.WriteLine("sync <id> | sync @GestionPE <file> | sync-all | attach|detach <id> <file> | migrate|fix-path <id> <old file> <new file>");
                    return;
                case "login":
                    accountManager.SaveToken(args[0], args[1]);
                    await LoginVerifier.Verify(SyncConfiguration.Current.ServerUri.ToString(), NLog.LogManager.GetCurrentClassLogger(), environment, accountManager);
                    Console.WriteLine(accountManager.GetUserMail());
                    return;
                case "get-user":
                    await accountService.AccountGetter(ct).GetResult(ct);
                    Console.WriteLine(accountManager.GetUserMail());
                    return;
                case "logout":
                    await accountService.AccountLogout(ct).GetResult(ct);
                    accountManager.RemoveToken();
                    return;
                case "create":
                    // The local configuration id is a new GUID, separate from the bucket id the
                    // server returns.
                    var id = Guid.NewGuid().ToString();
                    var description = new BucketDescription(null, args[0], "", environment.UserMail, BucketStatus.Enabled, 0);
                    var created = await environment.Resolver.Resolve<IBucketStoreService>().CreateBucket(description, ct).GetResult(ct);
                    // The "N" format gives 32 hex digits with no dashes.
                    var connection = new ConnectionInfo(created.BucketId, Guid.NewGuid().ToString("N"), SyncConfiguration.Current.ServerUri.ToString());
                    ConfigCatalog.CreateNewConfiguration(id);
                    await new SettingsStore(ConfigCatalog.GetConfigPath(id))
                        .Save(new ConfigurationInfo(connection, new SharedInfo(new List<MachineInfo>(), new List<string>()), id, args[0], ""));
                    // Each file is attached through a full recursive Run, which composes a fresh
                    // environment for the new id.
                    foreach (var file in args.Skip(1))
                    {
                        await Run("attach", new[] { id, file }, settingsPath);
                    }
                    Console.WriteLine(id);
                    return;
                // This only matches when the id is the GestionPE one. Any other sync falls through
                // to the engine below.
                case "sync" when args[0] == PrivateKeys.GestionPEId:
                    await new Processors.GestoinPE.CresusPEProcessor(Path.GetFullPath(args[1])).Sync();
                    return;
                case "register":
                    Console.WriteLine(environment.Configuration.Id);
                    return;
                case "save":
                case "share":
                    // The ticket carries the environment type and is written as JSON to the path
                    // in the second argument.
                    var ticket = ConfigCatalog.PrepareConfigurationForTicket(environment.Configuration.With(type: environment.Type));
                    File.WriteAllText(args[1], JsonConvert.SerializeObject(ticket));
                    return;
            }

            // The engine is created only for commands not handled above. An unknown command
            // therefore still composes and builds an engine before it is rejected.
            var engine = await SyncEngineCreator.Create(environment);
            switch (command)
            {
                case "sync":
                    await engine.SyncFolders(ct);
                    return;
                case "attach":
                    await engine.Attach(Path.GetFullPath(args[1]), false, false, ct);
                    return;
                case "detach":
                    await engine.Detach(Path.GetFullPath(args[1]), false, ct);
                    return;
                case "migrate":
                case "fix-path":
                    // fix-path differs from migrate only in passing true as the fourth argument.
                    // Both paths are made absolute first.
                    await engine.Migrate(Path.GetFullPath(args[1]), Path.GetFullPath(args[2]), false, command == "fix-path", ct);
                    return;
                default:
                    throw new ArgumentException($"Unknown command '{command}', see help.");
            }
        }
    }
}
