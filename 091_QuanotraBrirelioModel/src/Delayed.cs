/*
 * Wraps a Delayed element from the Sdc tags and exposes its end-user information text, which reads
 * as null when the element is absent.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class Delayed : SdModel, IDelayed
	{
		public Delayed(XElement element) : base(element)
		{
		}

		public Delayed(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public string EndUserInformation
		{
			get { return (string) Element(SdcTag.EndUserInformation); }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Delayed; }
		}
	}
}
