using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>LinkRows</c> class models a group of string rows.
	/// </summary>
	public class LinkRows : Rows
	{
		/// <summary>
		/// Wraps the link block of a proof-of-insurance letter.
		/// </summary>
		public LinkRows(XElement element)
			: base(element)
		{
		}

		public LinkRows(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Link;
			}
		}
	}
}
