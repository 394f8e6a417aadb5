/*
 * An AhvAvsInfo model used as the Institution child of an identification; each constructor only
 * forwards to AhvAvsInfo, and AllowedSdRootTags admits Institution as the one root tag.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AhvAvsConsumer : AhvAvsInfo, IInsuranceConsumer
	{
		public AhvAvsConsumer(SdTag tag, AhvAvsInfo info) : base(tag, info)
		{ }
		
		public AhvAvsConsumer(XElement element) : base(element)
		{ }

		public AhvAvsConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
