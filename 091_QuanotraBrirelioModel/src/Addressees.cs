using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Wraps an addressees element and exposes its children as typed references. Enumerating it
	/// yields institutions first, then the offices that are present.
	/// </summary>
	public class Addressees : SdModel, IEnumerable<IReceiverReference>
	{
		
		public Addressees(XElement element)
			: base(element)
		{ }
		public Addressees(XElement element, BrirelioVersion version)
			: base(element, version)
		{ }



		public IEnumerable<AhvAvsReference> AhvAvs
		{
			get
			{
				// Builds fresh wrappers on every enumeration, so two passes return distinct
				// objects over the same elements.
				return this.Elements(SdcTag.AhvAvs).Select(e => new AhvAvsReference(e, this.Version));
			}
		}

		public IEnumerable<UvgLaaReference> UvgLaa
		{
			get
			{
				return this.Elements(SdcTag.UvgLaa).Select(e => new UvgLaaReference(e, this.Version));
			}
		}

		public IEnumerable<UvgzLaacReference> UvgzLaac
		{
			get
			{
				return this.Elements(SdcTag.UvgzLaac).Select(e => new UvgzLaacReference(e, this.Version));
			}
		}

		public IEnumerable<KtgAmcReference> KtgAmc
		{
			get
			{
				return this.Elements(SdcTag.KtgAmc).Select(e => new KtgAmcReference(e, this.Version));
			}
		}

		public IEnumerable<BvgLppReference> BvgLpp
		{
			get
			{
				return this.Elements(SdcTag.BvgLpp).Select(e => new BvgLppReference(e, this.Version));
			}
		}

		public IEnumerable<FakCafReference> FakCaf
		{
			get
			{
				return this.Elements(SdcTag.FakCaf).Select(e => new FakCafReference(e, this.Version));
			}
		}

		public IEnumerable<TaxAtSourceReference> TaxAtSource
		{
			// This property applies only to BrirelioVersion V4!
			get
			{
				// Reads the V4 tag whatever the version. Only InstitutionSets limits it to V4 or
				// later.
				return this.Elements(SdcTag.TaxAtSource).Select(e => new TaxAtSourceReference(e, this.Version));
			}
		}

		public TaxReference Tax
		{
			get
			{
				// Only one tax office per salary declaration.
				var e = this.Element(SdcTag.Tax);
				// Returns null when the element is absent; Offices filters that null out.
				return e == null ? null : new TaxReference(e, this.Version);
			}
		}

		public StatisticReference Statistic
		{
			get
			{
				// Only one statistic office per salary declaration.
				var e = this.Element(SdcTag.Statistic);
				return e == null ? null : new StatisticReference(e, this.Version);
			}
		}

		
		
		public IEnumerable<IInsuranceReference> Insurances
		{
			get
			{
				// Flattens the insurance sets in the fixed order AHV-AVS, UVG-LAA, UVGZ-LAAC,
				// KTG-AMC, BVG-LPP, FAK-CAF.
				return this.InsuranceSets.SelectMany(x => x);
			}
		}

		public IEnumerable<IInstitutionReference> Institutions
		{
			get
			{
				return this.InstitutionSets.SelectMany(x => x);
			}
		}

		/// <summary>
		/// Gets the target offices which this salary declaration needs to be sent to. 
		/// </summary>
		public IEnumerable<IOfficeReference> Offices
		{
			get
			{
				// Drops the missing tax or statistic office, so this yields zero, one or two
				// items.
				return this.OfficesHelper.Where(x => x != null);
			}
		}




		/// <summary>
		/// Gets an addressee by its receiver id. Fails if no addresee is found with such an id.
		/// </summary>
		public IReceiverReference this[ReceiverId receiverId]
		{
			get
			{
				// With strict matching, more than one match makes SingleOrDefault throw. No match
				// returns null rather than throwing.
				return this.Get(receiverId, strict: true).SingleOrDefault();
			}
		}

		/// <summary>
		/// Gets those addressees which match the receiver id.
		/// </summary>
		/// <param name="receiverId">The id to search for.</param>
		/// <param name="strict">If <c>true</c>, only strict matches will be considered. If <c>false</c>, not all the fields of the id need to match.</param>
		/// <returns>An enumeration of the addressees matching the specified id.</returns>
		public IEnumerable<IReceiverReference> Get(ReceiverId receiverId, bool strict)
		{
			// A non-strict comparer may match several addressees when only some id fields agree.
			IEqualityComparer<ReceiverId> comparer = strict ? ReceiverIdEqualityComparer.Strict : ReceiverIdEqualityComparer.Default;

			return this.All.Where(state => comparer.Equals(state.ReceiverId, receiverId));
		}

		#region IEnumerable implementation

		public IEnumerator<IReceiverReference> GetEnumerator()
		{
			return this.All.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region SdModel members

		/// <summary>
		/// Performs no checks, so any addressees content passes.
		/// </summary>
		public override void AssertValid()
		{
		}

		#endregion



		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Addressees;
			}
		}
		
		
		/// <summary>
		/// Gets all addressees.
		/// </summary>
		private IEnumerable<IReceiverReference> All
		{
			get
			{
				// Institutions come before offices. Callers that take the first match depend on
				// this order.
				return this.Institutions.AsEnumerable<IReceiverReference>().Concat(this.Offices);
			}
		}
		
		/// <summary>
		/// Each yield is evaluated lazily, so an element added later is still seen on the next
		/// enumeration.
		/// </summary>
		private IEnumerable<IEnumerable<IInsuranceReference>> InsuranceSets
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

		private IEnumerable<IEnumerable<IInstitutionReference>> InstitutionSets
		{
			get
			{
				foreach (var insuranceSet in this.InsuranceSets)
				{
					yield return insuranceSet;
				}

				// Before V4 the tax-at-source references are left out of Institutions and
				// lookups, even if such elements exist.
				if (this.Version >= BrirelioVersion.V4)
				{
					yield return this.TaxAtSource;
				}
			}
		}

		/// <summary>
		/// May yield nulls; use Offices instead.
		/// </summary>
		private IEnumerable<IOfficeReference> OfficesHelper
		{
			get
			{
				yield return this.Tax;
				yield return this.Statistic;
			}
		}

	}
}
