/*
 * Adapts a receiver salary result to the tax-at-source domain. It overrides the three status
 * getters to return the tax-at-source wrapper types and fixes the domain id.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Result
    /// 
    /// MENavTypes.xsd:
    /// [element] Result
    /// </summary>
    public class TaxAtSourceSalaryResult : ReceiverSalaryResult, IInstitutionSalaryResult
    {
        public TaxAtSourceSalaryResult(XElement element) : base(element) { }
        public TaxAtSourceSalaryResult(XElement element, BrirelioVersion version) : base(element, version) { }

        public override ICompletionReleaseIsMissing CompletionReleaseIsMissing
        {
            get
            {
                // Each status getter looks only for its own child tag and returns null when that
                // tag is missing. A result holding only a Success child therefore gives null from
                // the other two getters.
                XElement result = this.Element(SdcTag.CompletionReleaseIsMissing);
                if (result != null)
                {
                    return new TaxAtSourceCompletionReleaseIsMissing(result, this.Version);
                }
                return null;
            }
        }

        public override IResultProcessing Processing
        {
            get
            {
                XElement result = this.Element(SdcTag.Processing);
                if (result != null)
                {
                    return new TaxAtSourceProcessing(result, this.Version);
                }
                return null;
            }
        }

        public override IResultSuccess Success
        {
            get
            {
                XElement result = this.Element(SdcTag.Success);
                if (result != null)
                {
                    return new TaxAtSourceSuccess(result, this.Version);
                }
                return null;
            }
        }

        public override DomainId DomainId
        {
            // Constant for this type, independent of the element content.
            get { return DomainId.TaxAtSource; }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                // Only a Result root is accepted.
                yield return SdcTag.Result;
            }
        }
    }
}
