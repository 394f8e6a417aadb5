/*
 * Wraps a salary declaration upload request held as an XML document whose root must carry the
 * DeclareSalary tag. Every way of building one, from a URI, a reader, a string, a document or a
 * fresh request context, passes through the UploadRequest constructors, which apply the optional
 * addressee filter. Split cuts the request into one request per distributor-processed addressee.
 * GetResponse refreshes the request context, sends the request through the web service and wraps
 * the reply as a DeclareSalaryResponse.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;


namespace Quanotra.Brirelio.Model
{
    public class DeclareSalary : UploadRequest
    {
        /// <summary>
        /// When a filter is given, it decides each addressee's ProcessByDistributor flag during
        /// construction, and that flag later drives Split.
        /// </summary>
        public static DeclareSalary Load(string uri, Func<IReceiverReference, bool> filter = null)
        {
            return new DeclareSalary(XDocument.Load(uri), filter);
        }

        public static DeclareSalary Load(System.IO.TextReader textReader, Func<IReceiverReference, bool> filter = null)
        {
            return new DeclareSalary(XDocument.Load(textReader), filter);
        }

        public static DeclareSalary Parse(string text, Func<IReceiverReference, bool> filter = null)
        {
            return new DeclareSalary(XDocument.Parse(text), filter);
        }

        public DeclareSalary(RequestContext requestContext, Func<IReceiverReference, bool> filter = null)
            : base(requestContext, SdstTag.DeclareSalary, filter)
        {
        }

        public DeclareSalary(XDocument document, Func<IReceiverReference, bool> filter = null)
            : base(document, filter)
        {
        }

        public DeclareSalary(XDocument document, BrirelioVersion version, Func<IReceiverReference, bool> filter = null)
            : base(document, version, filter)
        {
        }

        /// <summary>
        /// The delegate builds instances without a filter, so addressee flags are not recomputed
        /// for documents it wraps.
        /// </summary>
        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => (SdService)new DeclareSalary(doc); }
        }

        public IEnumerable<DeclareSalary> Split()
        {
            return base.Split<DeclareSalary>();
        }

        public DeclareSalaryResponse GetResponse(IBrirelioWebService webService, bool updateContext = true)
        {
            return new DeclareSalaryResponse(GetResponseDocument(webService, updateContext));
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.DeclareSalary;
            }
        }

        /// <summary>
        /// The copy is built from a cloned document and no filter, so changes to the clone leave
        /// this request's XML untouched.
        /// </summary>
        protected override T Clone<T>()
        {
            return new DeclareSalary(this.CloneDocument()) as T;
        }
    }
}
