/*
 * Base for all requests: it reads and writes the RequestContext element of the request XML and
 * prepares the request for sending. Before a document goes to the web service,
 * UpdateRequestContext either creates a context or refreshes it from the service's configuration.
 * Modify changes the request in place, while With uses the abstract Clone so that it can return a
 * changed copy.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public abstract class ServiceRequest : SdService
    {
        /// <summary>
        /// Each concrete request supplies a copy built from a cloned document; With depends on it
        /// to avoid changing this instance.
        /// </summary>
        protected abstract T Clone<T>() where T : ServiceRequest;

        /// <summary>
        /// The context must not be null, because its version picks the version of the new document.
        /// </summary>
        public ServiceRequest(RequestContext requestContext, SdstTag tag)
            : base(requestContext.Version, tag)
        {
            this.RequestContext = requestContext;
        }

        public ServiceRequest(XDocument document)
            : base(document)
        {
        }

        public ServiceRequest(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        public RequestContext RequestContext
        {
            get
            {
                var contextElement = this.Element(SdcTag.RequestContext);
                if (contextElement != null)
                {
                    return new RequestContext(contextElement, this.Version);
                }
                else
                {
                    return null;
                }
            }
            private set
            {
                this.SetElement(SdcTag.RequestContext, value);
            }
        }

        /// <summary>
        /// Returns the context that now applies. A missing context is created from the
        /// configuration. With setContext true, an existing context is modified from the
        /// configuration as a whole. With false, only transmission date, request id and test case
        /// are passed to Modify, and the other arguments are null.
        /// </summary>
        public RequestContext UpdateRequestContext(IRequestConfiguration requestConfig, bool setContext)
        {
            var context = this.RequestContext;

            if (context == null)
            {
                // The assignment stores the new context element and also returns the new context
                // as the method's result.
                return this.RequestContext = new RequestContext(requestConfig, this.Version);
            }
            else if (setContext)
            {
                return context.Modify(requestConfig, null);
            }
            else
            {
                return context.Modify(null, null, requestConfig.TransmissionDate, requestConfig.RequestId, null, requestConfig.TestCase, null, null);
            }
        }

        /// <summary>
        /// Stores the given context on this instance and returns this instance cast to T.
        /// </summary>
        public T Modify<T>(RequestContext requestContext)
            where T : ServiceRequest
        {
            this.RequestContext = requestContext;
            return this as T;
        }

        /// <summary>
        /// Clones only when WillCauseChange reports a difference, and then sets the context on the
        /// clone, so the caller's instance keeps its old context.
        /// </summary>
        public T With<T>(RequestContext requestContext)
            where T : ServiceRequest
        {
            if (WillCauseChange(this.RequestContext, requestContext))
            {
                var clonedRequest = Clone<T>();
                clonedRequest.RequestContext = requestContext;
                return clonedRequest;
            }
            else
            {
                return this as T;
            }
        }

        public override void AssertValid()
        {
        }

        /// <summary>
        /// Equality looks only at the request contexts and not at the body elements.
        /// </summary>
        public override bool Equals(ISdModel other)
        {
            var request = other as ServiceRequest;
            return request != null && object.Equals(this.RequestContext, request.RequestContext);
        }

        /// <summary>
        /// The context must be updated before the one-argument overload builds the response from
        /// this document.
        /// </summary>
        public XDocument GetResponseDocument(IBrirelioWebService webService, bool setContext)
        {
            this.UpdateRequestContext(webService.RequestConfiguration, setContext);
            return this.GetResponseDocument(webService);
        }
    }
}
