/*
 * Sends API responses over HTTP to the URL each response carries, stamping them with the parent
 * instance id first. Blocking responses are waited for on the calling thread, and a non-OK status
 * becomes an exception. Non-blocking ones finish in the background, and their failures are only
 * logged, to the crash log and, when communication logging is on, to the network log.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Quanotra.Banking.Api;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Shell.Communication;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Shell.Backend
{
    internal class HttpResponseSender : ICommunicationResponseSender
    {
        public HttpResponseSender(
            Guid? parentInstanceId)
        {
            this.ParentInstanceId = parentInstanceId;
            this.Client = InterfaceProvider.Provide<INetworkClient>();
        }

        public void Send(IApiResponse apiResponse)
        {
            var response = apiResponse.Response.WithInstanceId(this.ParentInstanceId);

            var url = apiResponse.Url;

            // The program lifetime token cancels the send at shutdown; timeout -1, the blocking
            // flag and the current security configuration are passed on to the client.
            var sendingTask = this.Client.SendJsonAsync(
                    url,
                    response,
                    ProgramLifetimeManager.Instance.GetToken(),
                    timeout: -1,
                    blocking: apiResponse.Blocking,
                    securityInfo: ProgramOptions.Instance.SecurityInfo);

            if (apiResponse.Blocking)
            {
                try
                {
                    // .Result wraps failures in AggregateException, and the catch below rethrows
                    // its first inner exception so callers see the original error type. The
                    // status-code exception thrown here is not an AggregateException and passes
                    // through unchanged.
                    var result = sendingTask.Result;

                    if (result.Item1 != HttpStatusCode.OK)
                    {
                        throw new Exception($"Received http status code {result.Item1}");
                    }
                }
                catch (AggregateException ex)
                {
#pragma warning disable CA2201 // Do not raise reserved exception types
                    throw ex.InnerExceptions.Ensure().First();
#pragma warning restore CA2201 // Do not raise reserved exception types
                }
            }
            else
            {
                // The sending task is already running; this wrapper only watches its outcome and
                // is not awaited, so Send returns at once.
                Task
                    .Run(
                        async () =>
                            {
                                var result = await sendingTask;

                                if (result.Item1 != HttpStatusCode.OK)
                                {
                                    // Item2 of the result serves as the error text.
                                    InterfaceProvider
                                       .Provide<ILogger>()
                                       .WriteCrash(
                                                new Exception(result.Item2),
                                                "An error occurred while sending non blocking response to url {0}",
                                                url);
                                }

                                if (ProgramOptions.Instance.LogCommunication)
                                {
                                    NetworkLogger.Instance.WriteLine("Rec http code {0}\n", result.Item1.ToString());

                                    if (result.Item1 != HttpStatusCode.OK)
                                    {
                                        NetworkLogger
                                          .Instance
                                          .WriteLine("An error occurred while sending non blocking response to url {0}: {1}\n", url, result.Item2);
                                    }
                                }
                            })
                   .ConfigureAwait(false);
            }
        }

        private readonly INetworkClient Client;

        private readonly Guid? ParentInstanceId;
    }
}
