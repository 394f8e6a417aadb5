/*
 * Wraps an Error element from the Sdc tags, exposing end-user and detail text plus an optional
 * structured fault. The fault is built as a SalaryDeclarationFault with this model's version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class Error : SdModel, IError
	{
		public Error(XElement element) : base(element)
		{
		}

		public Error(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public string EndUserInformation
		{
			get { return (string) Element(SdcTag.EndUserInformation); }
		}

		public string DetailInformation
		{
			get { return (string) Element(SdcTag.DetailInformation); }
		}

		public SalaryDeclarationFault FaultInformation
		{
			get
			{
				// When FaultInformation is absent the property returns null rather than
				// constructing an empty fault.
				var element = Element(SdcTag.FaultInformation);
				if (element != null)
					return new SalaryDeclarationFault(element, Version);
				return null;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Error; }
		}
	}
}
