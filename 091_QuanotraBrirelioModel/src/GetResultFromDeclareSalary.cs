/*
 * Request that asks the service for the result of an earlier DeclareSalary upload, identified by a
 * domain. It can be built from another request, whose context it copies, or from a context and
 * domain, a document or the usual loaders. Modify and With narrow the generic DownloadRequest
 * versions to this type. GetResponse updates the context, sends the request and wraps the reply as
 * a GetResultFromDeclareSalaryResponse.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;

namespace Quanotra.Brirelio.Model
{
    public class GetResultFromDeclareSalary : DownloadRequest
    {
        public static GetResultFromDeclareSalary Load(string uri)
        {
            return new GetResultFromDeclareSalary(XDocument.Load(uri));
        }

        public static GetResultFromDeclareSalary Load(System.IO.TextReader textReader)
        {
            return new GetResultFromDeclareSalary(XDocument.Load(textReader));
        }

        public static GetResultFromDeclareSalary Parse(string text)
        {
            return new GetResultFromDeclareSalary(XDocument.Parse(text));
        }

        /// <summary>
        /// Uses a clone of the other request's context, so the two requests do not share that
        /// element; the given request must already have a context.
        /// </summary>
        public GetResultFromDeclareSalary(ServiceRequest request, DomainIdentification domain)
            : this(request.RequestContext.Clone(), domain)
        {
        }

        public GetResultFromDeclareSalary(RequestContext requestContext, DomainIdentification domain)
            : base(requestContext, domain, SdstTag.GetResultFromDeclareSalary)
        {
        }

        public GetResultFromDeclareSalary(XDocument document)
            : base(document)
        {
        }

        public GetResultFromDeclareSalary(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => (SdService)new GetResultFromDeclareSalary(doc); }
        }

        /// <summary>
        /// Reads SalaryResult from the request document itself in the same way DownloadResponse
        /// does: it builds a new wrapper on each read, or returns null when the element is absent.
        /// </summary>
        public SalaryResult SalaryResult
        {
            get
            {
                var salaryResult = this.Element(SdcTag.SalaryResult);
                if (salaryResult != null)
                {
                    return new SalaryResult(salaryResult, this.Version);
                }
                return null;
            }
        }
        /// <summary>
        /// Changes this instance in place.
        /// </summary>
        public GetResultFromDeclareSalary Modify(RequestContext requestContext = null, DomainIdentification domain = null)
        {
            return base.Modify<GetResultFromDeclareSalary>(requestContext, domain);
        }

        /// <summary>
        /// Returns this instance when nothing would change, and otherwise a clone.
        /// </summary>
        public GetResultFromDeclareSalary With(RequestContext requestContext = null, DomainIdentification domain = null)
        {
            return base.With<GetResultFromDeclareSalary>(requestContext, domain);
        }

        /// <summary>
        /// updateContext chooses between rewriting the whole context from configuration and
        /// refreshing only date, request id and test case.
        /// </summary>
        public GetResultFromDeclareSalaryResponse GetResponse(IBrirelioWebService webService, bool updateContext = true)
        {
            return new GetResultFromDeclareSalaryResponse(GetResponseDocument(webService, updateContext));
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.GetResultFromDeclareSalary;
            }
        }

        /// <summary>
        /// Gives ServiceRequest.With and DownloadRequest.With a separate copy of the document to
        /// change.
        /// </summary>
        protected override T Clone<T>()
        {
            return new GetResultFromDeclareSalary(this.CloneDocument()) as T;
        }
    }
}
