namespace Quanotra.Brirelio.Model
{
	using System.Collections.Generic;
	using System.Xml.Linq;
	
	/// <summary>
	/// This class represents an allgemeiner Lohnausweis element. It has this name
	/// since "General" has a special meaning in the Model namespace (existing "DataDescription"
	/// classes).
	/// </summary>
	public class GeneralSalaryDeclarationDescription : SdModel
	{
		/// <summary>
		/// Initializes a new instance of the GeneralSalaryDeclarationDescription class from an existing spec element.
		/// </summary>
		/// <param name="element">The spec element to wrap.</param>
		public GeneralSalaryDeclarationDescription(XElement element)
			: base(element)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GeneralSalaryDeclarationDescription class wrapping an existing spec element and
		/// with a custom brirelio version.
		/// </summary>
		/// <param name="element">The spec element to wrap.</param>
		/// <param name="version">The brirelio version.</param>
		public GeneralSalaryDeclarationDescription(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// The explicit DateTime cast throws if the element is missing or not a valid XML date.
		/// </summary>
		public System.DateTime CreationDate
		{
			get
			{
				return (System.DateTime) this.Element (SdTag.CreationDate);
			}
		}

		public AccountingPeriod AccountingPeriod
		{
			get
			{
				// The explicit int cast throws if the year element is missing or not an integer.
				int year = (int) this.Element (SdTag.AccountingPeriod);
				// Always builds a whole-year period. For example, a year element of 2012 gives
				// AccountingPeriod.Year(2012).
				return new AccountingPeriod.Year (year);
			}
		}

		public ContactPerson ContactPerson
		{
			get
			{
				// Optional. Returns null when it is absent.
				var e = this.Element (SdTag.ContactPerson);
				return e == null ? null : new ContactPerson (e, this.Version);
			}
		}

		public Notifications Comment
		{
			get
			{
				// This one is optional.
				var e = this.Element(SdTag.Notification);
				// Wraps the element as SdNotifications while the property is typed Notifications.
				return e == null ? null : new SdNotifications(e, this.Version);
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets the collection of allowed SD tags for the Root element.
		/// </summary>
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.GeneralSalaryDeclarationDescription;
			}
		}
	}
}
