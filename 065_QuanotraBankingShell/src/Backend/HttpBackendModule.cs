/*
 * Hosts the local HTTP backend. Start checks or picks a port, builds and starts a Kestrel web host
 * on the loopback address, and ties the host's stop to the program lifetime token. In HTTP
 * protocol mode it also creates the BackendDispatcher that carries out commands, queries, query
 * aborts and shutdowns. The static RequestDelegate fields are the endpoint handlers, and those
 * that carry work forward pass the request to HttpDispatchHelper, which reads, parses and
 * authorizes it against this instance's InstanceId before calling the dispatcher. A shared static
 * CommunicationProblem, replaced through SimulateCommunicationProblem, can make the work endpoints
 * answer 404 or stall for a minute.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Banking.Api;
using Quanotra.Banking.Base;
using Quanotra.Banking.Shell.Communication;
using Quanotra.Banking.Storage.Log;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Quanotra.Banking.Shell.Backend
{
    /// <summary>
    /// Singleton whose host and dispatcher are created in Start and released in Dispose; the static
    /// handlers reach them through Instance.
    /// </summary>
    internal class HttpBackendModule : IDisposable
    {
        public static HttpBackendModule Instance
        {
            get
            {
                // Created lazily on first access; the constructor is private, so this property is
                // the only way to get the module.
                if (HttpBackendModule.instance is null)
                {
                    HttpBackendModule.instance = new HttpBackendModule();
                }

                return HttpBackendModule.instance;
            }
        }

        /// <summary>
        /// The host also starts when only communication logging is on, so the Logs endpoint can be
        /// reached even when another protocol carries the traffic; the dispatcher itself is only
        /// created for the HTTP protocol (see Start and Dispose).
        /// </summary>
        public static bool IsLaunchable()
        {
            return ProgramOptions.Instance.CommunicationProtocol == CommunicationProtocol.Http
                || ProgramOptions.Instance.LogCommunication;
        }

        public void Start(Guid ownInstanceId, Guid? parentInstanceId, int? serverPort)
        {
            // A port given by the caller must lie within LowestPort..HighestPort inclusive, so
            // 1025 and 65535 pass while 1024 throws; without one, Port keeps its current value,
            // which starts at 0.
            if (serverPort.HasValue)
            {
                if (serverPort.Value < this.LowestPort || serverPort.Value > this.HighestPort)
                {
                    throw new ArgumentException(
                        $"The specified port range is not allowed. Valid ports are from {this.LowestPort} to {this.HighestPort}.",
                         nameof(serverPort));
                }

                HttpServerConfigManager.Instance.Port = serverPort.Value;
            }

            // With an explicit port, an IOException from binding moves to the next port and tries
            // again while the incremented port is still below HighestPort, e.g. a busy 5000 leads
            // to tries on 5001, 5002 and so on. Without an explicit port the loop condition is
            // false, so there is a single attempt.
            do
            {
                try
                {
                    this.HttpHost = new WebHostBuilder()
                                  .UseKestrel(
                                            options =>
                                                {
                                                    // Kestrel rejects synchronous body I/O by default,
                                                    // and HttpDispatchHelper reads request bodies with
                                                    // the synchronous CopyTo and ReadToEnd, which need
                                                    // this switched on.
                                                    options.AllowSynchronousIO = true;
                                                })
                                  .UseUrls(HttpServerConfigManager.Instance.GetHostUrl())
                                  .UseStartup<HttpBackendConfiguration>()
                                  .Build();

                    // Starting binds the listening socket, so a port already in use shows up here
                    // as the IOException handled below.
                    this.HttpHost.Start();
                }
                catch (IOException)
                {
                    //The specified port was in use. Try the next port.
                    HttpServerConfigManager.Instance.Port++;

                    InterfaceProvider
                        .Provide<ILogger>()
                        .WriteGlobal($"address in use, retrying on port {HttpServerConfigManager.Instance.Port}.");

                    // In a do-while, continue jumps to the loop condition, so the next attempt
                    // happens only if that condition still holds.
                    continue;
                }

                // Reached only after a successful Start, ending the retry loop.
                break;
            }
            while (serverPort.HasValue == true
             && HttpServerConfigManager.Instance.Port < this.HighestPort);

            // When the program-wide cancellation token fires, the host is stopped asynchronously;
            // Dispose releases it separately.
            ProgramLifetimeManager
               .Instance
               .GetToken()
               .Register(
                        async () =>
                            {
                                await this.HttpHost?.StopAsync();
                            });

            if (serverPort.HasValue == false)
            {
                HttpServerConfigManager.Instance.Port = new Uri(this.HttpHost
                            .ServerFeatures
                            .Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>()
                            .Addresses
                            .Single()).Port;
            }

            // Only the HTTP protocol gets a dispatcher and an instance id; in logging-only mode
            // the handlers find Dispatcher null and InstanceId at its default.
            if (ProgramOptions.Instance.CommunicationProtocol == CommunicationProtocol.Http)
            {
                this.InstanceId = ownInstanceId;

                // The dispatcher gets the full URLs of the command, query and query-abort routes,
                // built from the port settled above, so this step must come after the port is
                // final.
                this.Dispatcher = new BackendDispatcher(
                    this.InstanceId,
                    parentInstanceId,
                    HttpServerConfigManager.Instance.GetFullRoute(HttpServerConfigManager.CommandsVerb),
                    HttpServerConfigManager.Instance.GetFullRoute(HttpServerConfigManager.QueriesVerb),
                    HttpServerConfigManager.Instance.GetFullRoute(HttpServerConfigManager.QueryAbortVerb));

                this.Dispatcher.Start();
            }
        }

        /// <summary>
        /// Disposes the web host, then the dispatcher under the same protocol condition that
        /// created it in Start.
        /// </summary>
        public void Dispose()
        {
            this.HttpHost?.Dispose();

            if (ProgramOptions.Instance.CommunicationProtocol == CommunicationProtocol.Http)
            {
                this.Dispatcher?.Dispose();
            }
        }

        /// <summary>
        /// Writes a plain-text status report: API version, this module's instance id, process id,
        /// platform user name, the Shared option and whether a security configuration is set.
        /// Failures are logged as crashes and not rethrown.
        /// </summary>
        public static RequestDelegate Echo = async c =>
        {
            try
            {
                InterfaceProvider.Provide<ILogger>().WriteGlobal("Received Echo request");
                var version = InterfaceProvider.Provide<IServiceFactory>().GetCompleteApiVersion();
                var username = InterfaceProvider.Provide<Quanotra.Banking.Base.Core.IPlatform>().GetUserName();
                var processId = Process.GetCurrentProcess().Id;
                // Reports only whether SecurityInfo is set, never its content.
                var secure = ProgramOptions.Instance.SecurityInfo != null ? "True" : "False";
                await c.Response.WriteAsync(
                        $"Quanotra Banking Server{Environment.NewLine}"
                      + $"Version: {version}{Environment.NewLine}"
                      + $"Instance Id: {Instance.InstanceId}{Environment.NewLine}"
                      + $"Process Id: {processId}{Environment.NewLine}"
                      + $"Username: {username}{Environment.NewLine}"
                      + $"Shared: {ProgramOptions.Instance.Shared}{Environment.NewLine}"
                      + $"Secure: {secure}");
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Cannot process echo request");
            }
        };

        /// <summary>
        /// Returns the collected network log only when communication logging is on; otherwise the
        /// response body stays empty.
        /// </summary>
        public static RequestDelegate Logs = async c =>
        {
            try
            {
                InterfaceProvider.Provide<ILogger>().WriteGlobal("Received Logs request");

                if (ProgramOptions.Instance.LogCommunication)
                {
                    await c.Response.WriteAsync(NetworkLogger.Instance.GetLogs());
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Cannot process logs request");
            }
        };

        /// <summary>
        /// Shared by every handler and every request. It starts as
        /// CommunicationProblemRequest.Default and is replaced whole by
        /// SimulateCommunicationProblem, and the work handlers check Activated and Problem before
        /// any parsing.
        /// </summary>
        private static CommunicationProblemRequest CommunicationProblem = CommunicationProblemRequest.Default;

        /// <summary>
        /// Takes a JSON CommunicationProblemRequest through the common dispatch path, so it still
        /// passes the decryption, empty-body and parse checks, but its authorization step always
        /// returns true, unlike the command and query handlers.
        /// </summary>
        public static RequestDelegate SimulateCommunicationProblem
             = async c =>
                    {
                        try
                        {
                            await HttpDispatchHelper.Instance
                                .DispatchRequest<CommunicationProblemRequest>(
                                        HttpServerConfigManager.SimulateCommunicationProblemVerb,
                                        c,
                                        data =>
                                            {
                                                CommunicationProblemRequest request =
                                                    JsonConvert.DeserializeObject<CommunicationProblemRequest>(data);

                                                InterfaceProvider
                                                    .Provide<ILogger>()
                                                    .WriteGlobal("Received SimulateCommunicationProblem request");

                                                return request;
                                            },
                                        simulate =>
                                            {
                                                return true;
                                            },
                                        async simulate =>
                                            {
                                                // Replaces the shared setting; the change applies to
                                                // every later request to Quit, ExecCommand,
                                                // ExecQuery, AbortQuery and Shutdown.
                                                CommunicationProblem = simulate;
                                                // Completes synchronously; the await only gives the
                                                // async lambda its Task result.
                                                await Task.FromResult(true);
                                            });
                        }
                        catch (Exception ex)
                        {
                            InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Cannot process logs request");
                        }
                    };
        /// <summary>
        /// Applies the simulated problem first. NotFound answers 404 without logging or disposing
        /// anything, SlowCommunication blocks for 60000 ms and then carries on as normal, and any
        /// other value is ignored. The handler then disposes only the dispatcher; the web host
        /// keeps running until the lifetime token fires or Dispose is called.
        /// </summary>
        public static RequestDelegate Quit
            = async c =>
                   {
                       try
                       {
                           if (CommunicationProblem.Activated == true)
                           {
                               switch (CommunicationProblem.Problem)
                               {
                                   case Communication.CommunicationProblem.NotFound:
                                       c.Response.StatusCode = 404;
                                       return;
                                   case Communication.CommunicationProblem.SlowCommunication:
                                       // Thread.Sleep blocks the request's thread instead of
                                       // yielding it, so each delayed request holds one thread for
                                       // the whole minute.
                                       Thread.Sleep(60000);
                                       break;
                               }
                           }

                           InterfaceProvider.Provide<ILogger>().WriteGlobal("Received Quit request");
                           // Dispatcher is null outside HTTP protocol mode, hence the
                           // null-conditional call.
                           Instance.Dispatcher?.Dispose();
                           await Task.FromResult(true);
                       }
                       catch (Exception ex)
                       {
                           InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Cannot process quit request");
                       }
                   };

        /// <summary>
        /// Same simulation prelude as Quit. The body is then built by the command factory,
        /// authorized by comparing the command's context with this module's InstanceId through
        /// BackendDispatcher.IsAuthorized, and handed to the dispatcher. The name "command" shows
        /// up in the network log upper-cased, as RECEIVED COMMAND.
        /// </summary>
        public static RequestDelegate ExecCommand
            = async c =>
                  {
                      if (CommunicationProblem.Activated == true)
                      {
                          switch (CommunicationProblem.Problem)
                          {
                              case Communication.CommunicationProblem.NotFound:
                                  c.Response.StatusCode = 404;
                                  return;
                              case Communication.CommunicationProblem.SlowCommunication:
                                  Thread.Sleep(60000);
                                  break;
                          }
                      }

                      await HttpDispatchHelper.Instance
                              .DispatchRequest(
                                      "command", 
                                      c,
                                      (string _data) => InterfaceProvider.Provide<Api.Commands.ICommandFactory>().CreateFromJson(_data),
                                      command =>
                                      {
                                          return BackendDispatcher.IsAuthorized(command.Context, Instance.InstanceId);
                                      },
                                      command =>
                                      {
                                           return Instance.Dispatcher?.DispatchCommand(command);
                                       });
                  };

        /// <summary>
        /// Mirrors ExecCommand for queries; the route constant QueriesVerb doubles as the name
        /// shown in the network log, e.g. RECEIVED QUERY.
        /// </summary>
        public static RequestDelegate ExecQuery
            = async c =>
                  {
                      if (CommunicationProblem.Activated == true)
                      {
                          switch (CommunicationProblem.Problem)
                          {
                              case Communication.CommunicationProblem.NotFound:
                                  c.Response.StatusCode = 404;
                                  return;
                              case Communication.CommunicationProblem.SlowCommunication:
                                  Thread.Sleep(60000);
                                  break;
                          }
                      }

                      await HttpDispatchHelper.Instance
                              .DispatchRequest(
                                      HttpServerConfigManager.QueriesVerb,
                                      c,
                                      (string data) => InterfaceProvider.Provide<Api.Queries.IQueryFactory>().CreateFromJson(data),
                                      query =>
                                      {
                                          return BackendDispatcher.IsAuthorized(query.Context, Instance.InstanceId);
                                      },
                                      query =>
                                      {
                                          return Instance.Dispatcher?.DispatchQuery(query);
                                      });
                  };

        /// <summary>
        /// Mirrors ExecQuery for aborting a running query: the request comes from the query-abort
        /// factory and goes to DispatchAbortQuery.
        /// </summary>
        public static RequestDelegate AbortQuery = async c =>
                                                      {
                                                          if (CommunicationProblem.Activated == true)
                                                          {
                                                              switch (CommunicationProblem.Problem)
                                                              {
                                                                  case Communication.CommunicationProblem.NotFound:
                                                                      c.Response.StatusCode = 404;
                                                                      return;
                                                                  case Communication.CommunicationProblem.SlowCommunication:
                                                                      Thread.Sleep(60000);
                                                                      break;
                                                              }
                                                          }

                                                          await HttpDispatchHelper.Instance
                                                                  .DispatchRequest(
                                                                          "query abort",
                                                                          c,
                                                                          data =>
                                                                                  {
                                                                                      return InterfaceProvider
                                                                                            .Provide<Api.Queries.IQueryAbortFactory>()
                                                                                            .CreateFromJson(data);
                                                                                  },
                            queryAbort =>
                            {
                                return BackendDispatcher.IsAuthorized(queryAbort.Context, Instance.InstanceId);
                            },
                            queryAbort =>
                            {
                                return Instance.Dispatcher?.DispatchAbortQuery(queryAbort);
                            });
                                                  };

        /// <summary>
        /// Deserializes a ShutdownRequest directly with Json.NET and logs its Url. Like
        /// SimulateCommunicationProblem, it always passes authorization, with no instance-id check,
        /// before asking the dispatcher to shut down.
        /// </summary>
        public static RequestDelegate Shutdown = async c =>
                                                     {
                                                         if (CommunicationProblem.Activated == true)
                                                         {
                                                             switch (CommunicationProblem.Problem)
                                                             {
                                                                 case Communication.CommunicationProblem.NotFound:
                                                                     c.Response.StatusCode = 404;
                                                                     return;
                                                                 case Communication.CommunicationProblem.SlowCommunication:
                                                                     Thread.Sleep(60000);
                                                                     break;
                                                             }
                                                         }

                                                         await HttpDispatchHelper.Instance
                                                                 .DispatchRequest<ShutdownRequest>(
                                                                         HttpServerConfigManager.ShutdownVerb,
                                                                         c,
                                                                         data =>
                                                                                 {
                                                                                     ShutdownRequest request = JsonConvert.DeserializeObject<ShutdownRequest>(data);
                                                                                     InterfaceProvider
                                                                                       .Provide<ILogger>()
                                                                                       .WriteGlobal("Received Shutdown request from url {0}", request.Url);
                                                                                     return request;
                                                                                 },
                           shutdown =>
                           {
                               return true;
                           },
                           shutdown =>
                           {
                               return Instance.Dispatcher?.Shutdown();
                           });
                                                     };

        /// <summary>
        /// Inclusive bounds checked in Start; ports below 1025 are refused.
        /// </summary>
        private readonly int LowestPort = 1025;
        private readonly int HighestPort = 65535;

        private static HttpBackendModule instance;

        /// <summary>
        /// Created only in HTTP protocol mode; the handlers reach it through Instance and allow for
        /// null.
        /// </summary>
        private BackendDispatcher Dispatcher;

        /// <summary>
        /// Set by Start, stopped when the lifetime token fires and disposed in Dispose.
        /// </summary>
        private IWebHost HttpHost;

        /// <summary>
        /// Compared with each incoming request's context during authorization, and reported by
        /// Echo.
        /// </summary>
        private Guid InstanceId;

        private HttpBackendModule()
        {
        }
    }
}
