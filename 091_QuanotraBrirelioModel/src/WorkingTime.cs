
/*
 * Wraps a working time element that exposes no values of its own and only limits the accepted root
 * to the WorkingTime tag.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public partial class WorkingTime : SdModel
	{
		public WorkingTime(XElement element)
			: base (element)
		{
		}

		public WorkingTime(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.WorkingTime;
			}
		}
	}
}
