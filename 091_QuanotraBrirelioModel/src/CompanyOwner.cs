
/*
 * Reads an owner element's first and last name as strings, each null when its child is missing;
 * only the Owner tag is accepted as a root.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the Owner element.
	/// </summary>
	public partial class CompanyOwner : SdModel
	{
		public CompanyOwner(XElement element)
			: base (element)
		{
		}

		public CompanyOwner(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public string Firstname
		{
			get
			{
				return (string) this.Element (SdTag.Firstname);
			}
		}

		public string Lastname
		{
			get
			{
				return (string) this.Element (SdTag.Lastname);
			}
		}
		
		public override void AssertValid()
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Owner;
			}
		}
	}
}
