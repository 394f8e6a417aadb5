using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The contact person of a company regarding salary declaration issues.
	/// </summary>
	public class ContactPerson : SdModel
	{
		#region Creation

		public ContactPerson(XElement element)
			: base(element)
		{ }
		public ContactPerson(XElement element, BrirelioVersion version)
			: base(element, version)
		{ }

		#endregion

		/// <summary>
		/// Only the contact-person tag is accepted as the root element.
		/// </summary>
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.ContactPerson;
			}
		}
	}
}
