using Quanotra.Banking.Api.Responses.Types;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Generic representation of an API response.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.IApiResponse"/>
    internal class ApiResponse : IApiResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiResponse"/> class.
        /// </summary>
        /// <param name="url">The callback url.</param>
        /// <param name="blocking">Whether the command performed a blocking action.</param>
        /// <param name="response">The underlying response.</param>
        public ApiResponse(string url, bool blocking, IResponse response)
        {
            // The three values are only stored, never checked, so a null url or response passes
            // through unchanged to consumers.
            Url      = url;
            Blocking = blocking;
            Response = response;
        }

        /// <summary>
        /// Gets the callback url in which the response is targeted.
        /// </summary>
        /// <value>The url.</value>
        public string Url { get; }

        /// <summary>
        /// Gets a value indicating whether the command that produced the response performed a blocking action.
        /// </summary>
        /// <value><c>true</c> if the command performed a blocking action; otherwise, <c>false</c>.</value>
        public bool Blocking { get; }

        /// <summary>
        /// Gets thet underlying response for the message sent to the API.
        /// </summary>
        /// <value>The underlying response.</value>
        public IResponse Response { get; }
    }
}
