
/*
 * Wraps an address element as seven typed string parts. The value constructor creates a new
 * element under the Address tag and writes each part through its private setter, while the two
 * element constructors wrap XML that already exists. Each getter reads its child again on every
 * call, so it reflects later changes to the underlying element. OrderedSdTags gives the children
 * in a fixed order, from complementary line first to country last.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public partial class Address : SdModel
	{
		public Address(
			BrirelioVersion version,
			string complementaryLine,
			string street,
			string postbox,
			string locality,
			string zipCode,
			string city,
			string country)
			: base (version, SdTag.Address)
		{
			this.ComplementaryLine = complementaryLine;
			this.Street = street;
			this.Postbox = postbox;
			this.Locality = locality;
			this.ZipCode = zipCode;
			this.City = city;
			this.Country = country;
		}

		public Address(XElement element)
			: base (element)
		{
		}

		public Address(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public string ComplementaryLine
		{
			get
			{
				// The explicit XElement-to-string conversion gives null when the child is missing,
				// so an absent part reads as null instead of throwing.
				return (string) this.Element (SdTag.ComplementaryLine);
			}
			private set
			{
				this.SetValue (SdTag.ComplementaryLine, value);
			}
		}

		public string Street
		{
			get
			{
				return (string) this.Element (SdTag.Street);
			}
			private set
			{
				this.SetValue (SdTag.Street, value);
			}
		}

		public string Postbox
		{
			get
			{
				return (string) this.Element (SdTag.Postbox);
			}
			private set
			{
				this.SetValue (SdTag.Postbox, value);
			}
		}

		public string Locality
		{
			get
			{
				return (string) this.Element (SdTag.Locality);
			}
			private set
			{
				this.SetValue (SdTag.Locality, value);
			}
		}

		public string ZipCode
		{
			get
			{
				return (string) this.Element (SdTag.ZipCode);
			}
			private set
			{
				this.SetValue (SdTag.ZipCode, value);
			}
		}

		public string City
		{
			get
			{
				return (string) this.Element (SdTag.City);
			}
			private set
			{
				this.SetValue (SdTag.City, value);
			}
		}

		public string Country
		{
			get
			{
				return (string) this.Element (SdTag.Country);
			}
			private set
			{
				this.SetValue (SdTag.Country, value);
			}
		}

		public override void AssertValid()
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				// Only the Address tag is accepted as a root, which is the same tag the value
				// constructor creates.
				yield return SdTag.Address;
			}
		}

		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.ComplementaryLine;
				yield return SdTag.Street;
				yield return SdTag.Postbox;
				yield return SdTag.Locality;
				yield return SdTag.ZipCode;
				yield return SdTag.City;
				yield return SdTag.Country;
			}
		}
	}
}
