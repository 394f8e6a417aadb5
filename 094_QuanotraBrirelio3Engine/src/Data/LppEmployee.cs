/*
 * Immutable record of one person in a salary result: identity numbers, names, sex, birth date,
 * civil status, category, notifications and that person's LPP contributions. The contributions are
 * copied once into a read-only list in the constructor. Every other value is kept exactly as
 * passed, with no validation.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	public sealed class LppEmployee
	{
		public LppEmployee(
			string socialInsuranceId, string avsInsuranceId, string lastName, string firstName, Sex sex,
			DateTime birthDay, CivilStatus civilStatus, LppEmployeeCategory category, Notifications notifications,
			IEnumerable<LppContribution> lppContributions)
		{
			this.socialInsuranceId = socialInsuranceId;
			this.avsInsuranceId = avsInsuranceId;
			this.lastName = lastName;
			this.firstName = firstName;
			this.sex = sex;
			this.birthDay = birthDay;
			this.civilStatus = civilStatus;
			this.category = category;
			this.notifications = notifications;
			// ToList enumerates the sequence exactly once and throws on null. An empty sequence
			// gives an empty list, so LppContributions is never null.
			this.lppContributions = lppContributions.ToList().AsReadOnly();
		}

		public string SocialInsuranceId
		{
			get
			{
				return this.socialInsuranceId;
			}
		}

		public string AvsInsuranceId
		{
			get
			{
				return this.avsInsuranceId;
			}
		}

		public string LastName
		{
			get
			{
				return this.lastName;
			}
		}

		public string FirstName
		{
			get
			{
				return this.firstName;
			}
		}

		public Sex Sex
		{
			get
			{
				return this.sex;
			}
		}

		public DateTime BirthDay
		{
			get
			{
				return this.birthDay;
			}
		}

		public CivilStatus CivilStatus
		{
			get
			{
				return this.civilStatus;
			}
		}

		public LppEmployeeCategory Category
		{
			get
			{
				return this.category;
			}
		}

		public Notifications Notifications
		{
			get
			{
				return this.notifications;
			}
		}

		/// <summary>
		/// Items are LppContribution subclasses such as LppValidContribution and
		/// LppInvalidContribution; check Type before casting to read amounts or the invalid kind.
		/// </summary>
		public ReadOnlyCollection<LppContribution> LppContributions
		{
			get
			{
				return this.lppContributions;
			}
		}

		private readonly string socialInsuranceId;
		private readonly string avsInsuranceId;
		private readonly string lastName;
		private readonly string firstName;
		private readonly Sex sex;
		private readonly DateTime birthDay;
		private readonly CivilStatus civilStatus;
		private readonly LppEmployeeCategory category;
		private readonly Notifications notifications;
		private readonly ReadOnlyCollection<LppContribution> lppContributions;
	}
}
