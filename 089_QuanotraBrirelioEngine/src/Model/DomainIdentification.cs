/*
 * Holds the receiver identifications of one domain inside a Domain element and exposes them
 * through typed properties and grouped views. Built from a receiver identification, the
 * constructor switches on its DomainId and stores it through the matching private setter. Built
 * from an XElement, it wraps existing XML. Every typed getter re-reads its child element and wraps
 * it in a new object carrying this.Version, so nothing is cached. Insurances, Institutions,
 * Offices and All are lazy sequences over those getters with nulls dropped, and below
 * BrirelioVersion.CurrentVersion they shrink to BvgLpp alone.
 */
using Quanotra.Brirelio.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// The <c>DomainIdentification</c> class represents domain information. Depending
    /// on the target domain, a related identification can be accessed. There is one
    /// exception: BVG/LPP does not have a common interface for <see cref="InsuranceIdentification"/>.
    /// Thus a special treatment is necessary.
    /// </summary>
    public class DomainIdentification : SdModel
    {
        /// <summary>
        /// The base call reads customerIdentification.Version, so a null argument throws
        /// NullReferenceException before the switch runs. The argument ends up under the single
        /// child tag that matches its DomainId.
        /// </summary>
        public DomainIdentification(IReceiverIdentification customerIdentification)
            : base(customerIdentification.Version, SdcTag.Domain)
        {
            var domainId = customerIdentification.DomainId;

            switch (domainId)
            {
                // Each case casts with 'as', so an identification whose concrete type does not
                // match its DomainId reaches the setter as null rather than failing at the cast.
                case DomainId id when id == DomainId.AhvAvs:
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
                // BvgLpp is matched against the interface IBvgLppIdentification rather than a
                // class, because its getter builds the instance through a factory instead of a
                // constructor.
                case DomainId id when id == DomainId.BvgLpp:
                    this.BvgLppIdentification = customerIdentification as IBvgLppIdentification;
                    break;
                case DomainId id when id == DomainId.FakCaf:
                    this.FakCafIdentification = customerIdentification as FakCafIdentification;
                    break;
                case DomainId id when id == DomainId.TaxAtSource:
                    this.TaxAtSourceIdentification = customerIdentification as TaxAtSourceIdentification;
                    break;
                case DomainId id when id == DomainId.Tax:
                    this.TaxIdentification = customerIdentification as TaxIdentification;
                    break;
                case DomainId id when id == DomainId.Statistic:
                    this.StatisticIdentification = customerIdentification as StatisticIdentification;
                    break;
                // Any other DomainId value throws NotSupportedException. Supporting one means
                // adding a case here, a typed property, and entries in OrderedSdcTags and the
                // helper sequences below.
                default:
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Wraps an existing element without checking which children it has. Typed getters for
        /// absent children simply return null.
        /// </summary>
        public DomainIdentification(XElement element)
            : base(element) { }

        public DomainIdentification(XElement element, BrirelioVersion version)
            : base(element, version) { }

        /// <summary>
        /// All typed getters follow this pattern: null when the child element is missing, otherwise
        /// a new wrapper built with this.Version, so two reads return two distinct objects.
        /// </summary>
        public AhvAvsIdentification AhvAvsIdentification
        {
            get
            {
                var element = this.Element(SdcTag.AhvAvsIdentification);

                if (element != null)
                {
                    return new AhvAvsIdentification(element, this.Version);
                }

                return null;
            }
            private set
            {
                this.SetElement(SdcTag.AhvAvsIdentification, value);
            }
        }

        public UvgLaaIdentification UvgLaaIdentification
        {
            get
            {
                var element = this.Element(SdcTag.UvgLaaIdentification);

                if (element != null)
                {
                    return new UvgLaaIdentification(element, this.Version);
                }
                
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.UvgLaaIdentification, value);
            }
        }

        public UvgzLaacIdentification UvgzLaacIdentification
        {
            get
            {
                var element = this.Element(SdcTag.UvgzLaacIdentification);

                if (element != null)
                {
                    return new UvgzLaacIdentification(element, this.Version);
                }
                
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.UvgzLaacIdentification, value);
            }
        }

        public KtgAmcIdentification KtgAmcIdentification
        {
            get
            {
                var element = this.Element(SdcTag.KtgAmcIdentification);

                if (element != null)
                {
                    return new KtgAmcIdentification(element, this.Version);
                }
                
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.KtgAmcIdentification, value);
            }
        }

        public IBvgLppIdentification BvgLppIdentification
        {
            get
            {
                var element = this.Element(SdcTag.BvgLppIdentification);

                if (element != null)
                {
                    // Qualified with Model because the property name hides the type name; which
                    // concrete IBvgLppIdentification comes back is decided by Create.
                    return Model.BvgLppIdentification.Create(element, this.Version);
                }
                
                return null;
            }
            private set
            {
                // Unlike the other setters, null is skipped here, and a non-null value is stored
                // through its Root element rather than passed as the object itself.
                if (value != null)
                {
                    this.SetElement(SdcTag.BvgLppIdentification, value.Root);
                }
            }
        }

        public FakCafIdentification FakCafIdentification
        {
            get
            {
                var element = this.Element(SdcTag.FakCafIdentification);

                if (element != null)
                {
                    return new FakCafIdentification(element, this.Version);
                }
                
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.FakCafIdentification, value);
            }
        }

        public TaxAtSourceIdentification TaxAtSourceIdentification
        {
            get
            {
                var element = this.Element(SdcTag.TaxAtSourceIdentification);

                if (element != null)
                {
                    return new TaxAtSourceIdentification(element, this.Version);
                }
                
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.TaxAtSourceIdentification, value);
            }
        }

        public TaxIdentification TaxIdentification
        {
            get
            {
                var element = this.Element(SdcTag.TaxIdentification);

                if (element != null)
                {
                    return new TaxIdentification(element, this.Version);
                }

                return null;
            }

            private set
            {
                this.SetElement(SdcTag.TaxIdentification, value);
            }
        }

        public StatisticIdentification StatisticIdentification
        {
            get
            {
                var element = this.Element(SdcTag.StatisticIdentification);

                if (element != null)
                {
                    return new StatisticIdentification(element, this.Version);
                }

                return null;
            }

            private set
            {
                this.SetElement(SdcTag.StatisticIdentification, value);
            }
        }

        /// <summary>
        /// Depending on the Version, the insurances will be retrieved in some order.
        /// </summary>
        public IEnumerable<IInsuranceIdentification> Insurances
        {
            // Evaluated lazily, so each enumeration rebuilds every wrapper from the XML. For a
            // current-version domain holding only KtgAmc, the helper yields null for BvgLpp,
            // AhvAvs, UvgLaa, UvgzLaac and FakCaf, and this filter leaves one KtgAmc entry.
            get
            {
                return this.InsurancesHelper.Where(x => x != null);
            }
        }

        public IEnumerable<IInstitutionIdentification> Institutions
        {
            get
            {
                // Insurances plus TaxAtSource, with nulls removed.
                return this.InstitutionsHelper.Where(x => x != null);
            }
        }

        public IEnumerable<IOfficeIdentification> Offices
        {
            get
            {
                // Tax and Statistic only, and always empty below CurrentVersion.
                return this.OfficesHelper.Where(x => x != null);
            }
        }

        public IEnumerable<IReceiverIdentification> All
        {
            get
            {
                // Institutions followed by offices; for current versions this covers all nine
                // typed properties.
                return this.AllHelper.Where(x => x != null);
            }
        }

        /// <summary>
        /// Retrieves the single element in the All list. If there is no element or more than one,
        /// an exception is thrown.
        /// </summary>
        public IReceiverIdentification Single
        {
            get
            {
                // Enumerable.Single throws InvalidOperationException for zero or several entries.
                // For example, a domain below CurrentVersion that holds only a TaxIdentification
                // gives an empty All, because Offices is empty there, so Single throws.
                return this.All.Single();
            }
        }

        protected override IEnumerable<SdcTag> OrderedSdcTags
        {
            get
            {
                // Below CurrentVersion, BvgLppIdentification is the only tag listed. The order
                // here (Tax, then Statistic, then TaxAtSource) differs from the order the helper
                // sequences yield.
                if (this.Version >= BrirelioVersion.CurrentVersion)
                {
                    yield return SdcTag.AhvAvsIdentification;
                    yield return SdcTag.UvgLaaIdentification;
                    yield return SdcTag.UvgzLaacIdentification;
                    yield return SdcTag.KtgAmcIdentification;
                }

                yield return SdcTag.BvgLppIdentification;

                if (this.Version >= BrirelioVersion.CurrentVersion)
                {
                    yield return SdcTag.FakCafIdentification;
                    yield return SdcTag.TaxIdentification;
                    yield return SdcTag.StatisticIdentification;
                    yield return SdcTag.TaxAtSourceIdentification;
                }
            }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Domain;
            }
        }

        private IEnumerable<IInsuranceIdentification> InsurancesHelper
        {
            get
            {
                // BvgLpp comes first in every version; the other insurances are only yielded from
                // CurrentVersion on. Nulls are yielded here and filtered out by the public
                // properties.
                yield return this.BvgLppIdentification;

                if (this.Version >= BrirelioVersion.CurrentVersion)
                {
                    yield return this.AhvAvsIdentification;
                    yield return this.UvgLaaIdentification;
                    yield return this.UvgzLaacIdentification;
                    yield return this.KtgAmcIdentification;
                    yield return this.FakCafIdentification;
                }
            }
        }

        private IEnumerable<IInstitutionIdentification> InstitutionsHelper
        {
            get
            {
                // Enumerates InsurancesHelper again, so each insurance getter runs anew instead of
                // reusing earlier results.
                foreach (var insurance in this.InsurancesHelper)
                {
                    yield return insurance;
                }

                if (this.Version >= BrirelioVersion.CurrentVersion)
                {
                    yield return this.TaxAtSourceIdentification;
                }
            }
        }

        private IEnumerable<IOfficeIdentification> OfficesHelper
        {
            get
            {
                // Older versions yield nothing here.
                if (this.Version >= BrirelioVersion.CurrentVersion)
                {
                    yield return this.TaxIdentification;
                    yield return this.StatisticIdentification;
                }
            }
        }

        private IEnumerable<IReceiverIdentification> AllHelper
        {
            get
            {
                // AsEnumerable<IReceiverIdentification> widens the element type so Concat can join
                // the two differently typed sequences.
                return this.InstitutionsHelper.AsEnumerable<IReceiverIdentification>().Concat(this.OfficesHelper);
            }
        }
    }
}
