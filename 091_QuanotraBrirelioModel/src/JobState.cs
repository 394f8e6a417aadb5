/*
 * Exposes a job-state reply as receiver wrappers that are built lazily. Each domain property wraps
 * its child elements with the reply's version, and the grouping properties chain these sets into
 * institutions and offices. Nothing is cached, so each enumeration re-reads the XML and creates
 * new wrapper objects.
 */
using System;
using System.Linq;

using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Typed view over a JobState reply. Enumerating it yields every receiver: institutions first,
	/// then offices.
	/// </summary>
	public class JobState : SdModel, IEnumerable<IReceiverState>
	{
		public JobState(XElement element)
			: base(element)
		{
		}

		public JobState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		// nested elements

		public IEnumerable<AhvAvsState> AhvAvs
		{
			get
			{
				// Each wrapper gets this reply's Version, which decides version-dependent members
				// such as Status, Delayed and Credentials.
				return this.Elements(SdcTag.AhvAvs).Select(e => new AhvAvsState(e, this.Version));
			}
		}

		public IEnumerable<UvgLaaState> UvgLaa
		{
			get
			{
				return this.Elements(SdcTag.UvgLaa).Select(e => new UvgLaaState(e, this.Version));
			}
		}

		public IEnumerable<UvgzLaacState> UvgzLaac
		{
			get
			{
				return this.Elements(SdcTag.UvgzLaac).Select(e => new UvgzLaacState(e, this.Version));
			}
		}

		public IEnumerable<KtgAmcState> KtgAmc
		{
			get
			{
				return this.Elements(SdcTag.KtgAmc).Select(e => new KtgAmcState(e, this.Version));
			}
		}

		public IEnumerable<BvgLppState> BvgLpp
		{
			get
			{
				return this.Elements(SdcTag.BvgLpp).Select(e => new BvgLppState(e, this.Version));
			}
		}

		public IEnumerable<FakCafState> FakCaf
		{
			get
			{
				return this.Elements(SdcTag.FakCaf).Select(e => new FakCafState(e, this.Version));
			}
		}

		public IEnumerable<TaxAtSourceState> TaxAtSource
		{
			get
			{
				return this.Elements(SdcTag.TaxAtSource).Select(e => new TaxAtSourceState(e, this.Version));
			}
		}

		public IEnumerable<TaxState> Tax
		{
			get
			{
				return this.Elements(SdcTag.Tax).Select(e => new TaxState(e, this.Version));
			}
		}

		/// <summary>
		/// Yields exactly one item, and that item is null when no Statistic element exists; Offices
		/// removes the null.
		/// </summary>
		public IEnumerable<StatisticState> Statistic
		{
			get
			{
				yield return this.StatisticHelper;
			}
		}

		/// <summary>
		/// Covers only the six insurance domains, in InsuranceSets order, so TaxAtSource is never
		/// included here.
		/// </summary>
		public IEnumerable<IInsuranceState> Insurances
		{
			get
			{
				return this.InsuranceSets.SelectMany(x => x);
			}
		}

		/// <summary>
		/// The order is AhvAvs, UvgLaa, UvgzLaac, KtgAmc, BvgLpp, FakCaf, and then TaxAtSource only
		/// when Version is V4 or later.
		/// </summary>
		public IEnumerable<IInstitutionState> Institutions
		{
			get
			{
				return this.InstitutionSets.SelectMany(x => x);
			}
		}

		public IEnumerable<IOfficeState> Offices
		{
			get
			{
				return this.OfficesHelper.Where(x => x != null);
			}
		}

		/// <summary>
		/// The extension skips states without Success and states whose identification comes back
		/// null.
		/// </summary>
		public IEnumerable<DomainIdentification> CreateDomainIdentifications(Institutions institutions)
		{
			return this.Institutions.CreateDomainIdentifications(institutions);
		}

		public IEnumerator<IReceiverState> GetEnumerator()
		{
			return this.All.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.JobState;
			}
		}

		/// <summary>
		/// Example: a V4 reply with one UvgLaa element, two Tax elements and no Statistic element
		/// yields the UvgLaa state followed by both Tax states.
		/// </summary>
		private IEnumerable<IReceiverState> All
		{
			get
			{
				return this.Institutions.AsEnumerable<IReceiverState>().Concat(this.Offices);
			}
		}

		private StatisticState StatisticHelper
		{
			get
			{
				var element = this.Element(SdcTag.Statistic);
				if (element != null)
				{
					return new StatisticState(element, this.Version);
				}
				return null;
			}
		}

		private IEnumerable<IEnumerable<IInsuranceState>> InsuranceSets
		{
			get
			{
				yield return this.AhvAvs;
				yield return this.UvgLaa;
				yield return this.UvgzLaac;
				yield return this.KtgAmc;
				yield return this.BvgLpp;
				yield return this.FakCaf;
			}
		}

		private IEnumerable<IEnumerable<IInstitutionState>> InstitutionSets
		{
			get
			{
				foreach (var x in this.InsuranceSets)
				{
					yield return x;
				}
				// Before V4, TaxAtSource elements are left out even when the XML contains them.
				if (this.Version >= BrirelioVersion.V4)
				{
					yield return this.TaxAtSource;
				}
			}
		}

		private IEnumerable<IOfficeState> OfficesHelper
		{
			get
			{
				return this.Tax.AsEnumerable<IOfficeState>().Concat(this.Statistic);
			}
		}
	}
}
