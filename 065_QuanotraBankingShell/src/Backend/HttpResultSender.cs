/*
 * Sends query results to the URL in each result, stamped with the parent instance id, and waits
 * for the reply. Unlike HttpResponseSender it always blocks and passes CancellationToken.None, so
 * program shutdown does not cancel a send in progress. A non-OK status, or the first inner
 * exception of a failure, is thrown to the caller.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Shell.Communication;

namespace Quanotra.Banking.Shell.Backend
{
    internal class HttpResultSender : ICommunicationResultSender
    {
        public HttpResultSender(
            Guid? parentInstanceId)
        {
            this.ParentInstanceId = parentInstanceId;
            this.Client = InterfaceProvider.Provide<INetworkClient>();
        }

        public void Send(IResult queryResult)
        {
            try
            {
                var result = this.Client.SendJsonAsync(queryResult.Url, queryResult.WithInstanceId(this.ParentInstanceId), CancellationToken.None, timeout: -1, blocking: true, securityInfo: ProgramOptions.Instance.SecurityInfo).Result;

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

        private readonly INetworkClient Client;

        private readonly Guid? ParentInstanceId;
    }
}
