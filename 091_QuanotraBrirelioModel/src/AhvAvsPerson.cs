/*
 * Reads one person record of an AHV-AVS result. Each getter looks up a single child element on
 * demand and caches nothing between calls. Text, dates and nested children come back as null when
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>AhvAvsPerson</c> class models the AHV-AVS
	/// notifications group complex type.
	/// </summary>
	public class AhvAvsPerson : SdNotificationsGroup
	{
		public AhvAvsPerson(XElement element)
			: base(element)
		{
		}

		public AhvAvsPerson(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public SocialInsuranceIdentification SocialInsuranceIdentification
		{
			get
			{
				XElement e = this.Element (SdTag.SocialInsuranceIdentification);

				if (e != null)
				{
					return new SocialInsuranceIdentification (e, this.Version);
				}

				return null;
			}
		}

		/// <summary>
		/// Each string getter returns null when its child is missing and the element's text
		/// otherwise.
		/// </summary>
		public string EmployeeNumber
		{
			get
			{
				return (string) this.Element (SdTag.EmployeeNumber);
			}
		}

		public string Lastname
		{
			get
			{
				return (string) this.Element (SdTag.Lastname);
			}
		}

		public string Firstname
		{
			get
			{
				return (string) this.Element (SdTag.Firstname);
			}
		}

		public string Nationality
		{
			get
			{
				return (string) this.Element (SdTag.Nationality);
			}
		}

		public Sex Sex
		{
			get
			{
				// Enum.Parse is case-sensitive here and accepts a Sex member name or a numeric
				// string. A missing element passes null and throws ArgumentNullException; unknown
				// text throws ArgumentException.
				string e = (string)this.Element (SdTag.Sex);
				return (Sex)Enum.Parse (typeof (Sex), e);
			}
		}

		public DateTime? DateOfBirth
		{
			get
			{
				// Returns null when the element is absent; otherwise the text is parsed as an XML
				// date, and malformed text throws FormatException.
				return (DateTime?) this.Element (SdTag.DateOfBirth);
			}
		}

		public AhvAvsDeclarationCategory DeclarationCategory
		{
			get
			{
				XElement e = this.Element (SdTag.DeclarationCategory);

				if (e != null)
				{
					return new AhvAvsDeclarationCategory (e, this.Version);
				}

				return null;
			}
		}

		public ProofOfInsurance ProofOfInsurance
		{
			get
			{
				XElement e = this.Element (SdTag.ProofOfInsurance);

				if (e != null)
				{
					return new ProofOfInsurance (e, this.Version);
				}

				return null;
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Person;
			}
		}
	}
}
