using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>TextRows</c> class models a group of string rows.
	/// </summary>
	public class TextRows : Rows
	{
		/// <summary>
		/// Wraps the body text block of a proof-of-insurance letter.
		/// </summary>
		public TextRows(XElement element)
			: base(element)
		{
		}

		public TextRows(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Text;
			}
		}
	}
}
