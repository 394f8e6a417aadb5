/*
 * Reads an AhvAvs salary result rooted at DataBlockAckasResult and reports the AhvAvs domain. It
 * exposes the outcome through optional Ackas child blocks, each wrapped in an AhvAvs-specific type
 * that takes over the parent's version.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	/// <summary>
	/// Ultimately decides what kind of succcessful response was returned.
	/// </summary>
	public class AhvAvsSalaryResult : UnderConstructionSalaryResult, IInsuranceSalaryResult
	{
		public AhvAvsSalaryResult(XElement element)
			: base (element)
		{
		}

		public AhvAvsSalaryResult(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}


		/// <summary>
		/// Every outcome getter looks up a single child by tag and returns null when it is missing.
		/// So a result holding only a success block yields null for processing, not-supported and
		/// completion-missing.
		/// </summary>
		public override ICompletionReleaseIsMissing CompletionReleaseIsMissing
		{
			get
			{
				var element = this.Element (SdcTag.DataBlockAckasCompletionIsMissing);
				if (element != null)
				{
					return new AhvAvsCompletionReleaseIsMissing (element, this.Version);
				}

				return null;
			}
		}

		public override IResultProcessing Processing
		{
			get
			{
				var element = this.Element (SdcTag.DataBlockAckasProcessing);
				if (element != null)
				{
					return new AhvAvsProcessing (element, this.Version);
				}

				return null;
			}
		}

		public override IResultSuccess Success
		{
			get
			{
				var element = this.Element (SdcTag.DataBlockAckasSuccess);
				if (element != null)
				{
					return new AhvAvsSuccess (element, this.Version);
				}

				return null;
			}
		}

		public override IResultNotSupported NotSupported
		{
			get
			{
				var element = this.Element (SdcTag.DataBlockAckasNotSupported);
				if (element != null)
				{
					return new AhvAvsNotSupported (element, this.Version);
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
				yield return SdcTag.DataBlockAckasResult;
			}
		}
	}
}
