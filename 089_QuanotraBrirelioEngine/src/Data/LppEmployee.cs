/*
 * Builds one flat, sorted employee list with LPP contributions from the model's staff data.
 * FromModel reads the Identified, Unknown and Missing person groups and tags every person with the
 * matching category. It then joins the three groups and orders them by last name, first name and
 * birth date. Each person goes through FromContributionsPerson, which copies identity fields,
 * casts sex and civil status by numeric value, and converts the person's contributions. The
 * constructor materializes those contributions, so the lazy contribution conversion runs when each
 * employee is created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class LppEmployee
	{
		public LppEmployee(string socialInsuranceId, string avsInsuranceId, string lastName, string firstName, Sex sex, DateTime birthDay, CivilStatus civilStatus, LppEmployeeCategory category, Sb.INotificationsGroup notifications, IEnumerable<LppContribution> lppContributions)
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
			// ToList runs LppContribution.FromModel at this point. A contribution error therefore
			// surfaces while the employee is being constructed. The list is a snapshot that later
			// changes to the source do not reach.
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

		public Sb.INotificationsGroup Notifications
		{
			get
			{
				return this.notifications;
			}
		}

		public ReadOnlyCollection<LppContribution> LppContributions
		{
			get
			{
				return this.lppContributions;
			}
		}

		/// <summary>
		/// The sequence is deferred, so every enumeration converts and sorts again and produces new
		/// LppEmployee objects. Strings sort with the default comparer. Two people both named
		/// Muller Anna are ordered by birth date.
		/// </summary>
		public static IEnumerable<LppEmployee> FromModel(Sb.ContributionsStaff source)
		{
			var valide = LppEmployee.FromContributionsPersons(source.Identified, LppEmployeeCategory.Identified);
			var inconnu = LppEmployee.FromContributionsPersons(source.Unknown, LppEmployeeCategory.Unknown);
			var manquantes = LppEmployee.FromContributionsPersons(source.Missing, LppEmployeeCategory.Missing);

			return valide
				.Concat(inconnu)
				.Concat(manquantes)
				.OrderBy(p => p.LastName)
				.ThenBy(p => p.FirstName)
				.ThenBy(p => p.BirthDay);
		}

		private static IEnumerable<LppEmployee> FromContributionsPersons(Sb.ContributionsPersons source, LppEmployeeCategory category)
		{
			// A missing group counts as an empty group, so a source that lacks any of the three
			// groups still converts.
			if (source == null)
			{
				return Enumerable.Empty<LppEmployee>();
			}
			else
			{
				return source.Select(x => LppEmployee.FromContributionsPerson(x, category));
			}
		}

		private static LppEmployee FromContributionsPerson(Sb.ContributionsPerson source, LppEmployeeCategory category)
		{
			// Each person must carry a social insurance identification, because it is read without
			// a null check.
			var ins = source.SocialInsuranceIdentification;
			var socialInsuranceId = ins.SvAsNumber;
			var avsInsuranceId = ins.AhvAvsNumber;
			var lastName = source.Lastname;
			var firstName = source.Firstname;
			// Both casts map by underlying numeric value, so the model enums and the engine enums
			// must use the same numbering.
			var sex = (Sex) source.Sex;
			// DateOfBirth must carry a value; .Value is read directly.
			var birthDay = source.DateOfBirth.Value;
			var civilStatus = (CivilStatus) source.CivilStatus.Status;

			// The person object itself is passed as the notifications group. Keeping only the date
			// part of the birth date stops a time component from affecting the tie-break in the
			// sort.
			return new LppEmployee
			(
				socialInsuranceId,
				avsInsuranceId,
				lastName,
				firstName,
				sex,
				birthDay.Date,
				civilStatus,
				category,
				source,
				LppContribution.FromModel(source.Contributions)
			);
		}

		private readonly Sb.INotificationsGroup notifications;
		private readonly LppEmployeeCategory category;
		private readonly CivilStatus civilStatus;
		private readonly DateTime birthDay;

		private readonly string socialInsuranceId;
		private readonly string avsInsuranceId;
		private readonly string lastName;
		private readonly string firstName;
		private readonly Sex sex;

		private readonly ReadOnlyCollection<LppContribution> lppContributions;
	}
}
