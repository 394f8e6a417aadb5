using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Responses.Types;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Banking.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Threading;

namespace Quanotra.Banking.Shell.Communication
{
    /// <summary>
    /// Picks the transport from the protocol chosen at startup and keeps resending a response until
    /// it succeeds.
    /// </summary>
    class ResponseSender
    {
        public ResponseSender(Guid? parentInstanceId)
        {
            CommunicationProtocol protocol = ProgramOptions.Instance.CommunicationProtocol;

            switch (protocol)
            {
                case CommunicationProtocol.Messaging:
                    // With Messaging, Sender stays null.
                    Sender = null;
                    break;
               case CommunicationProtocol.Http:
                    Sender = new HttpResponseSender(parentInstanceId);
                    break;
                }
        }


        /// <summary>
        /// Retries recursively with no cap on the number of attempts. Timeouts back off 5, 10, 20,
        /// 20… seconds, capped at MaxRetryDelay; port shortage waits 4 minutes and any other error
        /// waits 5 seconds. Each retry adds a stack frame and blocks the calling thread.
        /// </summary>
        public void Send(IApiResponse apiResponse, int retryDelay = 5 * 1_000)
        {
            try
            {
                SendUnsafe(apiResponse);
            }
            catch (PortInsuffisanceException e)
            {
                //We cannot do anything else than wait for the port to be deallocated by the system
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Could not send response to url {0}, retrying in 4 minutes: {1}\n", apiResponse.Url, e.Message);
                }
                Thread.Sleep(PortInsuffisanceDelay);

                //Note: this is not "Try again at any cost", PortInsuffisanceException should happen rarely
                Send(apiResponse);
            }
            catch (TimeoutException e)
            {
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Could not send response to url {0}, retrying in {1} seconds: {2}\n", apiResponse.Url, retryDelay / 1000, e.Message);
                }

                Thread.Sleep(retryDelay); //If Frontend is unavailable, block the function and wait

                //No limit retrying on TimeoutException, increment retryDelay to void spamming
                Send(apiResponse, Math.Min(MaxRetryDelay, retryDelay * 2));
            }
            catch (Exception e)
            {
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Could not send response to url {0}, retrying in 5 seconds: {1}\n", apiResponse.Url, e.Message);
                }

                //Keep retrying for a problem in syntax // after a redeployment of the server,
                //if Frontend receives a response while not being ready to handle it
                Thread.Sleep(5 * 1_000);
                // The retry starts again from the default 5-second delay.
                Send(apiResponse);
            }
        }


        private void SendUnsafe(IApiResponse apiResponse)
        {
            // Responses are serialized here only for the log; the send itself does not depend on
            // this block.
            if (ProgramOptions.Instance.LogCommunication)
            {
                var response = apiResponse.Response;

                if (response is IEventResponse)
                {
                    NetworkLogger.Instance.WriteLine("SENDING: event {0}", JsonConvert.SerializeObject(response, ResponseSender.SerializationSettings));
                }
                else if (response is IErrorResponse)
                {
                    NetworkLogger.Instance.WriteLine("SENDING: error {0}", JsonConvert.SerializeObject(response, ResponseSender.SerializationSettings));
                }
                else
                {
                    NetworkLogger.Instance.WriteLine("SENDING: {0}", JsonConvert.SerializeObject(response, ResponseSender.SerializationSettings));
                }
            }

            Sender.Send(apiResponse);
        }


        #region Intance fields


        private static int MaxRetryDelay = 20 * 1_000;
        private static int PortInsuffisanceDelay = 240 * 1_000; //4 minutes
        private readonly ICommunicationResponseSender Sender;
        /// <summary>
        /// Enums are written as names so the logged JSON can be read.
        /// </summary>
        private static JsonSerializerSettings SerializationSettings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() }
        };


        #endregion
    }
}
