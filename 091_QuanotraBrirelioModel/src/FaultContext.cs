/*
 * Context of a fault message that adds institution name and response id to the shared
 * MessageContext fields. It also exposes version-limited access information read from the
 * Completion child.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class FaultContext : MessageContext<FaultContext>
	{
		public FaultContext(XElement element) : base(element)
		{
		}

		public FaultContext(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public string InstitutionName
		{
			get { return (string) Element(SdcTag.InstitutionName); }
		}

		public string ResponseId
		{
			get { return (string) Element(SdcTag.ResponseId); }
		}

		/// <summary>
		/// Exists only up to V4; reading it on later versions throws rather than returning
		/// null.
		/// </summary>
		public AccessInformation Information
		{
			get
			{
				// V4 + 1 is the first version past V4, so V4 itself still reads the element. The
				// exception names the Completion tag, because that is the element this property
				// reads.
				if (Version >= (BrirelioVersion.V4 + 1))
					throw PropertyNotAvailableException(SdcTag.Completion);

				var element = (XElement) Element(SdcTag.Completion);
				if (element != null)
					return new AccessInformation(element, Version);
				return null;
			}
		}

		public override FaultContext Clone()
		{
			return new FaultContext(CloneRoot());
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.FaultContext; }
		}
	}
}
