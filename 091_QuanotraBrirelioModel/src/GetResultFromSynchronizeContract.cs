/*
 * Request that asks the service for the result of an earlier SynchronizeContract upload within a
 * domain. It mirrors GetResultFromDeclareSalary without the SalaryResult getter. It is built from
 * another request's copied context, a context and domain, or a document. GetResponse refreshes the
 * context before sending and wraps the reply as a GetResultFromSynchronizeContractResponse.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;

namespace Quanotra.Brirelio.Model
{
    public class GetResultFromSynchronizeContract : DownloadRequest
    {
        public static GetResultFromSynchronizeContract Load(string uri)
        {
            return new GetResultFromSynchronizeContract(XDocument.Load(uri));
        }

        public static GetResultFromSynchronizeContract Load(System.IO.TextReader textReader)
        {
            return new GetResultFromSynchronizeContract(XDocument.Load(textReader));
        }

        public static GetResultFromSynchronizeContract Parse(string text)
        {
            return new GetResultFromSynchronizeContract(XDocument.Parse(text));
        }

        /// <summary>
        /// Copies a clone of the source request's context rather than sharing it; the source must
        /// have a context.
        /// </summary>
        public GetResultFromSynchronizeContract(ServiceRequest request, DomainIdentification domain)
            : this(request.RequestContext.Clone(), domain)
        {
        }

        public GetResultFromSynchronizeContract(RequestContext requestContext, DomainIdentification domain)
            : base(requestContext, domain, SdstTag.GetResultFromSynchronizeContract)
        {
        }

        public GetResultFromSynchronizeContract(XDocument document)
            : base(document)
        {
        }

        public GetResultFromSynchronizeContract(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => (SdService)new GetResultFromSynchronizeContract(doc); }
        }

        /// <summary>
        /// Changes this instance and returns it, typed as this class.
        /// </summary>
        public GetResultFromSynchronizeContract Modify(RequestContext requestContext = null, DomainIdentification domain = null)
        {
            return base.Modify<GetResultFromSynchronizeContract>(requestContext, domain);
        }

        /// <summary>
        /// Leaves this instance untouched and returns a clone only when the context or domain would
        /// change.
        /// </summary>
        public GetResultFromSynchronizeContract With(RequestContext requestContext = null, DomainIdentification domain = null)
        {
            return base.With<GetResultFromSynchronizeContract>(requestContext, domain);
        }

        /// <summary>
        /// updateContext true rewrites the whole context from the service configuration; false
        /// refreshes only date, request id and test case.
        /// </summary>
        public GetResultFromSynchronizeContractResponse GetResponse(IBrirelioWebService webService, bool updateContext = true)
        {
            return new GetResultFromSynchronizeContractResponse(GetResponseDocument(webService, updateContext));
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.GetResultFromSynchronizeContract;
            }
        }

        /// <summary>
        /// The copy comes from a cloned document, so the With methods can change it freely.
        /// </summary>
        protected override T Clone<T>()
        {
            return new GetResultFromSynchronizeContract(this.CloneDocument()) as T;
        }
    }
}
