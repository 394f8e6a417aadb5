/*
 * Read-only view over a ProcessingCredentials element, returning the PublicKeyToken text as Key
 * and the Password text; either reads as null when its child element is missing.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class Credentials
		: SdModel
	{
		public Credentials(XElement element)
			: base(element)
		{	
		}

		public Credentials(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public string Key
		{
			get
			{
				return (string)this.Element(SdcTag.PublicKeyToken);
			}
		}

		public string Password
		{
			get
			{
				return (string)this.Element(SdcTag.Password);
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.ProcessingCredentials;
			}
		}
	}
}
