using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model {
    /// <summary>
    /// Wraps the salary totals element and hands out one typed view per child totals element,
    /// tagged with the version this document was read with.
    /// </summary>
    public class SalaryTotals : SdModel, IEnumerable<IInstitutionTotals> {
        
        public SalaryTotals(XElement element) : base(element) { }
        public SalaryTotals(XElement element, BrirelioVersion version) : base(element, version) { }

        public IEnumerable<AhvAvsTotals> AhvAvsTotals {
            get { return Elements(SdTag.AhvAvsTotals).Select(e => new AhvAvsTotals(e, Version)); }
        }

        public IEnumerable<UvgLaaTotals> UvgLaaTotals {
            get { return Elements(SdTag.UvgLaaTotals).Select(e => new UvgLaaTotals(e, Version)); }
        }

        public IEnumerable<UvgzLaacTotals> UvgzLaacTotals {
            get { return Elements(SdTag.UvgzLaacTotals).Select(e => new UvgzLaacTotals(e, Version)); }
        }

        public IEnumerable<KtgAmcTotals> KtgAmcTotals {
            get { return Elements(SdTag.KtgAmcTotals).Select(e => new KtgAmcTotals(e, Version)); }
        }

        public IEnumerable<BvgLppTotals> BvgLppTotals {
            get { return Elements(SdTag.BvgLppTotals).Select(e => new BvgLppTotals(e, Version)); }
        }

        public IEnumerable<FakCafTotals> FakCafTotals {
            get { return Elements(SdTag.FakCafTotals).Select(e => new FakCafTotals(e, Version)); }
        }

        public IEnumerable<TaxAtSourceTotals> TaxAtSourceTotals {
            get { return Elements(SdTag.TaxAtSourceTotals).Select(e => new TaxAtSourceTotals(e, Version)); }
        }

        /// <summary>
        /// Flattens every insurance body in a fixed order: AHV/AVS, UVG/LAA, UVGZ/LAAC, KTG/AMC,
        /// BVG/LPP (V4 and later only), then FAK/CAF.
        /// </summary>
        public IEnumerable<IInsuranceTotals> InsuranceTotals {
            get { return InsuranceTotalsSets.SelectMany(x => x); }
        }

        /// <summary>
        /// Returns the insurance totals plus tax at source. Below V4 the tax at source totals are
        /// left out even if the XML holds them.
        /// </summary>
        public IEnumerable<IInstitutionTotals> InstitutionTotals {
            get { return InstitutionTotalsSets.SelectMany(x => x); }
        }

        /// <summary>
        /// Reading Version is the whole check, so any failure comes from the Version getter itself.
        /// </summary>
        public override void AssertValid() { var v = Version; }

        protected override IEnumerable<SdTag> AllowedSdRootTags {
            get {
                yield return SdTag.SalaryTotals;
            }
        }

        /// <summary>
        /// The enumerator goes through here, so foreach over this object yields the same sequence
        /// as InstitutionTotals.
        /// </summary>
        private IEnumerable<IInstitutionTotals> All {
            get {
                return InstitutionTotals;
            }
        }

        /// <summary>
        /// Every set is lazy. Each pass builds new wrapper objects over the current XML, so
        /// reference identity is not kept between passes.
        /// </summary>
        private IEnumerable<IEnumerable<IInsuranceTotals>> InsuranceTotalsSets {
            get {
                yield return AhvAvsTotals;
                yield return UvgLaaTotals;
                yield return UvgzLaacTotals;
                yield return KtgAmcTotals;
                // Below V4, BvgLppTotals elements are skipped even when present, so code that
                // reads the BVG totals must check the version.
                if (Version >= BrirelioVersion.V4)
                    yield return BvgLppTotals;
                yield return FakCafTotals;
            }
        }

        private IEnumerable<IEnumerable<IInstitutionTotals>> InstitutionTotalsSets {
            get {
                foreach (var y in InsuranceTotalsSets) {
                    yield return y;
                }
                // Tax at source totals are an institution but not an insurance, so they are added
                // only here and only from V4 onwards.
                if (Version < BrirelioVersion.V4) yield break;
                yield return TaxAtSourceTotals;
            }
        }

        #region IEnumerable<IInstitutionTotals> Members

        public IEnumerator<IInstitutionTotals> GetEnumerator() {
            return All.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion
    }
}
