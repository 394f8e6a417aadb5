/*
 * Wraps the XML answer to a DeclareSalary upload, and only a DeclareSalaryResponse root tag is
 * allowed. The loaders and constructors only build or accept the XDocument and pass it to
 * UploadResponse, which exposes the job key and, through ServiceResponse, the response context.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;


namespace Quanotra.Brirelio.Model
{
    public class DeclareSalaryResponse : UploadResponse
    {
        public static DeclareSalaryResponse Load(string uri)
        {
            return new DeclareSalaryResponse(XDocument.Load(uri));
        }

        public static DeclareSalaryResponse Load(System.IO.TextReader textReader)
        {
            return new DeclareSalaryResponse(XDocument.Load(textReader));
        }

        public static DeclareSalaryResponse Parse(string text)
        {
            return new DeclareSalaryResponse(XDocument.Parse(text));
        }

        public DeclareSalaryResponse(XDocument document)
            : base(document)
        {
        }

        public DeclareSalaryResponse(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        /// <summary>
        /// Returns a delegate that wraps any document as this response type, using the constructor
        /// without an explicit version.
        /// </summary>
        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => (SdService)new DeclareSalaryResponse(doc); }
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.DeclareSalaryResponse;
            }
        }
    }
}
