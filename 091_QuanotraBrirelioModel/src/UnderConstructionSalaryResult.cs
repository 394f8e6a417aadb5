/*
 * Fills in three of the abstract status getters of ReceiverSalaryResult with the generic wrappers;
 * each is built from its own child tag and is null when that tag is absent. Subclasses still
 * supply DomainId and may replace these getters, as AhvAvsSalaryResult does.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class UnderConstructionSalaryResult : ReceiverSalaryResult, IInsuranceSalaryResult
	{
		public UnderConstructionSalaryResult(XElement element)
			: base(element)
		{
		}

		public UnderConstructionSalaryResult(XElement element, BrirelioVersion version)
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
					// CompletionReleaseIsMissing here names the generic wrapper type, not the
					// property.
					return new CompletionReleaseIsMissing (e, this.Version);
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
					return new ResultProcessing (e, this.Version);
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
					return new ResultSuccess (e, this.Version);
				}
				
				return null;
			}
		}
	}
}
