using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Processing
    /// 
    /// MENavTypes.xsd:
    /// [element] Processing
    /// 
    /// DOC:
    /// Processing indicates when the request has been accepted for (batch mode) processing, but
    /// the processing has not completed. An optional processing information may be returned (e.g.
    /// document preparation time).
    /// </summary>
    public class TaxAtSourceProcessing : TaxAtSourceMinimalResultStatus, IResultProcessing
    {
        /// <summary>
        /// Tax-at-source variant of the Processing status; it reads the same element as
        /// ResultProcessing but derives from the tax-at-source minimal status.
        /// </summary>
        public TaxAtSourceProcessing(XElement element) : base(element) { }
        public TaxAtSourceProcessing(XElement element, BrirelioVersion version) : base(element, version) { }

        /// <summary>
        /// Null when the element is absent; the request is accepted but not finished.
        /// </summary>
        public DateTime? ExpectedAvailability
        {
            get { return (DateTime?)this.Element(SdcTag.ExpectedAvailability); }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Processing;
            }
        }
    }
}
