#nullable enable

using System.Net;
using System.Net.Http;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// An interface designed to abstract the user from the actual concrete instance.
    /// </summary>
    public interface IHttpStatusCode
    {
        /// <summary>
        /// Gets the value of the HTTP status code for the response.
        /// </summary>
        int Code { get; }

        /// <summary>
        /// Any int converts, so codes outside the HttpStatusCode enum still come through as their
        /// numeric value.
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get
            {
                return (HttpStatusCode)this.Code;
            }
        }
    }
}
