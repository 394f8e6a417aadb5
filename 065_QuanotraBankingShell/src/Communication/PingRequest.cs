/*
 * Holds the URL sent with a ping. Json.NET fills it through the constructor's url parameter,
 * because the property has no setter.
 */
using Newtonsoft.Json;

namespace Quanotra.Banking.Shell.Communication
{
    class PingRequest
    {
        public PingRequest(string url)
        {
            this.Url = url;
        }

        public string Url { get; }
    }
}
