using Quanotra.Banking.Api.Results;

namespace Quanotra.Banking.Shell.Communication
{
    /// <summary>
    /// Transport that delivers one query result to the front end; throws when it cannot.
    /// </summary>
    interface ICommunicationResultSender
    {
        void Send(IResult queryResult);
    }
}
