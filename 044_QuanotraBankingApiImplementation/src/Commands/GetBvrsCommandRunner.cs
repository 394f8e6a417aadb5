/*
 * Streams every document of the PendingBvrs collection to the caller as BVR notifications, with
 * progress counted against the collection's document count. Run blocks on GetBvrs, which sets the
 * completion total and then feeds the observable from GetBvrsFromDatabase into chunking. Each
 * chunk is dispatched as a BvrNotificationsEvent. Each document is turned into JSON text, has its
 * Unstructured key renamed, and is parsed by the notification factory.
 */
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Storage.Log;
using LiteDB;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    class GetBvrsCommandRunner : CommandRunner<GetBvrsCommand>
    {
        public override void Run()
        {
            // Blocks the calling thread until every chunk is dispatched or an error surfaces.
            this.GetBvrs().GetAwaiter().GetResult();
        }

        private async Task GetBvrs()
        {
            //  Init the progression percentage
            var total = this.Infrastructure.GetViewsManager().GetDb().Db.GetCollection("PendingBvrs").Count();

            // Completion is sized by the number of pending documents before any of them is read.
            this.Completion.SetTotalOperations(total);

            // Each chunk is sent as one blocking BvrNotificationsEvent, with the runner's Token
            // passed along.
            await GetBvrsFromDatabase()
                .ChunkifyAndDispatchProgression(
                    this.Completion,
                    chunk => this.DispatchEvent(new BvrNotificationsEvent(chunk), blocking: true), this.Token,
                    0)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        private IObservable<IBvrNotification> GetBvrsFromDatabase()
        {
            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();

            return Observable.Create<IBvrNotification>(
                observer =>
                {
                    try
                    {
                        // ToList reads all documents before the first emission. Everything is
                        // emitted synchronously during subscription, and the returned
                        // Disposable.Empty cannot stop it.
                        foreach (var bvrBson in this.Infrastructure.GetViewsManager().GetDb().Db.GetCollection("PendingBvrs").FindAll().ToList())
                        {
                            var bvrNotificationText = this.StringifyObject(bvrBson);

                            var notification = factory.CreateFromJson(this.FixUnstructured(bvrNotificationText));

                            observer.OnNext(notification);
                        }

                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        // Any read, stringify or parse failure ends the sequence with OnError
                        // instead of throwing into the subscriber.
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        //  Workaround to escape the .Unstructured attribute of BVR notification !
        //  ---> DO NOT TOUCH unless absolutely necessary.
        private string FixUnstructured(string json)
        {
            // Renames every quoted Unstructured token before the factory parses the text, e.g.
            // {"Unstructured":"x"} becomes {"__Unstructured":"x"}.
            return json.Replace("\"Unstructured\"", "\"__Unstructured\"");
        }

        private string StringifyObject(object obj)
        {
            var evt = obj.ToString();

            if (string.IsNullOrWhiteSpace(evt) || evt == "{}")
            {
                return null;
            }

            return evt;
        }
    }
}
