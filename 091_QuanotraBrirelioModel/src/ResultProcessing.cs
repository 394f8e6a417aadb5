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
    public class ResultProcessing : ResultStatus, IResultProcessing
    {
        /// <summary>
        /// Shared Processing status; ExpectedAvailability is optional and null when absent.
        /// </summary>
        public ResultProcessing(XElement element) : base(element) { }
        public ResultProcessing(XElement element, BrirelioVersion version) : base(element, version) { }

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
