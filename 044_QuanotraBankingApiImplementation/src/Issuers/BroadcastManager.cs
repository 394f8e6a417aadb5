/*
 * Keeps the set of client URLs that should receive broadcast events, updated from the commands
 * that pass through. SignalCommand turns each qualifying command into an add or remove operation
 * and feeds it to a dispatch queue. The subscription set up in the constructor applies those
 * operations to UrlsList, the only place it changes. GetEndpoints hands out a list copy of the
 * keys for BroadcastExtensions to fan progress out to.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    enum BroadcastOperation
    {
        AddUrl,
        RemoveUrl
    }

    class BroadcastManager : IDisposable
    {
        //  Dictionary de toutes les URLs des clients implémentant le broadcast
        private readonly ConcurrentDictionary<string, string> UrlsList;
        /// <summary>
        /// Carries URL and operation pairs from SignalCommand to the constructor's subscription;
        /// UrlsList keys are the URLs and the values stay empty.
        /// </summary>
        private readonly IDispatchQueue<Tuple<string, BroadcastOperation>> UrlOperations;

        public BroadcastManager()
        {
            this.UrlsList = new ConcurrentDictionary<string, string>();
            this.UrlOperations = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<Tuple<string, BroadcastOperation>>();

            this.UrlOperations.Get()
                .Subscribe(operation =>
                {
                    try
                    {
                        switch (operation.Item2)
                        {
                            case BroadcastOperation.AddUrl:
                                // Duplicate adds are ignored, and removing an unknown URL below
                                // does nothing.
                                if (!this.UrlsList.ContainsKey(operation.Item1))
                                {
                                    this.UrlsList.TryAdd(operation.Item1, "");
                                }
                                break;
                            case BroadcastOperation.RemoveUrl:
                                if (this.UrlsList.ContainsKey(operation.Item1))
                                {
                                    this.UrlsList.TryRemove(operation.Item1, out string _);
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing operation is logged and skipped, and the subscription keeps
                        // receiving later ones.
                        InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error updating broadcast manager url {0} with operation {1}", operation.Item1, operation.Item2);
                    }
                },
                (ex) =>
                {
                    InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error retrieving url operations in broadcast manager");
                });
        }

        public void Dispose()
        {
            try
            {
                // Any failure while disposing the queue or clearing the map is logged, not thrown.
                this.UrlOperations.Dispose();
                this.UrlsList.Clear();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not dispose broadcast manager");
            }
        }

        public async Task SignalCommand(Api.Commands.ICommand command)
        {
            try
            {
                // Ping commands never change the URL set. Redirected commands are skipped too,
                // while a missing context counts as not redirected.
                if (command.Type != Api.Commands.CommandType.PingIssuer)
                {
                    if (command.Context?.Redirected.ToValue() != true)
                    {
                        // RemoveEndpoint and RemoveBroadcastEndpoint remove the sender's URL; any
                        // other command type adds it, so ordinary requests register their sender.
                        await this.UrlOperations.Feed(new Tuple<string, BroadcastOperation>(command.UserConfig.Url, command.Type == Api.Commands.CommandType.RemoveEndpoint || command.Type == Api.Commands.CommandType.RemoveBroadcastEndpoint ? BroadcastOperation.RemoveUrl : BroadcastOperation.AddUrl));
                    }
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error feeding command in broadcast manager");
            }
        }

        public IEnumerable<string> GetEndpoints()
        {
            try
            {
                // Returns a snapshot list, so callers can enumerate it while the map changes; on
                // error an empty list is returned after logging.
                return this.UrlsList.Select(pair => pair.Key).ToList();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error retrieving urls list in broadcast manager");

                return new List<string>();
            }
        }
    }
}
