/*
 * Wraps a DeclareSalarySync upload request kept as XML, accepting only the DeclareSalarySync root
 * tag. It follows the same pattern as the other upload requests: loaders and constructors feed the
 * UploadRequest constructors, which apply the optional addressee filter. Split returns one request
 * per distributor-processed addressee. GetResponse updates the request context, sends the request
 * through the web service and wraps the reply as a DeclareSalarySyncResponse.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;


namespace Quanotra.Brirelio.Model
{
    public class DeclareSalarySync : UploadRequest
    {
        public static DeclareSalarySync Load(string uri, Func<IReceiverReference, bool> filter = null)
        {
            return new DeclareSalarySync(XDocument.Load(uri), filter);
        }

        public static DeclareSalarySync Load(System.IO.TextReader textReader, Func<IReceiverReference, bool> filter = null)
        {
            return new DeclareSalarySync(XDocument.Load(textReader), filter);
        }

        public static DeclareSalarySync Parse(string text, Func<IReceiverReference, bool> filter = null)
        {
            return new DeclareSalarySync(XDocument.Parse(text), filter);
        }

        public DeclareSalarySync(RequestContext requestContext, Func<IReceiverReference, bool> filter = null)
            : base(requestContext, SdstTag.DeclareSalarySync, filter)
        {
        }

        /// <summary>
        /// Lets a subclass build the same body with its own root tag instead of DeclareSalarySync.
        /// </summary>
        protected DeclareSalarySync(RequestContext requestContext, SdstTag tag, Func<IReceiverReference, bool> filter = null)
            : base(requestContext, tag, filter)
        {
        }

        public DeclareSalarySync(XDocument document, Func<IReceiverReference, bool> filter = null)
            : base(document, filter)
        {
        }

        public DeclareSalarySync(XDocument document, BrirelioVersion version, Func<IReceiverReference, bool> filter = null)
            : base(document, version, filter)
        {
        }

        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => (SdService)new DeclareSalarySync(doc); }
        }

        public IEnumerable<DeclareSalarySync> Split()
        {
            return base.Split<DeclareSalarySync>();
        }

        /// <summary>
        /// With updateContext true, the whole request context is rewritten from the service's
        /// configuration; with false, only transmission date, request id and test case are
        /// refreshed.
        /// </summary>
        public DeclareSalarySyncResponse GetResponse(IBrirelioWebService webService, bool updateContext = true)
        {
            return new DeclareSalarySyncResponse(GetResponseDocument(webService, updateContext));
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.DeclareSalarySync;
            }
        }

        /// <summary>
        /// Clones through the document constructor with no filter, so ServiceRequest.With and Split
        /// can change the copy while leaving this one as it is.
        /// </summary>
        protected override T Clone<T>()
        {
            return new DeclareSalarySync(this.CloneDocument()) as T;
        }
    }
}
