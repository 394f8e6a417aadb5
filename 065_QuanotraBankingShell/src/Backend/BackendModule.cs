/*
 * A lazily created singleton that owns the BackendServer and exposes static request delegates,
 * which routing binds to endpoints. Start records the instance id and builds the server with the
 * full URLs for exec, query and query abort. The delegates reach the server through Instance and
 * use null-conditional calls, so before Start they do nothing with it. Commands, queries, aborts,
 * shutdowns and pings pass through DispatchHelper with a label, a JSON parser, a short
 * description, an authorization check and a dispatch action. Echo, logs, quit and announce handle
 * the request directly and log any exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Shell.Communication;
using Quanotra.Banking.Shell.Communication.Announce;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;

using Microsoft.AspNetCore.Http;

using Newtonsoft.Json;

namespace Quanotra.Banking.Shell.Backend
{
    class BackendModule : IDisposable
    {
        /// <summary>
        /// Must run before the delegates can reach a server. The timeout is passed through to
        /// BackendServer unchanged.
        /// </summary>
        public void Start(Guid instanceId, Config.ServerConfig config, int timeout)
        {
            this.InstanceId = instanceId;
            this.Server = new BackendServer(
                this.InstanceId,
                config.GetFullRoute(config.ExecVerb),
                config.GetFullRoute(config.QueryVerb),
                config.GetFullRoute(config.QueryAbortVerb),
                timeout);
            this.Server.Start();
        }

        public void Dispose()
        {
            this.Server?.Dispose();
        }

        /// <summary>
        /// The instance is created on first access and reused after that.
        /// </summary>
        public static BackendModule Instance
        {
            get
            {
                if (BackendModule.instance == null)
                {
                    BackendModule.instance = new BackendModule();
                }
                return BackendModule.instance;
            }
        }
        private BackendModule()
        {
        }

        /// <summary>
        /// A null context passes, and so does a context with no instance id. Only a context whose
        /// id differs from the one given to Start is rejected. For example, a command carrying
        /// another instance's Guid yields false.
        /// </summary>
        private bool IsAuthorized(IContext context)
        {
            if (context != null)
            {
                if (context.InstanceId.HasValue)
                {
                    if (context.InstanceId.Value != this.InstanceId)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Replies with seven lines of server details. Secure is "True" only when security info is
        /// set, and Shared and Debug are formatted directly from the options.
        /// </summary>
        public static RequestDelegate Echo = async (HttpContext c) =>
        {
            try
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Received Echo request");
                BackendModule.Instance.Server?.RestartTimer();

                var version = InterfaceProvider
                    .Provide<IServiceFactory>()
                    .GetCompleteApiVersion();
                
                var userName = InterfaceProvider
                    .Provide<IPlatform>()
                    .GetUserName();
                var processId = Process.GetCurrentProcess().Id;
                var secure = ProgramOptions.Instance.SecurityInfo != null ? "True" : "False";

                await c.Response.WriteAsync(string.Format(
                    "Quanotra Banking Server{0}Version: {1}{0}Instance Id: {2}{0}Process Id: {3}{0}Username: {4}{0}Shared: {5}{0}Secure: {6}{0}Debug: {7}",
                    Environment.NewLine, version, 
                    BackendModule.Instance.InstanceId, processId, userName,
                    ProgramOptions.Instance.Shared, secure, ProgramOptions.Instance.Debug));
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Cannot process echo request");
            }
        };

        /// <summary>
        /// When ShowMessages is off, nothing is written and the response body stays empty.
        /// </summary>
        public static RequestDelegate Logs = async (HttpContext c) =>
        {
            try
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Received Logs request");
                BackendModule.Instance.Server?.RestartTimer();

                if (ProgramOptions.Instance.ShowMessages)
                {
                    await c.Response.WriteAsync(NetworkLogger.Instance.GetLogs());
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Cannot process logs request");
            }
        };

        /// <summary>
        /// Disposes the server without clearing the reference. The awaited completed task only
        /// gives the async lambda an await.
        /// </summary>
        public static RequestDelegate Quit = async (HttpContext c) =>
        {
            try
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Received Quit request");
                BackendModule.Instance.Server?.Dispose();
                await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Cannot process quit request");
            }
        };

        /// <summary>
        /// The description keeps only the first 8 characters of the Guid in "D" form. For example,
        /// "1a2b3c4d-..., " is followed by the type and the user config URL.
        /// </summary>
        public static RequestDelegate ExecCommand = async (HttpContext c) =>
        {
            await DispatchHelper.Instance.DispatchRequest("command", c,
                data =>  InterfaceProvider
                    .Provide<ICommandFactory>()
                    .CreateFromJson(data),
                command => command.Identification.ToString("D").Substring(0, 8) + "-..., "
                    + command.Type.ToString() + ", " + command.UserConfig.Url,
                command => BackendModule.Instance.IsAuthorized(command.Context),
                command => BackendModule.Instance.Server?.DispatchCommand(command));
        };

        public static RequestDelegate ExecQuery = async (HttpContext c) =>
        {
            await DispatchHelper.Instance.DispatchRequest("query", c,
                data => InterfaceProvider.Provide<IQueryFactory>()
                    .CreateFromJson(data),
                query => query.QueryId + ", " + query.Type.ToString() + ", " + query.ResultUrl,
                query => BackendModule.Instance.IsAuthorized(query.Context),
                query => BackendModule.Instance.Server?.DispatchQuery(query));
        };

        /// <summary>
        /// The description is just the query id. Authorization uses the abort's own context.
        /// </summary>
        public static RequestDelegate AbortQuery = async (HttpContext c) =>
        {
            await DispatchHelper.Instance.DispatchRequest("query abort", c,
                data => InterfaceProvider.Provide<IQueryAbortFactory>()
                    .CreateFromJson(data),
                queryAbort => queryAbort.QueryId.ToString(),
                queryAbort => BackendModule.Instance.IsAuthorized(queryAbort.Context),
                queryAbort => BackendModule.Instance.Server?.DispatchAbortQuery(queryAbort));
        };

        /// <summary>
        /// The parser also logs the sender's URL. Authorization always returns true here, so any
        /// caller may request a shutdown.
        /// </summary>
        public static RequestDelegate Shutdown = async (HttpContext c) =>
        {
            await DispatchHelper.Instance.DispatchRequest("shutdown", c,
                data =>
                {
                    var shutdownReq = JsonConvert.DeserializeObject<ShutdownRequest>(data);
                    InterfaceProvider
                        .Provide<ILogger>()
                        .WriteGlobal("Received Shutdown request from url {0}", shutdownReq.Url);
                    return shutdownReq;
                },
                shutdown => shutdown.Url,
                shutdown => true,
                shutdown => BackendModule.Instance.Server?.Shutdown(shutdown));
        };

        /// <summary>
        /// Authorization always returns true, and the URL alone is used as the description.
        /// </summary>
        public static RequestDelegate Ping = async (HttpContext c) =>
        {
            await DispatchHelper.Instance.DispatchRequest("ping", c,
                data => JsonConvert.DeserializeObject<PingRequest>(data),
                ping => ping.Url,
                ping => true,
                ping => BackendModule.Instance.Server?.Ping(ping));
        };

        /// <summary>
        /// Reads the whole body as JSON, builds the request with AnnounceRequestFactory and hands
        /// it to the server's announce path. Any failure is logged as a crash and nothing is
        /// written to the response.
        /// </summary>
        public static RequestDelegate Announce = async (HttpContext c) =>
        {
            try
            {
                var request = await new StreamReader(c.Request.Body).ReadToEndAsync();
                var announceRequest = new AnnounceRequestFactory().CreateFromJson(request);

                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Received Announce request to url {0}", announceRequest.AnnounceUrl);

                await BackendModule.Instance.Server?.Announce(announceRequest);
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Cannot send redirected announcing request");
            }
            return;
        };

        private static BackendModule instance;

        /// <summary>
        /// Set by Start and read by every delegate through Instance.
        /// </summary>
        private BackendServer Server;
        private Guid InstanceId;
    }
}
