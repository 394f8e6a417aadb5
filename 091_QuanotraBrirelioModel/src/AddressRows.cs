using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>AddressRows</c> class models a group of string rows.
	/// </summary>
	public class AddressRows : Rows
	{
		public AddressRows(XElement element)
			: base(element)
		{
		}

		public AddressRows(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// Address and compensation office blocks share this type, so ProofOfInsurance can wrap
		/// either one.
		/// </summary>
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Address;
				yield return SdTag.CompensationOffice;
			}
		}
	}
}
