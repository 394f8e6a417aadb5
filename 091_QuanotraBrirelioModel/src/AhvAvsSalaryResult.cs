/*
 * Reads an AHV-AVS salary result. It overrides the status getters so that each returns the AHV-AVS
 * wrapper type, which carries the Institution getter, instead of the generic wrappers that
 * UnderConstructionSalaryResult builds. Each getter looks up its own child tag and returns null
 * when the tag is absent. The inherited Status getter reads Processing, CompletionReleaseIsMissing
 * and Success through these overrides.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AhvAvsSalaryResult : UnderConstructionSalaryResult, IInsuranceSalaryResult
	{
		public AhvAvsSalaryResult(XElement element)
			: base(element)
		{
		}

		public AhvAvsSalaryResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override ICompletionReleaseIsMissing CompletionReleaseIsMissing
		{
			get
			{
				XElement e = this.Element (SdcTag.CompletionReleaseIsMissing);

				if (e != null)
				{
					return new AhvAvsCompletionReleaseIsMissing (e, this.Version);
				}

				return null;
			}
		}

		public override IResultProcessing Processing
		{
			get
			{
				XElement e = this.Element (SdcTag.Processing);

				if (e != null)
				{
					return new AhvAvsProcessing (e, this.Version);
				}

				return null;
			}
		}

		public override IResultSuccess Success
		{
			get
			{
				XElement e = this.Element (SdcTag.Success);

				if (e != null)
				{
					return new AhvAvsSuccess ( e, this.Version);
				}

				return null;
			}
		}

		/// <summary>
		/// Overrides the base default of null, so a NotSupported child can be reached here.
		/// </summary>
		public override IResultNotSupported NotSupported
		{
			get
			{
				XElement e = this.Element (SdcTag.NotSupported);

				if (e != null)
				{
					return new AhvAvsNotSupported (e, this.Version);
				}

				return null;
			}
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.AhvAvs;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.AhvAvs;
			}
		}
	}
}
