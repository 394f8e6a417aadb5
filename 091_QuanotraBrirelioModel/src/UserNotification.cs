/*
 * Wraps an end-user notification element, reading name, email address and phone number as strings
 * on each access. The explicit string cast on a missing child element yields null rather than
 * throwing. Job builds this wrapper from its EndUserNotification child, passing its own Version.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class UserNotification : SdModel
	{
		#region Creation

		public UserNotification(XElement element)
			: base(element)
		{ }
		public UserNotification(XElement element, BrirelioVersion version)
			: base(element, version)
		{ }

		#endregion



		public string Name
		{
			get
			{
				return (string) this.Element(SdcTag.Name);
			}
		}

		public string EmailAddress
		{
			get
			{
				return (string) this.Element(SdcTag.EmailAddress);
			}
		}

		public string PhoneNumber
		{
			get
			{
				return (string) this.Element(SdcTag.PhoneNumber);
			}
		}

		public override void AssertValid()
		{

		}
		
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.EndUserNotification;
			}
		}
		
	}
}
