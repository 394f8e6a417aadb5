/*
 * Exposes the totals of an AhvAvs element as decimals read from its child tags, and accepts an
 * SdcTag.AhvAvs root. AhvAvsTotals keeps that accepted root and adds its own Sd root tag.
 */
using Quanotra.Diagnostics;
using System.Collections.Generic;
using System.Xml.Linq;

using static Quanotra.XExtensions;

namespace Quanotra.Brirelio.Model
{
    public class AhvAvsTotalsConsumer : SdModel
    {
        public AhvAvsTotalsConsumer(XElement element) : base(element) { }
        public AhvAvsTotalsConsumer(XElement element, BrirelioVersion version) : base(element, version) { }

        /// <summary>
        /// These decimal casts throw when the child is missing or its tag has no name in this
        /// version. Only TotalFlgLfaIncomes, which is cast to decimal?, returns null instead.
        /// </summary>
        public decimal TotalAhvAvsIncomes => (decimal)Element(SdTag.TotalAhvAvsIncomes);
        public decimal TotalAhvAvsOpen => (decimal)Element(SdTag.TotalAhvAvsOpen);
        public decimal TotalAlvAcIncomes => (decimal)Element(SdTag.TotalAlvAcIncomes);
        public decimal TotalAlvAcOpen => (decimal)Element(SdTag.TotalAlvAcOpen);
        public decimal TotalAlvsAcsIncomes => (decimal)Element(SdTag.TotalAlvsAcsIncomes);
        public decimal? TotalFlgLfaIncomes => (decimal?)Element(SdTag.TotalFlgLfaIncomes);

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.AhvAvs;
            }
        }
    }
}
