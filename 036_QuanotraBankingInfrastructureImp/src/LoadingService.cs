/*
 * Loads the infrastructure context and, if that first load fails, resets the context and tries
 * once more. Load runs PerformLoad with an existence check. If that stream errors, the error goes
 * to Reload, which logs it, raises the "working" flag in the recovery folder, unloads and resets
 * the context, and runs PerformLoad again without the check. Both paths share the Loaded field,
 * which is set only when a load completes. After that, Load completes at once and emits no
 * progress values.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    internal class LoadingService : ILoadingService
    {
        public LoadingService(InfrastructureContext context)
        {
            this.Context = context;
            this.Loaded = false;
        }

        public void Dispose()
        {
        }

        public IObservable<double> Load(IUserConfig config)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        // Once a load has succeeded, later subscribers get completion with no
                        // progress values, and the lambda then falls through to return
                        // Disposable.Empty.
                        if (this.Loaded)
                        {
                            observer.OnCompleted();
                        }
                        else
                        {
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::LoadingService - Loading");

                            // The first attempt passes checkExistance as true. Its error is not
                            // forwarded to the observer but replaced by the Reload stream, so
                            // subscribers only see an error if the reload fails as well.
                            return this.PerformLoad(config, true)
                                .Subscribe(
                                    value => observer.OnNext(value),
                                    ex => this.Reload(config, ex)
                                        .Subscribe(observer),
                                    () =>
                                    {
                                        this.Loaded = true;

                                        observer.OnCompleted();
                                    });
                        }
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }
                    return Disposable.Empty;
                })
                .ThrottleEx(TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// The exception passed in is only logged. The working flag is created before the context
        /// is unloaded and reset, so a crash during the reload leaves the flag for
        /// RecoveryService.EnsureConsistentState to find on the next start.
        /// </summary>
        public IObservable<double> Reload(IUserConfig config, Exception ex)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::LoadingService - Reloading because of error:");
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);

                        ServiceUtils.Instance.CreateFlag(config, RecoveryService.RecoveryFolder, "working");

                        this.Context.Unload();
                        this.Context.Reset();

                        this.PerformLoad(config, false)
                            .Subscribe(
                                value => observer.OnNext(value),
                                ex2 =>
                                {
                                    // When the reload fails, the context is unloaded again and its
                                    // status set back to Started before the error is forwarded, so
                                    // the status does not stay at Loading.
                                    this.Context.Unload();
                                    this.Context.SetStatus("Started");

                                    observer.OnError(ex2);
                                },
                                () =>
                                {
                                    try
                                    {
                                        this.Loaded = true;

                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex2)
                                    {
                                        observer.OnError(ex2);
                                    }
                                });
                    }
                    catch (Exception ex2)
                    {
                        observer.OnError(ex2);
                    }
                    return Disposable.Empty;
                })
                .ThrottleEx(TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Sets the status to Loading, relays the progress of Context.Load and sets Started on
        /// completion. On error the status is left unchanged and the error passes straight through.
        /// </summary>
        private IObservable<double> PerformLoad(IUserConfig config, bool checkExistance)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        this.Context.SetStatus("Loading");

                        return this.Context.Load(config, checkExistance)
                            .Subscribe(
                                value => observer.OnNext(value),
                                ex => observer.OnError(ex),
                                () =>
                                {
                                    this.Context.SetStatus("Started");

                                    observer.OnCompleted();
                                });
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }
                    return Disposable.Empty;
                });
        }

        private readonly InfrastructureContext Context;
        /// <summary>
        /// Set only in the completion handlers of Load and Reload and never reset to false in this
        /// class.
        /// </summary>
        private bool Loaded;
    }
}
