using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>EndingSalutationRows</c> class models a group of string rows.
	/// </summary>
	public class EndingSalutationRows : Rows
	{
		/// <summary>
		/// Wraps the ending salutation block of a proof-of-insurance letter.
		/// </summary>
		public EndingSalutationRows(XElement element)
			: base(element)
		{
		}

		public EndingSalutationRows(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.EndingSalutation;
			}
		}
	}
}
