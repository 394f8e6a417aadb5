/*
 * Sends a request asynchronously and exposes the HTTP status and the response body as settable
 * properties.
 */
using System.Net;
using System.Threading.Tasks;
using Quanotra.Ebics.Core.Interfaces;

namespace Quanotra.Ebics.Core.Client
{
    public interface IHttpRequestSender
    {
        Task                Send();
        HttpStatusCode      HttpStatusCode { get; set; }
        IContentFactory     ResponseBody { get; set; }
    }
}
