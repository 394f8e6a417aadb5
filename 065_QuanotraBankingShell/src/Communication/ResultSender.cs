/*
 * Delivers query results to the parent instance and keeps retrying until delivery succeeds. Send
 * calls SendUnsafe, which logs the result as JSON when communication logging is on and then passes
 * it to the protocol-specific sender. Each failure sleeps the calling thread and then calls Send
 * again.
 */
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Shell.Backend;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System;
using System.Threading;




namespace Quanotra.Banking.Shell.Communication
{
    internal class ResultSender
    {
        #region Private fields

        /// <summary>
        /// Upper bound for the doubling timeout delay. PortInsuffisanceDelay is a fixed wait of
        /// 240000 ms, which is 4 minutes.
        /// </summary>
        private static int MaxRetryDelay               = 20_000; // ms
        private static int PortInsuffisanceDelay = (int)TimeSpan.FromMinutes(4).TotalMilliseconds; // ms

        /// <summary>
        /// StringEnumConverter makes enum members appear by name in the logged JSON.
        /// </summary>
        private static readonly JsonSerializerSettings SerializationSettings =
            new JsonSerializerSettings
            {
                Converters = new JsonConverter[]
                {
                    new StringEnumConverter(),
                }
            };

        private readonly ICommunicationResultSender Sender;

        #endregion

        public ResultSender
        (
            Guid? parentInstanceId
        )
        {
            // Only the Http protocol creates a sender; for any other protocol, Sender stays null.
            switch (ProgramOptions.Instance.CommunicationProtocol)
            {
                default:
                    break;

                case CommunicationProtocol.Http:
                    this.Sender = new HttpResultSender(parentInstanceId);
                    break;
            }
        }

        #region Public methods

        /// <summary>
        /// Retries recursively with no attempt limit, so the call returns only after a send
        /// succeeds. Timeouts back off from retryDelay, doubling up to MaxRetryDelay: 5000, then
        /// 10000, then 20000, and 20000 ms for every later timeout.
        /// </summary>
        public void Send
        (
            IResult queryResult,
            Int32 retryDelay = 5_000 // ms
        )
        {
            try
            {
                this.SendUnsafe(queryResult);
            }
            catch (PortInsuffisanceException e)
            {
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Could not send result to url {0}, retrying in 4 minutes: {1}\n", queryResult.Url, e.Message);
                }
                
                Thread.Sleep(PortInsuffisanceDelay);
                // The recursive call omits retryDelay, so any later timeout backoff restarts at
                // 5000 ms. The same holds after the generic catch below.
                this.Send(queryResult);
            }
            catch (TimeoutException e)
            {
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Could not send result to url {0}, retrying in {1} seconds: {2}\n", queryResult.Url, retryDelay/1000, e.Message);
                }
                
                Thread.Sleep(retryDelay);
                this.Send(queryResult, Math.Min(MaxRetryDelay, retryDelay*2));
            }
            catch (Exception e)
            {
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Could not send result to url {0}, retrying in 5 seconds: {1}\n", queryResult.Url, e.Message);
                }
                
                // Other failures wait a fixed 5 seconds, whatever the current retryDelay.
                Thread.Sleep(5_000);
                this.Send(queryResult);
            }
        }
        #endregion

        #region Private methods

        private void SendUnsafe(IResult queryResult)
        {
            if (ProgramOptions.Instance.LogCommunication)
            {
                NetworkLogger.Instance.WriteLine("SENDING RESULT: {0}", JsonConvert.SerializeObject(queryResult, ResultSender.SerializationSettings));
            }
            
            this.Sender.Send(queryResult);
        }

        #endregion
    }
}
