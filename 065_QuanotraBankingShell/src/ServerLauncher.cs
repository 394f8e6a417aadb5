/*
 * Starts the shell's messaging and HTTP backend modules and coordinates their shutdown. Launch
 * tries each module that reports itself launchable, each in its own try, so one failing does not
 * block the other. Shutdown work lives in the completion callback of a dispatch queue
 * subscription, and Dispose disposes that queue. On completion the callback arms a 30-second timer
 * that forces ProgramLifetimeManager.Exit, then disposes each launchable module. The single
 * instance is created eagerly in a static field.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json.Converters;
using System;
using System.Reactive.Linq;
using System.Threading;

namespace Quanotra.Banking.Shell
{
    class ServerLauncher : IDisposable
    {
        private ServerLauncher()
        {
            ClosingQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<string>();

            // The item callback ignores everything; only the error and completion callbacks do
            // work.
            ClosingQueue.Get().Subscribe((unit) =>
            {
                //Nothing to do
            }, (ex) =>
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Error in closing queue");
            }, () =>
            {
                try
                {
                    InterfaceProvider
                        .Provide<ILogger>()
                        .WriteGlobal("Closing server...");


                    // Armed before the modules are disposed, so the program still ends after 30 s
                    // if a module's Dispose hangs or throws.
                    StartForceDisposingTimer();

                    if (HttpBackendModule.IsLaunchable())
                {
                        HttpBackendModule.Instance.Dispose();
                }

                    if (MessagingBackendModule.IsLaunchable())
                {
                        MessagingBackendModule.Instance.Dispose();
                }
            }
                catch (Exception e)
                {
                    InterfaceProvider
                                    .Provide<ILogger>()
                                    .WriteCrash(e, "Cannot close server");
                }
            });
        }


        public void Launch(Guid ownInstanceId, Guid? parentInstanceId)
        {
            // Messaging first, then HTTP. A module whose IsLaunchable is false is skipped.
            TryLaunchMessagingServer(ownInstanceId, parentInstanceId);
            TryLaunchHttpServer(ownInstanceId, parentInstanceId);
        }


        private void TryLaunchMessagingServer(Guid ownInstanceId, Guid? parentInstanceId)
        {
            try
            {
                if (MessagingBackendModule.IsLaunchable())
                {
                    MessagingBackendModule.Instance.Start(ownInstanceId, parentInstanceId);

                    InterfaceProvider
                        .Provide<ILogger>()
                        .WriteGlobal("Messaging server started with handle {0}", MessagingServerConfigManager.Instance.Hwnd.ToStringHwnd());
                }
            }
            catch (Exception e)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(e, "Messaging server cannot start");
            }
        }


        private void TryLaunchHttpServer(Guid ownInstanceId, Guid? parentInstanceId)
        {
            try
            {
                if (HttpBackendModule.IsLaunchable())
                {
                    // ShellPublicPort may be absent, so a nullable int is passed. The port
                    // actually used is read back from HttpServerConfigManager after Start.
                    var shellPublicPort = InterfaceProvider.Provide<IConfiguration>().GetInt("ShellPublicPort");
                    HttpBackendModule.Instance.Start(ownInstanceId, parentInstanceId, shellPublicPort);
                    int httpServerPort = HttpServerConfigManager.Instance.Port;

                    // When the protocol is not Http, the server still starts, and the log marks it
                    // as serving communication logging only.
                    if (ProgramOptions.Instance.CommunicationProtocol == CommunicationProtocol.Http)
                    {
                        InterfaceProvider
                            .Provide<ILogger>()
                            .WriteGlobal("Http server started at port {0}", httpServerPort);
                    }
                    else
                    {
                        InterfaceProvider
                            .Provide<ILogger>()
                            .WriteGlobal("Http server started at port {0} for communication logging only", httpServerPort);
                    }
                }
            }
            catch (Exception e)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(e, "Http server cannot start");
            }
        }


        /// <summary>
        /// The shutdown itself is done by the completion callback registered in the constructor,
        /// not here.
        /// </summary>
        public void Dispose()
        {
            ClosingQueue.Dispose();
        }


        private void StartForceDisposingTimer()
        {
            // One-shot timer: due in 30,000 ms with an infinite period, so it fires at most once.
            // Storing it in ForceDisposingTimer keeps a reference, so the timer is not collected
            // before it fires.
            ForceDisposingTimer = new Timer((state) =>
            {
                InterfaceProvider
                                    .Provide<ILogger>()
                                    .WriteGlobal("Timer for disposing expired. Forcing shutdown...");

                ProgramLifetimeManager.Instance.Exit();
            }, null, 30_000, System.Threading.Timeout.Infinite);
        }

        public static ServerLauncher Instance
        {
            get
            {
                return ServerLauncher.instance;
            }
        }


        #region Instance fields


        private Timer? ForceDisposingTimer;
        private readonly IDispatchQueue<string> ClosingQueue;


        private static ServerLauncher instance = new ServerLauncher();


        #endregion
    }
}
