/*
 * Sends stateless commands to a dedicated handler and all other commands to the issuer collection,
 * which is chosen by the configuration's Issuer. Queries and aborts go to a QueryProxy built over
 * the same issuers. Responses come out as a stream of streams: the stateless stream first, then
 * one stream per issuer.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Proxy;
using Quanotra.Banking.Api.Responses.Types;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Responses.Enumerations;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Service dispatching commands, queries and query aborts to the issuers.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.IService"/>
    internal class Service : IService, IDisposable
    {
        private readonly IssuersCollection Issuers;
        private readonly QueryProxy Proxy;
        private readonly StatelessCommandHandler StatelessCommands;

        public Service(Guid instanceId, bool shared, ISecurityInfo securityInfo, string commandUrl, string queryUrl, string queryAbortUrl)
        {
            // The instance id and three endpoint urls are bundled once and shared by every issuer.
            Issuers = new IssuersCollection(new Urls(instanceId, commandUrl, queryUrl, queryAbortUrl), shared, securityInfo);
            Proxy   = new QueryProxy(Issuers);

            StatelessCommands = new StatelessCommandHandler(securityInfo);
        }

        public async Task SendCommand(ICommand command)
        {
            try
            {
                // For a null command this test yields null, not true, so the code falls through to
                // the issuer check. That check throws, and the exception is logged below.
                if (command?.IsStateless() == true)
                {
                    await StatelessCommands.Feed(command);
                    return;
                }

                if (string.IsNullOrEmpty(command?.UserConfig?.Issuer))
                {
                    // The command is serialized into the message, so the log shows what was
                    // received.
                    throw new Exception($"The command or the user configuration is invalid (issuer not found): {JsonConvert.SerializeObject(command)}");
                }

                await Issuers.SendCommand(command);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the awaited task finishes normally even
                // when the command failed.
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not process command");
            }
        }

        public async Task SendQuery(IQuery query)
        {
            // Unlike SendCommand, this method and AbortQuery do not catch exceptions, so errors
            // reach the caller.
            await Proxy.CreateQuery(query);
        }

        public async Task AbortQuery(IQueryAbort queryAbort)
        {
            await Proxy.AbortQuery(queryAbort);
        }

        public IObservable<IObservable<IApiResponse>> GetResponses()
        {
            var stateless = StatelessCommands.GetResponses();
            var stateful = Issuers.GetIssuers()
                .Select(issuer => issuer.GetResponses());

            // Observable.Return emits the stateless stream and completes, so Concat then forwards
            // the issuer streams in order.
            return Observable
                .Return(stateless)
                .Concat(stateful);
        }

        public IObservable<IResult> GetResults()
        {
            return Proxy.GetResults();
        }

        public IObservable<System.Reactive.Unit> GetAbortedQueries()
        {
            return Proxy.GetAbortedQueries();
        }

        /// <summary>
        /// Terminates all connections.
        /// </summary>
        public void Terminate()
        {
            // The handler, proxy and issuers are disposed in that order.
            StatelessCommands.Dispose();
            Proxy.Dispose();
            Issuers.Dispose();
        }

        /// <summary>
        /// Empty, so disposing the service does not close anything. Terminate must be called to
        /// release connections.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
