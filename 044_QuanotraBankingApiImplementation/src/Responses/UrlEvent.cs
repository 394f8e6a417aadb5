using Quanotra.Banking.Api.Responses;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    internal sealed class UrlEvent : Event
    {
        /// <summary>
        /// Wraps a url in a Url event, with no validation of the value.
        /// </summary>
        public UrlEvent(string url) : base(EventType.Url)
        {
            Url = url;
        }
        /// <summary>
        /// Gets the url value.
        /// </summary>
        /// <value>The url value.</value>
        public string Url { get; }
    }
}
