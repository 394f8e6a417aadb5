/*
 * A FakCafInfo model for use as an Institution child; every constructor only forwards to
 * FakCafInfo, so fields, domain and child tag order all come from there.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Accepts only the Institution tag as root.
	/// </summary>
	public class FakCafConsumer : FakCafInfo, IInsuranceConsumer
	{
		public FakCafConsumer(SdTag tag, FakCafInfo info) : base(tag, info)
		{ }
		
		public FakCafConsumer(XElement element) : base(element)
		{ }

		public FakCafConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
