/*
 * Read-only view of a tax-at-source Success element. It adds the quittance totals, the changes
 * cutoff date, the staff list and the summary to the minimal result status. Each nested part is
 * wrapped on demand with this element's version, and a missing part gives null.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Success
    /// 
    /// MENavTypes.xsd:
    /// [element] Success
    /// 
    /// DOC:
    /// Contains an acknowledgement of success. Further requests to the
    /// sender must acknowledge the fact that this information was transmitted
    /// successfully.
    /// </summary>
    public class TaxAtSourceSuccess : TaxAtSourceMinimalResultStatus, IResultSuccess
    {
        public TaxAtSourceSuccess(XElement element) : base(element) { }
        public TaxAtSourceSuccess(XElement element, BrirelioVersion version) : base(element, version) { }

        public TaxAtSourceTotalsConsumer QuittanceWithoutCompletion
        {
            get
            {
                // The TaxAtSourceQuittanceWithoutCompletion child is read as
                // TaxAtSourceTotalsConsumer totals.
                XElement node = this.Element(SdcTag.TaxAtSourceQuittanceWithoutCompletion);
                if (node != null)
                {
                    return new TaxAtSourceTotalsConsumer(node, this.Version);
                }
                return null;
            }
        }

        public DateTime ChangesConsideredUpTo
        {
            // Converted to a non-nullable DateTime, so a missing ChangesConsideredUpTo element
            // makes the explicit XElement conversion throw ArgumentNullException.
            get { return (DateTime)this.Element(SdcTag.ChangesConsideredUpTo); }
        }

        public TaxAtSourcePersons Staff
        {
            get
            {
                XElement node = this.Element(SdcTag.Staff);
                if (node != null)
                {
                    return new TaxAtSourcePersons(node, this.Version);
                }
                return null;
            }
        }

        public TaxAtSourceSummary Summary
        {
            get
            {
                XElement node = this.Element(SdcTag.Summary);
                if (node != null)
                {
                    return new TaxAtSourceSummary(node, this.Version);
                }
                return null;
            }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                // Only a Success root is accepted.
                yield return SdcTag.Success;
            }
        }
    }
}
