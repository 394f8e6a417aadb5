/*
 * Reads the shared amounts and dates of tax-at-source totals. It accepts a CorrectionMonth,
 * TotalMonth or TotalYear root, and each subclass narrows that to one tag.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public class TaxAtSourceTotalsBase : SdModel
    {
        public TaxAtSourceTotalsBase(XElement element) : base(element) { }
        public TaxAtSourceTotalsBase(XElement element, BrirelioVersion version) : base(element, version) { }

        public DateTime? CurrentMonth
        {
            // Both month values are nullable, so a missing element reads as null. The three
            // decimal totals below throw when their element is missing.
            get { return (DateTime?)this.Element(SdTag.CurrentMonth); }
        }

        public DateTime? Month
        {
            get { return (DateTime?)this.Element(SdTag.Month); }
        }

        public TimePeriod Period
        {
            get
            {
                // Returns null when there is no Period child. Otherwise the period carries this
                // element's version.
                XElement node = this.Element(SdTag.Period);
                if (node != null)
                {
                    return new TimePeriod(node, this.Version);
                }
                return null;
            }
        }

        public decimal TotalTaxableEarning
        {
            get { return (decimal)this.Element(SdTag.TotalTaxableEarning); }
        }

        public decimal TotalTaxAtSource
        {
            get { return (decimal)this.Element(SdTag.TotalTaxAtSource); }
        }

        public decimal TotalCommission
        {
            get { return (decimal)this.Element(SdTag.TotalCommission); }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.CorrectionMonth;
                yield return SdTag.TotalMonth;
                yield return SdTag.TotalYear;
            }
        }
    }
}
