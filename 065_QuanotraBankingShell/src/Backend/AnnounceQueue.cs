/*
 * Buffers announce requests in a dispatch queue taken from InterfaceProvider and passes each one
 * to the announcer together with this instance's id. Send adds a request to the queue.
 * SendAnnounceMessages drains the queue's stream and reports on it through a single observable
 * item. An exception from one announce is logged as a crash and does not end the drain.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Shell.Communication.Announce;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Shell.Backend
{
    class AnnounceQueue : IDisposable
    {
        public AnnounceQueue(Guid instanceId)
        {
            this.InstanceId = instanceId;
            this.RequestsQueue = InterfaceProvider
                .Provide<IDispatchQueueFactory>()
                .Create<AnnounceRequest>();
        }

        public void Dispose()
        {
            this.RequestsQueue.Dispose();
        }

        public async Task Send(AnnounceRequest request)
        {
            await this.RequestsQueue.Feed(request);
        }

        public IObservable<Task<string>> SendAnnounceMessages()
        {
            // Observable.Return emits exactly one item, the drain task itself, so a subscriber
            // gets it at once while draining runs on. ContinueWith yields "Announces" whether the
            // drain completed, faulted or was cancelled.
            return Observable.Return(this.RequestsQueue.Get()
                .ForEachAsync(request =>
                {
                    try
                    {
                        Announcer.Instance.Announce(this.InstanceId, request.AnnounceUrl);
                    }
                    catch (Exception ex)
                    {
                        InterfaceProvider
                            .Provide<ILogger>()
                            .WriteCrash(ex, "Cannot redirect announcing message");
                    }
                })
                .ContinueWith(task =>
                {
                    return "Announces";
                }));
        }

        /// <summary>
        /// Created in the constructor and disposed by Dispose, so this object owns it.
        /// </summary>
        private readonly IDispatchQueue<AnnounceRequest> RequestsQueue;
        private readonly Guid InstanceId;
    }
}
