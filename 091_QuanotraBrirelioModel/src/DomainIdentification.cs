/*
 * Wraps a Domain element whose children are the per-domain receiver identifications, with one
 * optional slot per domain. Each typed property reads its slot by looking up the child element and
 * wrapping it in a new object of this document's version, and writes it through a private setter.
 * The XML is therefore the only state. The constructor taking an IReceiverIdentification fills one
 * slot, chosen by its DomainId. Insurances, Institutions, Offices and All build lazy sequences
 * from those getters, with more domains included from V4 on, and Single picks out the one filled
 * slot.
 */
using Generic = System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace Quanotra.Brirelio.Model
{

        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with inbound data as a whole.
        /// </summary>
        public class DomainIdentification : SdModel
        {
                /// <summary>
                /// The new Domain element takes its version from the identification, so a V3
                /// identification yields a V3 domain whose OrderedSdcTags list only BvgLpp.
                /// </summary>
                public DomainIdentification(IReceiverIdentification customerIdentification) :
                        base(customerIdentification.Version, SdcTag.Domain)
                {
                        // The cases match through when clauses using ==, so the DomainId equality
                        // operator decides which slot is filled; only one setter runs per call.
                        switch (customerIdentification.DomainId)
                        {
                                case DomainId id when id == DomainId.AhvAvs:
                                        // The as cast gives null when the object reports AhvAvs
                                        // but is not an AhvAvsIdentification. The cases below cast
                                        // the same way, except BvgLpp, which casts to an
                                        // interface.
                                        this.AhvAvsIdentification = customerIdentification as AhvAvsIdentification;
                                        break;
                                case DomainId id when id == DomainId.UvgLaa:
                                        this.UvgLaaIdentification = customerIdentification as UvgLaaIdentification;
                                        break;
                                case DomainId id when id == DomainId.UvgzLaac:
                                        this.UvgzLaacIdentification = customerIdentification as UvgzLaacIdentification;
                                        break;
                                case DomainId id when id == DomainId.KtgAmc:
                                        this.KtgAmcIdentification = customerIdentification as KtgAmcIdentification;
                                        break;
                                case DomainId id when id == DomainId.BvgLpp:
                                        // BvgLpp casts to the interface because the object may be
                                        // either the V3 or the V4 class returned by
                                        // BvgLppIdentification.Create.
                                        this.BvgLppIdentification = customerIdentification as IBvgLppIdentification;
                                        break;
                                case DomainId id when id == DomainId.FakCaf:
                                        this.FakCafIdentification = customerIdentification as FakCafIdentification;
                                        break;
                                case DomainId id when id == DomainId.TaxAtSource:
                                        this.TaxAtSourceIdentification = customerIdentification as TaxAtSourceIdentification;
                                        break;

                                // Tax, Statistic and any other domain not listed above end here
                                // with NotImplementedException, so those identifications cannot
                                // seed a Domain through this constructor.
                                default:
                                        throw new System.NotImplementedException();
                        }
                }

                /// <summary>
                /// The parsing constructors fill no slot; the getters read whatever children the
                /// element already has.
                /// </summary>
                public DomainIdentification(XElement element) :
                        base(element)
                {
                }

                public DomainIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }
                public AhvAvsIdentification AhvAvsIdentification
                {
                        get
                        {
                                // Each read builds a new AhvAvsIdentification over the child in
                                // this object's version, or returns null when there is no AhvAvs
                                // child. The other slot getters below follow the same pattern.
                                XElement element = this.Element(SdcTag.AhvAvs);
                                if (element != null)
                                {
                                        return new AhvAvsIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                // The whole identification is handed to SetElement as a model;
                                // only the BvgLpp setter passes a Root element instead.
                                this.SetElement(SdcTag.AhvAvs, value);
                        }
                }
                public UvgLaaIdentification UvgLaaIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.UvgLaa);
                                if (element != null)
                                {
                                        return new UvgLaaIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdcTag.UvgLaa, value);
                        }
                }
                public UvgzLaacIdentification UvgzLaacIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.UvgzLaac);
                                if (element != null)
                                {
                                        return new UvgzLaacIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdcTag.UvgzLaac, value);
                        }
                }
                public KtgAmcIdentification KtgAmcIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.KtgAmc);
                                if (element != null)
                                {
                                        return new KtgAmcIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdcTag.KtgAmc, value);
                        }
                }
                public IBvgLppIdentification BvgLppIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.BvgLpp);
                                if (element != null)
                                {
                                        // Goes through Create so that this domain's version
                                        // chooses the V3 or V4 class, not the child's own
                                        // namespaces.
                                        return Brirelio.Model.BvgLppIdentification.Create(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                // A null value is skipped, so this setter never clears an existing
                                // BvgLpp child; the element it writes is the identification's
                                // Root.
                                if (value != null)
                                {
                                        this.SetElement(SdcTag.BvgLpp, value.Root);
                                }
                        }
                }
                public FakCafIdentification FakCafIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.FakCaf);
                                if (element != null)
                                {
                                        return new FakCafIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdcTag.FakCaf, value);
                        }
                }
                public TaxAtSourceIdentification TaxAtSourceIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.TaxAtSource);
                                if (element != null)
                                {
                                        return new TaxAtSourceIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdcTag.TaxAtSource, value);
                        }
                }
                /// <summary>
                /// Tax and Statistic are offices rather than institutions, and the grouping
                /// sequences include them only through Offices and All, from V4 on.
                /// </summary>
                public TaxIdentification TaxIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.Tax);
                                if (element != null)
                                {
                                        return new TaxIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdcTag.Tax, value);
                        }
                }
                public StatisticIdentification StatisticIdentification
                {
                        get
                        {
                                XElement element = this.Element(SdcTag.Statistic);
                                if (element != null)
                                {
                                        return new StatisticIdentification(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdcTag.Statistic, value);
                        }
                }
                public Generic::IEnumerable<IInsuranceIdentification> Insurances
                {
                        get
                        {
                                // Absent slots arrive from the helper as null and are dropped
                                // here, so a Domain with no children gives an empty sequence.
                                return this.InsurancesHelper.Where(x => x != null);
                        }
                }
                public Generic::IEnumerable<IInstitutionIdentification> Institutions
                {
                        get
                        {
                                return this.InstitutionsHelper.Where(x => x != null);
                        }
                }
                public Generic::IEnumerable<IOfficeIdentification> Offices
                {
                        get
                        {
                                return this.OfficesHelper.Where(x => x != null);
                        }
                }
                public Generic::IEnumerable<IReceiverIdentification> All
                {
                        get
                        {
                                // Institutions come first and offices last. For example, a V4
                                // domain with BvgLpp, KtgAmc and Tax children gives BvgLpp,
                                // KtgAmc, Tax.
                                return this.AllHelper.Where(x => x != null);
                        }
                }
                public IReceiverIdentification Single
                {
                        get
                        {
                                // Enumerable.Single throws InvalidOperationException unless
                                // exactly one slot is filled, and it counts only the domains this
                                // version includes. A V3 domain holding only a Tax child yields an
                                // empty All and throws, even though TaxIdentification would still
                                // return that child.
                                return System.Linq.Enumerable.Single(this.All);
                        }
                }
                /// <summary>
                /// Child order used when writing elements. Below V4 only BvgLpp is listed, so BvgLpp is
                /// the only child slot that version knows.
                /// </summary>
                protected override Generic::IEnumerable<SdcTag> OrderedSdcTags
                {
                        get
                        {
                                // From V4 on the order is AhvAvs, UvgLaa, UvgzLaac, KtgAmc, then BvgLpp,
                                // then FakCaf, Tax, Statistic, TaxAtSource.
                                if (this.Version >= BrirelioVersion.V4)
                                {
                                        yield return SdcTag.AhvAvs;
                                        yield return SdcTag.UvgLaa;
                                        yield return SdcTag.UvgzLaac;
                                        yield return SdcTag.KtgAmc;
                                }
                                yield return SdcTag.BvgLpp;
                                if (this.Version >= BrirelioVersion.V4)
                                {
                                        yield return SdcTag.FakCaf;
                                        yield return SdcTag.Tax;
                                        yield return SdcTag.Statistic;
                                        yield return SdcTag.TaxAtSource;
                                }
                                yield break;
                        }
                }

                /// <summary>
                /// The wrapped element must carry the Domain tag.
                /// </summary>
                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.Domain;
                        }
                }


                /// <summary>
                /// Below V4 this yields only the LPP entry; from V4 on it adds the other
                /// insurance domains. Entries may be null and are filtered by the public wrapper.
                /// </summary>
                private System.Collections.Generic.IEnumerable<IInsuranceIdentification> InsurancesHelper
                {
                        get
                        {
                                // BvgLpp comes first here, while OrderedSdcTags places it fifth
                                // from V4 on, so the Insurances order differs from the written
                                // child order.
                                yield return this.BvgLppIdentification;
                                if (this.Version >= BrirelioVersion.V4)
                                {
                                        yield return this.AhvAvsIdentification;
                                        yield return this.UvgLaaIdentification;
                                        yield return this.UvgzLaacIdentification;
                                        yield return this.KtgAmcIdentification;
                                        yield return this.FakCafIdentification;
                                }
                                yield break;
                        }
                }
                private Generic::IEnumerable<IInstitutionIdentification> InstitutionsHelper
                {
                        get
                        {
                                // Re-enumerates InsurancesHelper, so every getter there reads the
                                // XML again; nulls are passed through for the public wrapper to
                                // drop.
                                foreach (IInsuranceIdentification item in this.InsurancesHelper)
                                {
                                        yield return item;
                                }
                                if (this.Version >= BrirelioVersion.V4)
                                {
                                        // TaxAtSource counts as an institution but not as an
                                        // insurance, so it appears in Institutions and All but
                                        // never in Insurances.
                                        yield return this.TaxAtSourceIdentification;
                                }
                                yield break;
                        }
                }
                /// <summary>
                /// Offices exist only from V4 on; below that the sequence is empty.
                /// </summary>
                private Generic::IEnumerable<IOfficeIdentification> OfficesHelper
                {
                        get
                        {
                                if (this.Version >= BrirelioVersion.V4)
                                {
                                        // Tax and Statistic are the only office slots, and either
                                        // may be null here.
                                        yield return this.TaxIdentification;
                                        yield return this.StatisticIdentification;
                                }
                                yield break;
                        }
                }
                private Generic::IEnumerable<IReceiverIdentification> AllHelper
                {
                        get
                        {
                                // AsEnumerable only retypes the two sequences to the shared
                                // receiver interface so that Concat can join them. Both stay lazy,
                                // so each enumeration of All reads the XML afresh.
                                return Enumerable.Concat(this.InstitutionsHelper.AsEnumerable<IReceiverIdentification>(), this.OfficesHelper.AsEnumerable<IReceiverIdentification>());
                        }
                }
        }
}
