/*
 * Reads an AHV-AVS proof of insurance letter. The address blocks, link, body text and ending
 * salutation are multi-row children wrapped in Rows subclasses. Date, subject and starting
 * salutation are single strings. Every getter looks up its child again on each call and returns
 * null when that child is absent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>ProofOfInsurance</c> class models the AHV-AVS
	/// proof of insurance complex type.
	/// </summary>
	public class ProofOfInsurance : SdModel
	{
		public ProofOfInsurance(XElement element)
			: base(element)
		{
		}

		public ProofOfInsurance(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// Each Rows-based getter builds a new wrapper on every call and passes on this Version.
		/// </summary>
		public LinkRows Link
		{
			get
			{
				XElement e = this.Element (SdTag.Link);

				if (e != null)
				{
					return new LinkRows (e, this.Version);
				}
				
				return null;
			}
		}

		public AddressRows CompensationOffice
		{
			get
			{
				XElement e = this.Element (SdTag.CompensationOffice);

				if (e != null)
				{
					return new AddressRows (e, this.Version);
				}
				
				return null;
			}
		}

		public AddressRows Company
		{
			get
			{
				// The company address uses Address and CompensationOffice uses
				// CompensationOffice. AddressRows allows both.
				XElement e = this.Element (SdTag.Address);

				if (e != null)
				{
					return new AddressRows (e, this.Version);
				}
				
				return null;
			}
		}

		public string Date
		{
			get
			{
				// The date is returned as raw element text; nothing here parses it or checks its
				// format.
				return (string) this.Element (SdTag.Date);
			}
		}

		public string Subject
		{
			get
			{
				return (string) this.Element (SdTag.Subject);
			}
		}

		public string StartingSalutation
		{
			get
			{
				return (string) this.Element (SdTag.StartingSalutation);
			}
		}

		public TextRows Text
		{
			get
			{
				// Text is a multi-row block, so it is returned as TextRows rather than as a single
				// string.
				XElement e = this.Element (SdTag.Text);

				if (e != null)
				{
					return new TextRows (e, this.Version);
				}
				
				return null;
			}
		}

		public EndingSalutationRows EndingSalutation
		{
			get
			{
				XElement e = this.Element (SdTag.EndingSalutation);

				if (e != null)
				{
					return new EndingSalutationRows (e, this.Version);
				}
				
				return null;
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.ProofOfInsurance;
			}
		}
	}
}
