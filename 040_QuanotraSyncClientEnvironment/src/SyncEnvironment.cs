/*
 * Builds what one sync command needs: the mandate configuration, the account manager for the
 * configured auth type, a container of file system, compression, crypto and server services, and a
 * BucketAgent on top of that container. Compose must run before the properties are used. It
 * follows the flags from CommandParser in a fixed order, because the container needs the account
 * manager and the token validator, and the agent needs the container. Local mandates get a
 * container with local bucket services in place of the remote ones.
 */
using Alririo.Localization;
using Quanotra.Account.Common;
using Quanotra.Account.Communication;
using Quanotra.Account.Model;
using Quanotra.Bucket.Agent;
using Quanotra.Bucket.BucketStore;
using Quanotra.Bucket.Compression;
using Quanotra.Bucket.Crypto;
using Quanotra.Bucket.LocalBucketStore;
using Quanotra.Bucket.ModelClient;
using Quanotra.Configuration.Model;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Mandate.Store;
using Quanotra.Sync.Client.Environment.Host;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Utility;
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.Crypto.Model;
using Quanotra.Utility.Ioc;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;
using Quanotra.Utility.IO.Platform.Win32;
using NGettext;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Environment
{
    public class SyncEnvironment
    {
        /// <summary>
        /// Server address: Compose sets it from the global ServerUri, and InitializeConfiguration
        /// then replaces it with the configuration's service URI.
        /// </summary>
        private Uri uri;
        private IAccountManager accountManager;
        private readonly string command;
        /// <summary>
        /// configId and configPath both start as the constructor's mandateInfo. configPath is
        /// replaced by the catalog path when the configuration is resolved by id, and by the path
        /// of the copied file after CreateNewConfig.
        /// </summary>
        private readonly string configId;
        private string configPath;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public SyncEnvironment(string command, string mandateInfo, MandateType type = MandateType.Shared)
        {
            this.command = command;
            this.configId = this.configPath = mandateInfo;
            this.Warning = new Dictionary<string, string>();
            // The mail stays "Anonymous" when no login check runs, or when a local mandate has no
            // readable user mail.
            this.UserMail = "Anonymous";
            this.Type = type;
        }

        /// <summary>
        /// Compared with the signature read from a ticket that failed to load, to tell a version
        /// mismatch from a corrupted file. Its 8 characters match the length that
        /// InitializeConfiguration extracts.
        /// </summary>
        public string FileSignature { get; } = "crsync-6";

        public async Task Compose()
        {
            PreparationBeforeExecution preparation = CommandParser.Parse(this.command);
            // The GestionPE mandate id overrides the command's flags with the all-false set.
            if (this.configId == PrivateKeys.GestionPEId)
            {
                preparation = CommandParser.ParseGestionPE();
            }

            // Store is cleared so that it stays null unless a configuration is loaded or
            // registered during this call.
            this.Store = null;
            this.uri = Sync.Common.SyncConfiguration.Current.ServerUri;

            if (preparation.ConfigId || preparation.ConfigPath)
            {
                // This has to run first, because it sets uri, Store, Type and Configuration, which
                // the resolver, CreateNewConfig and the folder check read later.
                await this.InitializeConfiguration(preparation.ConfigId, this.command);
            }

            switch (Sync.Common.SyncConfiguration.Current.Auth)
            {
                case AuthType.Libcreact:
                    this.accountManager = new Account.Libcreact.AccountManager();
                    break;
                case AuthType.OAuthV1:
                    this.accountManager = new Account.OAuth.AccountManager();
                    break;
                case AuthType.OAuthV2:
                    this.accountManager = new Account.OAuthV2.AccountManager();
                    TokenValidator.PartoutRootUrl = Sync.Common.SyncConfiguration.Current.IdsSrvUri.ToString();
                    // The validator is created only for account or login checks. AccountService
                    // later passes this.TokenValidator, which otherwise stays null.
                    if (preparation.AccountCommand || preparation.CheckLogin)
                    {
                        try
                        {
                            this.TokenValidator = new TokenValidator();
                        }
                        catch (System.Exception)
                        {
                            // A local mandate tolerates an unreachable login server and continues
                            // without a validator.
                            if (this.Type != MandateType.Local)
                            {
                                throw new System.Exception(SyncEnvironment.Catalog.GetString("Can't connect to login server"));
                            }
                        }
                    }
                    break;
            }

            // CreateNewConfig reads Configuration.Id, so a configuration must already have been
            // loaded above.
            if (preparation.CheckConfigurationAlreadySaved)
            {
                await this.CreateNewConfig();
            }

            // The resolver is built after the account manager and validator because its containers
            // register and use them. The agent is then created from the finished resolver.
            this.CreateResolver();
            this.CreateAgent();

            if (preparation.CheckLogin)
            {
                // A non-local mandate must have a readable user mail and pass LoginVerifier, which
                // may leave User null when no new login was needed. A local mandate only tries to
                // read the mail.
                if (this.Type != MandateType.Local)
                {
                    try
                    {
                        this.UserMail = this.accountManager.GetUserMail();
                    }
                    catch (System.Exception)
                    {
                        throw new SyncException("User not logged in", ErrorCode.Login);
                    }

                    this.User = await LoginVerifier.Verify(this.uri.ToString(), SyncEnvironment.logger, this, this.accountManager);
                }
                else
                {
                    try
                    {
                        this.UserMail = this.accountManager.GetUserMail();
                    }
                    catch (System.Exception)
                    {
                        // not logged; do nothing
                    }
                }
            }

            if (preparation.CheckMandateFoldersPresence)
            {
                // CheckExistFolders resolves IHostInfo from the resolver, so it has to run after
                // CreateResolver.
                this.CheckExistFolders(this.Configuration);
            }

            Quanotra.Utility.Trace.WriteLine($">>>> Sync.Environment(\n\tconfiguration -> {this.Configuration}\n\tengine -> {this.Resolver?.ToString()})");
        }

        public ConfigurationInfo Configuration { get; private set; }
        public IResolver Resolver { get; private set; }
        public BucketAgent Agent { get; private set; }
        public IUser User { get; private set; }
        public string UserMail { get; private set; }
        public TokenValidator TokenValidator { get; private set; }
        public SettingsStore Store { get; private set; }
        public MandateType Type { get; private set; }
        public Dictionary<string, string> Warning { get; }

        /// <summary>
        /// Loads the configuration and derives uri, Store and Type from it. Any failure is rethrown
        /// as a WrongTicket SyncException whose message says either that the file's signature
        /// differs from FileSignature or that the file is corrupted.
        /// </summary>
        private async Task InitializeConfiguration(bool configId, string command)
        {
            // With configId set, mandateInfo is an id looked up in ConfigCatalog. Otherwise
            // mandateInfo is used directly as the file path.
            if (configId)
            {
                this.configPath = ConfigCatalog.GetConfigPath(this.configId);
            }

            string fileName = Path.GetFileName(this.configPath);

            try
            {
                this.Configuration = await ConfigCatalog.GetConfig(this.configPath);

                this.uri = new Uri(this.Configuration.Connection.ServiceUri);
                this.Store = new SettingsStore(this.configPath);

                // The "share" command forces Shared so the ticket cannot change the mandate type.
                if (!command.Equals("share")) // synchronization ticket should not change mandate type
                {
                    this.Type = this.Configuration.Type;
                }
                else
                {
                    this.Type = MandateType.Shared;
                }

                // A ticket for a local mandate is refused for registration.
                if (command.Equals("register") && this.Configuration.Type == MandateType.Local)
                {
                    throw new SyncException(SyncEnvironment.Catalog.GetString("Ticket {0} is a local mandate and can't be registered", fileName),
                                            ErrorCode.WrongTicket);
                }
            }
            catch (System.Exception)
            {
                // If the file cannot be read, content stays empty, IndexOf returns -1 and the
                // corrupted message is used.
                string content = string.Empty;
                try
                {
                    content = Quanotra.Utility.TextFile.ReadAllText(this.configPath);
                }
                catch (System.Exception)
                {
                    // unreadable file; reported as corrupted below
                }
                // file config should be located with a "FileSignature":"crsync-x" key/value pair
                int indexFileSignature = content.IndexOf("\"FileSignature\":");
                // x + 17 is the index of the value
                string fileSignature = indexFileSignature >= 0 && content.Length >= indexFileSignature + 25 ? content.Substring(indexFileSignature + 17, 8) : null;

                string message = SyncEnvironment.Catalog.GetString("File {0} corrupted", fileName);
                // The key text is 16 characters long, so the value starts at index+17, just after
                // its opening quote, and 8 characters are taken; this is why the length check uses
                // index+25. For {"FileSignature":"crsync-5",... the key is at index 1 and the
                // substring from 18 is "crsync-5". That differs from "crsync-6" and selects the
                // incompatible-version message, while a missing or matching signature keeps the
                // corrupted message.
                if (fileSignature != null && fileSignature != this.FileSignature)
                {
                    message = SyncEnvironment.Catalog.GetString("Incompatible version {0} vs {1}", fileSignature, this.FileSignature);
                }

                throw new SyncException(message, ErrorCode.WrongTicket);
            }
        }

        /// <summary>
        /// Registers the loaded ticket as a new catalog configuration. It fails with
        /// AlreadyRegistered if the id already exists. Otherwise it copies the ticket file to the
        /// catalog path, points configPath and Store at the copy and saves Configuration through
        /// that Store.
        /// </summary>
        private async Task CreateNewConfig()
        {
            string id = this.Configuration.Id;

            if (ConfigCatalog.Exist(id))
            {
                logger.Log(LogLevel.Error, "Configuration already registered");
                throw new SyncException(SyncEnvironment.Catalog.GetString("Configuration already registered"), ErrorCode.AlreadyRegistered);
            }

            ConfigCatalog.CreateNewConfiguration(id);

            string destinationPath = ConfigCatalog.GetConfigPath(id);
            TextFile.ExecuteCopyFile(this.configPath, destinationPath, true);
            // Clears attributes such as read-only or hidden on the copied file before the Store
            // saves to it.
            File.SetAttributes(destinationPath, FileAttributes.Normal);
            this.configPath = destinationPath;
            this.Store = new SettingsStore(this.configPath);

            await this.Store.Save(this.Configuration);
        }

        private void CreateResolver()
        {
            // Without a configuration, the bucket id and crypto key are empty strings.
            string bucketId = this.Configuration != null ? this.Configuration.Connection.BucketId : string.Empty;
            string cryptoKey = this.Configuration != null ? this.Configuration.Connection.CryptoKey : string.Empty;
            // Resolver is assigned before ContainerForRemoteBucket is called, because that method
            // resolves IHostInfo from this.Resolver rather than from its argument. The local
            // branch below relies on the same order.
            this.Resolver = this.CommonContainer(cryptoKey);
            this.ContainerForRemoteBucket(this.Resolver as ContainerClient, this.uri, bucketId);

            // For a local mandate the remote container just built is replaced. Each container
            // constructs its own HostInfo, which reads the settings file again.
            if (this.Type == MandateType.Local)
            {
                this.Resolver = this.EmptyContainer(cryptoKey);
                this.ContainerForLocalBucket(this.Resolver as ContainerClient, this.uri, bucketId);
            }
        }

        private void CreateAgent()
        {
            this.Agent = new BucketAgent(this.Resolver);
        }

        /// <summary>
        /// Same registrations as CommonContainer except for ZeroCompressor and ZeroEncryptor in
        /// place of GZipCompressor and BouncyEncryptor. Decompression and decryption stay the same.
        /// </summary>
        private ContainerClient EmptyContainer(string cryptoKey)
        {
            var container = new ContainerClient();

            container.Register<IFileSystem>(new Quanotra.Utility.IO.Platform.Win32.FileSystem());
            container.Register<ICompressor>(new ZeroCompressor());
            container.Register<IDecompressor>(new GenericDecompressor());
            container.Register<IEncryptor>(new ZeroEncryptor());
            container.Register<IDecryptor>(new GenericDecryptor(cryptoKey));
            container.Register<IHostInfo>(new HostInfo());
            container.Register<IAccountManager>(this.accountManager);

            return container;
        }

        private ContainerClient CommonContainer(string cryptoKey)
        {
            var container = new ContainerClient();

            container.Register<IFileSystem>(new Quanotra.Utility.IO.Platform.Win32.FileSystem());
            container.Register<ICompressor>(new GZipCompressor());
            container.Register<IDecompressor>(new GenericDecompressor());
            container.Register<IEncryptor>(new BouncyEncryptor(cryptoKey));
            container.Register<IDecryptor>(new GenericDecryptor(cryptoKey));
            // Constructing HostInfo loads or creates the machine id at once and blocks until that
            // is done.
            container.Register<IHostInfo>(new HostInfo());
            container.Register<IAccountManager>(this.accountManager);

            return container;
        }

        /// <summary>
        /// OAuthV2 receives the token validator, which is null if Compose did not create it. Other
        /// auth types receive the machine id and the current global configuration instead.
        /// </summary>
        private IAccountService AccountService(Uri uri, Guid machineId)
        {
            if (Sync.Common.SyncConfiguration.Current.Auth == AuthType.OAuthV2)
            {
                return new Quanotra.Account.Communication.RequestsOAuthV2.AccountService(uri, this.accountManager, this.TokenValidator);
            }
            else
            {
                return new Quanotra.Account.Communication.RequestsOAuth.AccountService(uri, machineId, this.accountManager, Sync.Common.SyncConfiguration.Current);
            }
        }

        /// <summary>
        /// Registers the remote bucket store, account and bucket services, all addressed by uri and
        /// this machine's id. Reading MachineId throws a SyncException if no id could be loaded or
        /// saved.
        /// </summary>
        private void ContainerForRemoteBucket(ContainerClient resolver, Uri uri, string bucketId)
        {
            var hostInfo = this.Resolver.Resolve<IHostInfo>();
            var machineId = hostInfo.MachineId;

            resolver.Register<IBucketStoreService>(new BucketStoreService(uri, machineId, accountManager, SyncConfiguration.Current));
            resolver.Register<IAccountService>(this.AccountService(uri, machineId));
            resolver.Register<IBucketService>(new BucketService(uri, bucketId, machineId, accountManager, SyncConfiguration.Current));
        }

        /// <summary>
        /// The bucket store service gets no machine id here, and the bucket service is built from
        /// the bucket id alone. The account service is the same as for remote buckets.
        /// </summary>
        private void ContainerForLocalBucket(ContainerClient resolver, Uri uri, string bucketId)
        {
            var hostInfo = this.Resolver.Resolve<IHostInfo>();
            var machineId = hostInfo.MachineId;

            resolver.Register<IBucketStoreService>(new LocalBucketStoreService(uri, accountManager, SyncConfiguration.Current));
            resolver.Register<IAccountService>(this.AccountService(uri, machineId));
            resolver.Register<IBucketService>(new LocalBucketService(bucketId));
        }

        /// <summary>
        /// Finds this machine's entry in the configuration's shared data by machine id and throws
        /// InvalidFolder at the first folder path that is not an existing directory. A null
        /// configuration, or no entry for this machine, passes without any check.
        /// </summary>
        private void CheckExistFolders(ConfigurationInfo configuration)
        {
            MachineInfo local = null;

            if (configuration != null)
            {
                var hostInfo = this.Resolver.Resolve<IHostInfo>();
                var machineId = hostInfo.MachineId;

                local = configuration.Shared.GetLocal(machineId);
            }

            if (local != null)
            {
                foreach (var folder in local.Folders)
                {
                    if (!Directory.Exists(folder.Path))
                    {
                        throw new SyncException(SyncEnvironment.Catalog.GetString("{0} path not found", folder.Path),
                                                ErrorCode.InvalidFolder);
                    }
                }
            }
        }

        /// <summary>
        /// The catalog is looked up on each access, so it follows the culture set in the
        /// configuration at that moment.
        /// </summary>
        private static ICatalog Catalog { get => CatalogRepository.Default.GetCatalog<SyncEnvironment>(Sync.Common.SyncConfiguration.Current.Culture); }
    }
}
