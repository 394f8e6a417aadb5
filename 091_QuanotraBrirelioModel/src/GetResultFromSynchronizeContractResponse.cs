/*
 * Wraps the reply to GetResultFromSynchronizeContract, accepting only the
 * GetResultFromSynchronizeContractResponse root tag. The salary result and response context come
 * from DownloadResponse and ServiceResponse, which read them from the same XDocument that the
 * loaders and constructors pass along.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;


namespace Quanotra.Brirelio.Model
{
    public class GetResultFromSynchronizeContractResponse : DownloadResponse
    {
        public static GetResultFromSynchronizeContractResponse Load(string uri)
        {
            return new GetResultFromSynchronizeContractResponse(XDocument.Load(uri));
        }

        public static GetResultFromSynchronizeContractResponse Load(System.IO.TextReader textReader)
        {
            return new GetResultFromSynchronizeContractResponse(XDocument.Load(textReader));
        }

        public static GetResultFromSynchronizeContractResponse Parse(string text)
        {
            return new GetResultFromSynchronizeContractResponse(XDocument.Parse(text));
        }

        public GetResultFromSynchronizeContractResponse(XDocument document)
            : base(document)
        {
        }

        public GetResultFromSynchronizeContractResponse(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        /// <summary>
        /// Returns a delegate that wraps a document as this response type, without an explicit
        /// version.
        /// </summary>
        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => (SdService)new GetResultFromSynchronizeContractResponse(doc); }
        }

        /// <summary>
        /// The only root tag accepted for this response.
        /// </summary>
        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.GetResultFromSynchronizeContractResponse;
            }
        }
    }
}
