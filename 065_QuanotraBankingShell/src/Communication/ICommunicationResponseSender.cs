using Quanotra.Banking.Api;

namespace Quanotra.Banking.Shell.Communication
{
    /// <summary>
    /// Transport that delivers one response to the front end; throws when it cannot.
    /// </summary>
    interface ICommunicationResponseSender
    {
        void Send(IApiResponse apiResponse);
    }
}
