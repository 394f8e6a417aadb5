/*
 * Wraps a SalaryResult element that holds receiver entries, one child per domain, and exposes the
 * single entry present as Value. Private getters build one wrapper per child tag and return null
 * for an absent tag. The helper iterators list these getters in a fixed order, and the filtering
 * properties drop the nulls. Before V4 only BvgLpp is consulted: every other getter throws for
 * older versions, and the helpers skip them. All status and notification properties forward to
 * Value, so they share its rule of exactly one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SalaryResult : SdModel, IResultStatusChoice, INotificationsGroup
	{
		public SalaryResult(XElement element)
			: base(element)
		{
		}
		public SalaryResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		// select the receiver

		public IReceiverSalaryResult Value
		{
			get
			{
				// Single throws InvalidOperationException when no receiver child is present or
				// when more than one is. For example, a V4 reply holding BvgLpp and TaxAtSource
				// yields two non-null entries and throws, while a V3 reply with only BvgLpp yields
				// one and returns its BvgLppSalaryResult.
				return this.All.Single();
			}
		}

		// forwarding questions to the selected receiver (ugly)

		public ICompletionReleaseIsMissing CompletionReleaseIsMissing
		{
			// Each forwarding property re-evaluates Value, so every read rescans the children and
			// builds new wrappers.
			get { return this.Value.CompletionReleaseIsMissing; }
		}

		public IResultProcessing Processing
		{
			get { return Value.Processing; }
		}

		public IResultSuccess Success
		{
			get { return Value.Success; }
		}

		public IResultError Error
		{
			get { return Value.Error; }
		}

		public IResultNotSupported NotSupported
		{
			get { return Value.NotSupported; }
		}

		public IResultStatus Status
		{
			get { return Value.Status; }
		}
		#region INotifications Members

		public INotifications Warning
		{
			get { return this.Value.Warning; }
		}

		public INotifications Info
		{
			get { return this.Value.Info; }
		}

		#endregion


		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.SalaryResult; }
		}

		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.AhvAvs;
				yield return SdcTag.UvgLaa;
				yield return SdcTag.UvgzLaac;
				yield return SdcTag.KtgAmc;
				yield return SdcTag.BvgLpp;
				yield return SdcTag.FakCaf;
				yield return SdcTag.Statistic;
				yield return SdcTag.TaxAtSource;
			}
		}

		private AhvAvsSalaryResult AhvAvs
		{
			// These getters throw before V4; the helper iterators call them only under a V4 check,
			// so enumerating All also works for older versions.
			get	{ if (this.Version < BrirelioVersion.V4) throw this.PropertyNotAvailableException(SdcTag.AhvAvs); XElement e = this.Element(SdcTag.AhvAvs); return (e == null) ? null : new AhvAvsSalaryResult(e, this.Version); }
		}

		private UvgLaaSalaryResult UvgLaa
		{
			get	{ if (this.Version < BrirelioVersion.V4) throw this.PropertyNotAvailableException(SdcTag.UvgLaa); XElement e = this.Element(SdcTag.UvgLaa); return (e == null) ? null : new UvgLaaSalaryResult(e, this.Version); }
		}

		private UvgzLaacSalaryResult UvgzLaac
		{
			get	{ if (this.Version < BrirelioVersion.V4) throw this.PropertyNotAvailableException(SdcTag.UvgzLaac); XElement e = this.Element(SdcTag.UvgzLaac); return (e == null) ? null : new UvgzLaacSalaryResult(e, this.Version); }
		}

		private KtgAmcSalaryResult KtgAmc
		{
			get	{ if (this.Version < BrirelioVersion.V4) throw this.PropertyNotAvailableException(SdcTag.KtgAmc); XElement e = this.Element(SdcTag.KtgAmc); return (e == null) ? null : new KtgAmcSalaryResult(e, this.Version); }
		}

		private BvgLppSalaryResult BvgLpp
		{
			// BvgLpp has no version check and is the one receiver read for every version.
			get	{ XElement e = this.Element(SdcTag.BvgLpp); return (e == null) ? null : new BvgLppSalaryResult(e, this.Version); }
		}

		private FakCafSalaryResult FakCaf
		{
			get	{ if (this.Version < BrirelioVersion.V4) throw this.PropertyNotAvailableException(SdcTag.FakCaf); XElement e = this.Element(SdcTag.FakCaf); return (e == null) ? null : new FakCafSalaryResult(e, this.Version); }
		}

		private StatisticSalaryResult Statistic
		{
			get	{ if (this.Version < BrirelioVersion.V4) throw this.PropertyNotAvailableException(SdcTag.Statistic); XElement e = this.Element(SdcTag.Statistic); return (e == null) ? null : new StatisticSalaryResult(e, this.Version); }
		}


		private TaxAtSourceSalaryResult TaxAtSource
		{
			get	{ if (this.Version < BrirelioVersion.V4) throw this.PropertyNotAvailableException(SdcTag.TaxAtSource); XElement e = this.Element(SdcTag.TaxAtSource); return (e == null) ? null : new TaxAtSourceSalaryResult(e, this.Version); }
		}


		private IEnumerable<IInsuranceSalaryResult> Insurances
		{
			get { return InsurancesHelper.Where(x => x != null); }
		}

		private IEnumerable<IInstitutionSalaryResult> Institutions
		{
			get { return InstitutionsHelper.Where(x => x != null); }
		}

		private IEnumerable<IOfficeSalaryResult> Offices
		{
			get { return OfficesHelper.Where(x => x != null); }
		}

		private IEnumerable<IReceiverSalaryResult> All
		{
			// Nulls from absent children are removed here, so Value counts only the elements
			// actually present.
			get { return AllHelper.Where(x => x != null); }
		}

		private IEnumerable<IInsuranceSalaryResult> InsurancesHelper
		{
			get
			{
				// BvgLpp is yielded first and unconditionally; from V4 on, the other insurance
				// domains follow in this order.
				yield return this.BvgLpp;

				if (this.Version >= BrirelioVersion.V4)
				{
					yield return this.AhvAvs;
					yield return this.UvgLaa;
					yield return this.UvgzLaac;
					yield return this.KtgAmc;
					yield return this.FakCaf;
				}
			}
		}

		private IEnumerable<IInstitutionSalaryResult> InstitutionsHelper
		{
			get
			{
				// Institutions are all insurances plus TaxAtSource, which is added only from V4
				// on.
				foreach (IInsuranceSalaryResult insurance in this.InsurancesHelper)
				{
					yield return insurance;
				}

				if (this.Version >= BrirelioVersion.V4)
				{
					yield return this.TaxAtSource;
				}
			}
		}

		private IEnumerable<IOfficeSalaryResult> OfficesHelper
		{
			get
			{
				if (this.Version >= BrirelioVersion.V4)
				{
					yield return this.Statistic;
				}
			}
		}

		private IEnumerable<IReceiverSalaryResult> AllHelper
		{
			// Institutions come first, then offices; the cast to IReceiverSalaryResult lets the
			// two sequences be joined. At V4 the order is BvgLpp, AhvAvs, UvgLaa, UvgzLaac,
			// KtgAmc, FakCaf, TaxAtSource, Statistic.
			get { return this.InstitutionsHelper.AsEnumerable<IReceiverSalaryResult>().Concat(this.OfficesHelper); }
		}

	}
}
