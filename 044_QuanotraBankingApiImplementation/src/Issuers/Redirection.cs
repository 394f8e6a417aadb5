/*
 * Lets several issuer instances that share one data folder act as one. An instance becomes master
 * by writing its Urls as JSON into a share file, and the others forward commands, queries and
 * query aborts over HTTP to the URLs read from that file. Command redirection holds an exclusive
 * file lock while it reads the file and forwards. When the file is missing, names this instance,
 * or the master rejects the command, this instance takes mastership and handles the command
 * itself. Query and abort redirection only read the file and fall back to local handling on
 * failure. Disposing a master deletes the file.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Storage.File;
using System.Net;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Storage.Log;
using System.Threading;
using Quanotra.Banking.Base.Config;
using Newtonsoft.Json;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    /// <summary>
    /// Helper class that takes care of redirecting an issuer's command and query reception if needed.
    /// This is needed when multiple instances of the issuer are running in a shared environment.
    /// Only one instance (the master) can treat commands and acknowledges. Other instances must redirect
    /// a received command to this master instance through a HTTP POST request.
    /// </summary>
    internal sealed class Redirection : IDisposable
    {
        /// <summary>
        /// IsIssuerMaster starts false and only TryBecomeMaster sets it, so each shared instance is
        /// a follower until a command redirection attempt promotes it.
        /// </summary>
        public Redirection(string identification, string dataPath, Urls urls, bool shared, ISecurityInfo securityInfo)
        {
            this.Identification = identification;
            this.DataPath = dataPath;
            this.IsIssuerMaster = false;
            this.Urls = urls;
            this.Shared = shared;
            this.SecurityInfo = securityInfo;
        }

        public bool TryRedirectCommand(ICommand command)
        {
            // Returning false tells the caller to run the command locally: unshared instances
            // never redirect, and a master never forwards to itself.
            if (!this.Shared || this.IsIssuerMaster)
            {
                return false;
            }

            // The incoming context is saved so it can be put back if the master refuses the
            // command.
            IDisposable lock_ = null;
            var ctxt = command.Context;
            
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var fileReader = InterfaceProvider.Provide<IFileReader>();

                var urlsPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameShort);
                var urlsLockPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameLockShort);
                
                // urls.lock is held, blocking on .Result, for the whole read, forward and possible
                // takeover. The wait is the 5000 ms redirection timeout plus 500, i.e. 5500 ms,
                // which exceeds the 5000 ms given to the forwarding call made under the same lock.
                lock_ = fileSystem.AccessFileExclusive(command.UserConfig, urlsLockPath, Redirection.RedirectionTimeout + 500).Result;

                // No urls file means there is no master yet, so this instance claims the role and
                // keeps the command.
                if (!fileSystem.FileExists(command.UserConfig, urlsPath))
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, "Api::Redirection - Command file does not exist");
                    this.TryBecomeMaster(command.UserConfig, urlsPath);
                    return false;
                }

                var masterUrls = this.GetMasterUrls(command.UserConfig, urlsPath);

                // A file naming this instance's own command URL is reclaimed, instead of the
                // command being forwarded to itself.
                if (masterUrls.CommandUrl == this.Urls.CommandUrl)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, "Api::Redirection - Found command file with same url");
                    this.TryBecomeMaster(command.UserConfig, urlsPath);
                    return false;
                }

                InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, 
                    "Api::Redirection - Redirecting command {0}, from [{1}, {2}] to [{3}, {4}]", 
                    command.Type, 
                    this.Urls.CommandUrl, this.Urls.InstanceId, 
                    masterUrls.CommandUrl, masterUrls.InstanceId);
                
                // The forwarded command carries the master's instance id and the redirection flag.
                // A null context is replaced by a new Context holding the same two values.
                command.Context = command.Context == null
                    ? new Context(masterUrls.InstanceId, true)
                    : command.Context.WithInstanceId(masterUrls.InstanceId).WithRedirection(true);

                var result = InterfaceProvider.Provide<INetworkClient>().SendJsonAsync(
                    masterUrls.CommandUrl,
                    command,
                    CancellationToken.None,
                    Redirection.RedirectionTimeout,
                    false,
                    this.SecurityInfo).Result;

                if (result.Item1 != HttpStatusCode.OK)
                {
                    // A 417 whose body mentions a slow request becomes a
                    // SlowCommunicationException, which the first catch rethrows without wrapping.
                    if (result.Item1 == HttpStatusCode.ExpectationFailed && result.Item2.Contains("request has taken too long"))
                    {
                        throw new SlowCommunicationException("Command redirection timeout expired", null);
                    }

                    // Any other refusal restores the original context. This instance then takes
                    // mastership and runs the command locally.
                    command.Context = ctxt;

                    InterfaceProvider.Provide<ILogger>().WriteLine(
                        command.UserConfig,
                        "Api::Redirection - Cannot redirect to master, status code: {0}, error: {1}",
                        result.Item1.ToString(),
                        result.Item2);

                    this.TryBecomeMaster(command.UserConfig, urlsPath);
                    return false;
                }

                return true;
            }
            catch (SlowCommunicationException)
            {
                throw;
            }
            catch(Exception e)
            {
                // Everything else, such as lock, file or network failures, is wrapped in a
                // RedirectionErrorException with the cause kept as the inner exception.
                throw new RedirectionErrorException("Unknown error during command redirection", e);
            }
            finally
            {
                // Runs on every path, including the early returns, so an acquired urls.lock is
                // released.
                lock_?.Dispose();
            }
        }

        public bool TryRedirectQuery(IQuery query)
        {
            // Queries are checked even on a master, which only stops forwarding because its own
            // query URL matches the one in the file.
            if (!this.Shared)
            {
                return false;
            }

            var ctxt = query.Context;

            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var fileReader = InterfaceProvider.Provide<IFileReader>();

                var urlsPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameShort);
                var urlsLockPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameLockShort);

                // Read without urls.lock and with no user config; a missing or broken file yields
                // empty URLs.
                var masterUrls = this.GetMasterUrls(null, urlsPath);

                if (masterUrls.QueryUrl == this.Urls.QueryUrl)
                {
                    return false;
                }

                query.Context = query.Context == null
                    ? new Context(masterUrls.InstanceId, true)
                    : query.Context.WithInstanceId(masterUrls.InstanceId).WithRedirection(true);

                var result = InterfaceProvider.Provide<INetworkClient>().SendJsonAsync(
                    masterUrls.QueryUrl,
                    query,
                    CancellationToken.None,
                    Redirection.RedirectionTimeout,
                    false,
                    this.SecurityInfo).Result;

                if (result.Item1 != HttpStatusCode.OK)
                {
                    InterfaceProvider.Provide<ILogger>().WriteGlobal(
                        "Api::Redirection - Error sending query to master: status code: {0}, error: {1}",
                        result.Item1.ToString(),
                        result.Item2);

                    // Restoring the context lets the caller answer the query locally, as if no
                    // redirection had been tried.
                    query.Context = ctxt;

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Exceptions are logged and end in the same local fallback, rather than being
                // thrown to the caller.
                query.Context = ctxt;

                InterfaceProvider.Provide<ILogger>().WriteCrash(e, "error during query redirection mechanism");

                return false;
            }                        
        }

        public bool TryRedirectQueryAbort(IQueryAbort queryAbort)
        {
            if (!this.Shared)
            {
                return false;
            }

            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var fileReader = InterfaceProvider.Provide<IFileReader>();

                var urlsPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameShort);
                var urlsLockPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameLockShort);

                var masterUrls = this.GetMasterUrls(null, urlsPath);

                if (masterUrls.QueryAbortUrl == this.Urls.QueryAbortUrl)
                {
                    return false;
                }

                // The abort is sent as returned by WithInstanceId and WithRedirection, marked with
                // the master's instance id and the redirection flag. The queryAbort variable
                // itself is not reassigned.
                var result = InterfaceProvider.Provide<INetworkClient>().SendJsonAsync(
                    masterUrls.QueryAbortUrl,
                    queryAbort.WithInstanceId(masterUrls.InstanceId).WithRedirection(true),
                    CancellationToken.None,
                    Redirection.RedirectionTimeout,
                    false,
                    this.SecurityInfo).Result;

                if (result.Item1 != HttpStatusCode.OK)
                {
                    InterfaceProvider.Provide<ILogger>().WriteGlobal(
                        "Api::Redirection - Error sending queryAbort to master: status code: {0}, error: {1}",
                        result.Item1.ToString(),
                        result.Item2);

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(e, "error during query abort redirection mechanism");

                return false;
            }
        }

        public void Dispose()
        {
            // Only a shared master deletes the urls file, under urls.lock, so later command
            // redirections on other instances find no file and one of them takes mastership.
            // Errors are logged, not thrown.
            if (this.Shared && this.IsIssuerMaster)
            {
                IDisposable lock_ = null;

                try
                {
                    var fileSystem = InterfaceProvider.Provide<IFileSystem>();

                    var urlsPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameShort);
                    var urlsLockPath = this.GetAbsoluteShareFilePath(Redirection.UrlsFileNameLockShort);
                    
                    // Casting null to IUserConfig picks that overload with no user config, since
                    // no command is at hand here.
                    lock_ = fileSystem.AccessFileExclusive((IUserConfig)null, urlsLockPath, Redirection.RedirectionTimeout + 500).Result;

                    if (fileSystem.FileExists((IUserConfig)null, urlsPath))
                    {
                        fileSystem.DeleteFile((IUserConfig)null, urlsPath);
                    }
                }
                catch (Exception e)
                {
                    InterfaceProvider.Provide<ILogger>().WriteCrash(e, "error during redirection mechanism disposing");
                }
                finally
                {
                    lock_?.Dispose();
                }
            }
        }

        /// <summary>
        /// Called from TryRedirectCommand while it holds urls.lock. Writes this instance's Urls as
        /// JSON into the urls file and marks this instance as master. issuer.lock is taken with a
        /// wait of 0 and released when the method ends. Share and issuer.lock here are relative
        /// paths passed with the command's config, unlike the absolute share folder built under
        /// DataPath.
        /// </summary>
        private void TryBecomeMaster(IUserConfig config, string urlsPath)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var fileWriter = InterfaceProvider.Provide<IFileWriter>();
            var logger = InterfaceProvider.Provide<ILogger>();

            logger.WriteLine(config, "Api::Redirection - Trying becoming master with [{0}, {1}]", this.Urls.CommandUrl, this.Urls.InstanceId);

            if (!fileSystem.FolderExists(config, "Share"))
            {
                fileSystem.CreateFolder(config, "Share");
            }

            var issuerLockPath = fileSystem.CombinePath("Share", "issuer.lock");
            using var lock_ = fileSystem.AccessFileExclusive(config, issuerLockPath, 0).Result;

            fileWriter.Write(config, urlsPath, JsonConvert.SerializeObject(this.Urls).ToUTF8Bytes());

            this.IsIssuerMaster = true;
        }

        /// <summary>
        /// A missing, blank, unparsable or incomplete file gives Urls with a fresh random id and
        /// empty URLs, so callers just compare URLs instead of handling errors. A non-empty URL of
        /// this instance never matches it.
        /// </summary>
        private Urls GetMasterUrls(IUserConfig config, string urlsPath)
        {
            try
            {
                var fileReader = InterfaceProvider.Provide<IFileReader>();
                var content = fileReader.Read(config, urlsPath);
                if (string.IsNullOrWhiteSpace(content))
                {
                    return new Urls(Guid.NewGuid(), string.Empty, string.Empty, string.Empty);
                }

                var urls = JsonConvert.DeserializeObject<Urls>(content);
                if (string.IsNullOrWhiteSpace(urls.CommandUrl) || string.IsNullOrWhiteSpace(urls.QueryUrl) || string.IsNullOrWhiteSpace(urls.QueryAbortUrl))
                {
                    return new Urls(Guid.NewGuid(), string.Empty, string.Empty, string.Empty);
                }

                return urls;
            }
            catch(Exception)
            {
                // If some problem occurred while reading the file, we return an empty Urls object
                return new Urls(Guid.NewGuid(), string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Builds DataPath/Issuers/Identification/Share/fileName, creating the folder first if
        /// needed, so each issuer id has its own urls and lock files.
        /// </summary>
        private string GetAbsoluteShareFilePath(string fileName)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            var shareFolderPath = fileSystem.CombinePath(this.DataPath, "Issuers", this.Identification, "Share");

            if (!fileSystem.FolderExists((IUserConfig)null, shareFolderPath))
            {
                fileSystem.CreateFolder((IUserConfig)null, shareFolderPath);
            }

            var path = fileSystem.CombinePath(shareFolderPath, fileName);

            return path;
        }

        private const string UrlsFileNameShort = "urls";
        private const string UrlsFileNameLockShort = "urls.lock";

        private readonly Urls Urls;
        private readonly string Identification;
        private readonly string DataPath;
        private readonly bool Shared;
        private readonly ISecurityInfo SecurityInfo;
        /// <summary>
        /// Used as the HTTP timeout for every forward and, plus 500 ms, as the wait for urls.lock.
        /// </summary>
        private static readonly int RedirectionTimeout = 5000; // in milliseconds
        /// <summary>
        /// The only mutable field: set by TryBecomeMaster and read by TryRedirectCommand and
        /// Dispose.
        /// </summary>
        private bool IsIssuerMaster;
    }
}
