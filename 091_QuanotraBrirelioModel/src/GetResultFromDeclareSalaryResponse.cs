/*
 * Wraps the service's reply to GetResultFromDeclareSalary, and only a
 * GetResultFromDeclareSalaryResponse root tag is allowed. Loaders and constructors just hand the
 * XDocument to DownloadResponse, which exposes the salary result, and to ServiceResponse, which
 * exposes the response context.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;


namespace Quanotra.Brirelio.Model
{
    public class GetResultFromDeclareSalaryResponse : DownloadResponse
    {
        public static GetResultFromDeclareSalaryResponse Load(string uri)
        {
            return new GetResultFromDeclareSalaryResponse(XDocument.Load(uri));
        }

        public static GetResultFromDeclareSalaryResponse Load(System.IO.TextReader textReader)
        {
            return new GetResultFromDeclareSalaryResponse(XDocument.Load(textReader));
        }

        public static GetResultFromDeclareSalaryResponse Parse(string text)
        {
            return new GetResultFromDeclareSalaryResponse(XDocument.Parse(text));
        }

        public GetResultFromDeclareSalaryResponse(XDocument document)
            : base(document)
        {
        }

        public GetResultFromDeclareSalaryResponse(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        /// <summary>
        /// Returns a delegate that wraps any document as this type, using the constructor without
        /// an explicit version.
        /// </summary>
        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => (SdService)new GetResultFromDeclareSalaryResponse(doc); }
        }

        /// <summary>
        /// The only root tag this type accepts.
        /// </summary>
        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.GetResultFromDeclareSalaryResponse;
            }
        }
    }
}
