using Quanotra.Brirelio.Foundation;

using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public partial class Address : SdModel
	{
		/// <summary>
		/// This builds a new envelope instead of wrapping an existing element. Each argument goes
		/// through SetValue, and OrderedSdTags fixes the child order.
		/// </summary>
		public Address(
			BrirelioVersion version,
			string complementaryLine,
			string street,
			string postbox,
			string locality,
			string zipCode,
			string city,
			string country)
			: base (version, SdTag.BusinessAdressEnvelope)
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
				return (string) this.Element (SdTag.BusinessAdressAdditionalData);
			}
			private set
			{
				this.SetValue (SdTag.BusinessAdressAdditionalData, value);
			}
		}

		public string Street
		{
			get
			{
				return (string) this.Element (SdTag.StreetBrirelio2);
			}
			private set
			{
				this.SetValue (SdTag.StreetBrirelio2, value);
			}
		}

		public string Postbox
		{
			get
			{
				return (string) this.Element (SdTag.MailingBox);
			}
			private set
			{
				this.SetValue (SdTag.MailingBox, value);
			}
		}

		public string Locality
		{
			get
			{
				return (string) this.Element (SdTag.BusinessAdressLocality);
			}
			private set
			{
				this.SetValue (SdTag.BusinessAdressLocality, value);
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
				return (string) this.Element (SdTag.BusinessAdressCity);
			}
			private set
			{
				this.SetValue (SdTag.BusinessAdressCity, value);
			}
		}

		public string Country
		{
			get
			{
				return (string) this.Element (SdTag.BusinessAdressCountryISOcode);
			}
			private set
			{
				this.SetValue (SdTag.BusinessAdressCountryISOcode, value);
			}
		}

		public override void AssertValid()
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.BusinessAdressEnvelope;
			}
		}

		/// <summary>
		/// The child order follows the envelope's sequence: additional data, street, postbox,
		/// locality, zip, city, country code.
		/// </summary>
		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.BusinessAdressAdditionalData;
				yield return SdTag.StreetBrirelio2;
				yield return SdTag.MailingBox;
				yield return SdTag.BusinessAdressLocality;
				yield return SdTag.ZipCode;
				yield return SdTag.BusinessAdressCity;
				yield return SdTag.BusinessAdressCountryISOcode;
			}
		}
	}
}
