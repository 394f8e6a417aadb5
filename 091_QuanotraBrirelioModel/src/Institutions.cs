/*
 * Exposes the institution children of an Institutions element as typed sequences, one per
 * institution kind, each wrapped with this model's version. InsuranceSets lists the insurance
 * sequences, adding the Suva one before V4, and InstitutionSets adds TaxAtSource from V4 on. All
 * flattens these sets, and enumeration, the receiver indexer and GetInstitutions all read from
 * All. The sequences are deferred, so each enumeration creates fresh instance wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Model
{
    using InsuranceSet = IEnumerable<IInsuranceInstance>;
    using InstitutionSet = IEnumerable<IInstitutionInstance>;

    public class Institutions : SdModel, IEnumerable<IInstitutionInstance>
    {
        public Institutions(XElement element)
            : base(element)
        {
        }

        public Institutions(XElement element, BrirelioVersion version)
            : base(element, version)
        {
        }

        public IEnumerable<AhvAvsInstance> AhvAvs
        {
            get { return Elements(SdTag.AhvAvs).Select(e => new AhvAvsInstance(e, Version)); }
        }
        
        public IEnumerable<SuvaInstance> UvgLaaSuva
        {
            get
            {
                // Before V4 at most one Suva element is read, and a missing one gives an empty
                // sequence. From V4 on the sequence is always empty.
                if (Version < BrirelioVersion.V4 && Element(SdTag.UvgLaaSuva) is XElement element)
                    yield return new SuvaInstance(element, Version);
            }
        }
        
        public IEnumerable<UvgLaaInstance> UvgLaa
        {
            get { return Elements(SdTag.UvgLaa).Select(e => new UvgLaaInstance(e, Version)); }
        }

        public IEnumerable<UvgzLaacInstance> UvgzLaac
        {
            get { return Elements(SdTag.UvgzLaac).Select(e => new UvgzLaacInstance(e, Version)); }
        }

        public IEnumerable<KtgAmcInstance> KtgAmc
        {
            get { return Elements(SdTag.KtgAmc).Select(e => new KtgAmcInstance(e, Version)); }
        }

        public IEnumerable<BvgLppInstance> BvgLpp
        {
            get { return Elements(SdTag.BvgLpp).Select(e => new BvgLppInstance(e, Version)); }
        }

        public IEnumerable<FakCafInstance> FakCaf
        {
            get { return Elements(SdTag.FakCaf).Select(e => new FakCafInstance(e, Version)); }
        }

        public IEnumerable<TaxAtSourceInstance> TaxAtSource
        {
            get
            {
                // Unlike UvgLaaSuva, which yields nothing in the wrong version, this throws before
                // V4. InstitutionSets only asks for it from V4 on, so enumerating All does not hit
                // this exception in older versions.
                if (Version < BrirelioVersion.V4)
                    throw PropertyNotAvailableException(SdTag.TaxAtSource);

                return Elements(SdTag.TaxAtSource).Select(e => new TaxAtSourceInstance(e, Version));
            }
        }

        public IEnumerable<IInsuranceInstance> Insurances
        {
            // Excludes TaxAtSource, which is an institution but is not among the insurance sets.
            get { return InsuranceSets.SelectMany(x => x); }
        }

        public IInstitutionInstance this[ReceiverId receiverId]
        {
            // SingleOrDefault returns null when no institution has this receiver id and throws
            // InvalidOperationException when two or more do. Use GetInstitutions to get all
            // matches.
            get { return GetInstitutions(receiverId).SingleOrDefault(); }
        }

        public IEnumerable<IInstitutionInstance> GetInstitutions(ReceiverId receiverId)
        {
            return All.Where(institution => institution.ReceiverId == receiverId);
        }

        public override void AssertValid()
        {
            var version = Version;
        }

        #region IEnumerable<IInstitutionInstance> Members

        public IEnumerator<IInstitutionInstance> GetEnumerator()
        {
            return All.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.Institutions;
            }
        }
        
        private IEnumerable<InstitutionSet> InstitutionSets
        {
            get
            {
                foreach (var insuranceSet in InsuranceSets)
                    yield return insuranceSet;

                // TaxAtSource is added only from V4, the same version at which its getter stops
                // throwing.
                if (Version >= BrirelioVersion.V4)
                    yield return TaxAtSource;
            }
        }

        private IEnumerable<InsuranceSet> InsuranceSets
        {
            get
            {
                yield return AhvAvs;
                yield return UvgLaa;
                yield return UvgzLaac;
                yield return KtgAmc;
                yield return BvgLpp;
                yield return FakCaf;

                // The Suva set comes last and only before V4; UvgLaaSuva would be empty from V4
                // anyway.
                if (Version < BrirelioVersion.V4)
                    yield return UvgLaaSuva;
            }
        }

        private IEnumerable<IInstitutionInstance> All
        {
            // Flattens the sets in their yield order, so enumeration lists AhvAvs instances first
            // and TaxAtSource instances last.
            get { return InstitutionSets.SelectMany(x=>x); }
        }
    }
}
