/*
 * Request for the result of a salary declaration, identified by a request context and a domain and
 * answered by GetResultFromDeclareSalaryResponse. Load and Parse turn XML into an instance through
 * the one-argument constructor, while the context constructors build a new request under the
 * GetResultFromDeclareSalary tag. Modify and With hide the generic DownloadRequest versions and
 * fix T to this class. Clone<T> supplies the copy that With needs whenever something changes.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// The <c>GetResultFromDeclareSalary</c> class represents a transmission item request for
    /// a GetResultFromDeclareSalary request.
    /// </summary>
    public class GetResultFromDeclareSalary : DownloadRequest
    {
        public static GetResultFromDeclareSalary Load(string uri)
        {
            return new GetResultFromDeclareSalary(XDocument.Load(uri));
        }

        public static GetResultFromDeclareSalary Load(TextReader textReader)
        {
            return new GetResultFromDeclareSalary(XDocument.Load(textReader));
        }

        public static GetResultFromDeclareSalary Parse(string text)
        {
            return new GetResultFromDeclareSalary(XDocument.Parse(text));
        }

        /// <summary>
        /// Takes RequestContext.Clone() from the other request rather than its context instance. A
        /// null request throws NullReferenceException.
        /// </summary>
        public GetResultFromDeclareSalary(
            ServiceRequest request,
            DomainIdentification domain)
            : this(request.RequestContext.Clone(), domain)
        { }

        public GetResultFromDeclareSalary(RequestContext requestContext, DomainIdentification domain)
            : base(requestContext, domain, SdstTag.GetResultFromDeclareSalary)
        { }

        public GetResultFromDeclareSalary(XDocument document)
            : base(document) { }

        public GetResultFromDeclareSalary(XDocument document, BrirelioVersion version)
            : base(document, version) { }

        public override System.Func<XDocument, SdService> Factory
        {
            get { return doc => new GetResultFromDeclareSalary(doc); }
        }

        /// <summary>
        /// Gets the salary result.
        /// </summary>
        public SalaryResult SalaryResult
        {
            get
            {
                // Null when no SalaryResult child exists; otherwise a new wrapper built with
                // this.Version on every read.
                var element = this.Element(SdcTag.SalaryResult);
                if (element != null)
                {
                    return new SalaryResult(element, this.Version);
                }

                return null;
            }
        }

        public new GetResultFromDeclareSalary Modify(RequestContext requestContext = null, DomainIdentification domain = null)
        {
            return this.Modify<GetResultFromDeclareSalary>(requestContext, domain);
        }

        public new GetResultFromDeclareSalary With(RequestContext requestContext = null, DomainIdentification domain = null)
        {
            return this.With<GetResultFromDeclareSalary>(requestContext, domain);
        }

        /// <summary>
        /// Gets the Response from the Brirelio Web-Service.
        /// </summary>
        /// <param name="webService">The web service.</param>
        /// <param name="updateContext">If set to <c>true</c>, the context's
        /// <c>SdsTag.RequestingCapacity</c> store transaction is updated.</param>
        /// <returns>The response.</returns>
        public GetResultFromDeclareSalaryResponse GetResponse(BrirelioWebService webService, bool updateContext = true)
        {
            // updateContext defaults to true and is forwarded unchanged to GetResponseDocument.
            // The returned document is wrapped in a new response object.
            return new GetResultFromDeclareSalaryResponse(this.GetResponseDocument(webService, updateContext));
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.GetResultFromDeclareSalary;
            }
        }

        protected override T Clone<T>()
        {
            // Builds the copy from CloneDocument through the one-argument constructor. 'as T'
            // returns null when T is not compatible with GetResultFromDeclareSalary.
            return new GetResultFromDeclareSalary(this.CloneDocument()) as T;
        }
    }
}
