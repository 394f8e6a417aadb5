/*
 * Message context for a Fault element, adding institution name, response id and, before 4.0.3,
 * access information to the user agent, date, request id and test flag from MessageContext.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class FaultContext
		: MessageContext<FaultContext>
	{
		public FaultContext(XElement element)
			: base(element)
		{
		}

		public FaultContext(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public string InstitutionName
		{
			get
			{
				return (string)this.Element(SdcTag.InstitutionName);
			}
		}

		public string ResponseId
		{
			get
			{
				return (string)this.Element(SdcTag.ResponseId);
			}
		}

		public AccessInformation Information
		{
			get
			{
				// From 4.0.3 on this throws instead of returning null; earlier versions give null
				// when the Information child is missing.
				if (this.Version >= BrirelioVersion.v4_0_3)
					throw this.PropertyNotAvailableException(SdcTag.Information);

				var element = this.Element(SdcTag.Information);
				if (element != null)
				{
					return new AccessInformation(element, this.Version);
				}
				else
				{
					return null;
				}
			}
		}

		public override FaultContext Clone()
		{
			return new FaultContext(this.CloneRoot());
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Fault;
			}
		}
	}
}
