/*
 * Read-only view over an Information or Instruction element exposing Url and expiry date;
 * FaultContext builds one from its Information child before 4.0.3.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System;

namespace Quanotra.Brirelio.Engine.Model
{
	public class AccessInformation
		: SdModel
	{
		public AccessInformation(XElement element)
			: base(element)
		{
		}

		public AccessInformation(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public string Url
		{
			get
			{
				return (string)this.Element(SdcTag.Url);
			}
		}

		public DateTime ExpiryDate
		{
			get
			{
				// Throws ArgumentNullException when ExpirationDate is missing, whereas Url then
				// reads as null.
				return (DateTime)this.Element(SdcTag.ExpirationDate);
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Information;
				yield return SdcTag.Instruction;
			}
		}
	}
}
