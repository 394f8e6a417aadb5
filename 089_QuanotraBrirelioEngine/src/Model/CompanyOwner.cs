/*
 * Read-only view over a Transmitter element, giving the first name from Firstname and the last
 * name from PersonSurname; missing children read as null, and AssertValid checks nothing.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class CompanyOwner
		: SdModel
	{
		public CompanyOwner(XElement element)
			: base(element)
		{
		}

		public CompanyOwner(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public string Firstname
		{
			get
			{
				return (string)this.Element(SdTag.Firstname);
			}
		}

		public string Lastname
		{
			get
			{
				return (string)this.Element(SdTag.PersonSurname);
			}
		}

		public override void AssertValid()
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Transmitter;
			}
		}
	}
}
