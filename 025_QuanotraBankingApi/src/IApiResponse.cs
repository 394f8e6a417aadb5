using Quanotra.Banking.Api.Responses.Types;

namespace Quanotra.Banking.Api
{
    /// <summary>
    /// It defines the basic interface that represents a response from service
    /// </summary>
    public interface IApiResponse
    {
        /// <summary>
        /// The server endpoint that has generated the response
        /// </summary>
        string Url { get; }

        /// <summary>
        /// Wether the response might block a new request to the service.
        /// This should be true only for responses received as a consecuence of a command, not from queries.
        /// </summary>
        bool Blocking { get; }

        /// <summary>
        /// The response it self
        /// </summary>
        IResponse Response { get; }
    }
}
