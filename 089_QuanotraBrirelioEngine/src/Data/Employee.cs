using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	/// <summary>
	/// Read-only snapshot of an employee. The constructor copies the lists, so later changes to the
	/// source sequences are not seen.
	/// </summary>
	public sealed class Employee
	{
		public Employee(int? id, String socialInsuranceId, String avsInsuranceId, String lastName, String firstName, Sex sex, DateTime birthDay, CivilStatus civilStatus, IEnumerable<string> lppCodes, IEnumerable<DateTime> entryDates, IEnumerable<DateTime> exitDates)
		{
			this.id = id;
			this.socialInsuranceId = socialInsuranceId;
			this.avsInsuranceId = avsInsuranceId;
			this.lastName = lastName;
			this.firstName = firstName;
			this.sex = sex;
			this.birthDay = birthDay;
			this.civilStatus = civilStatus;
			// Each sequence is read once into a list. A null sequence throws
			// ArgumentNullException.
			this.lppCodes = lppCodes.ToList().AsReadOnly();
			this.entryDates = entryDates.ToList().AsReadOnly();
			this.exitDates = exitDates.ToList().AsReadOnly();
		}
		
		/// <summary>
		/// Gets the application specific ID of this employee
		/// </summary>
		/// <value>The identifier.</value>
		public int? Id
		{
			get
			{
				return this.id;
			}
		}

		/// <summary>
		/// Gets the social insurance id (13-digit AHV/AVS number) of the employee.
		/// </summary>
		/// <value>The social insurance id (13-digit AHV/AVS number) of the employee.</value>
		public string SocialInsuranceId
		{
			get
			{
				return this.socialInsuranceId;
			}
		}

		/// <summary>
		/// Gets the AHV/AVS insurance id of the employee.
		/// </summary>
		/// <value>The AHV/AVS insurance id of the employee.</value>
		public string AvsInsuranceId
		{
			get
			{
				return this.avsInsuranceId;
			}
		}

		/// <summary>
		/// Gets the last name of the employee.
		/// </summary>
		/// <value>The last name of the employee.</value>
		public string LastName
		{
			get
			{
				return this.lastName;
			}
		}

		/// <summary>
		/// Gets the first name of the employee.
		/// </summary>
		/// <value>The first name of the employee.</value>
		public string FirstName
		{
			get
			{
				return this.firstName;
			}
		}

		/// <summary>
		/// Gets the sex of the employee.
		/// </summary>
		/// <value>The sex of the employee.</value>
		public Sex Sex
		{
			get
			{
				return this.sex;
			}
		}

		/// <summary>
		/// Gets the date of birth of the employee.
		/// </summary>
		/// <value>The date of birth of the employee.</value>
		public DateTime BirthDay
		{
			get
			{
				return this.birthDay;
			}
		}

		/// <summary>
		/// Gets the civil status of the employee.
		/// </summary>
		/// <value>The civil status of the employee.</value>
		public CivilStatus CivilStatus
		{
			get
			{
				return this.civilStatus;
			}
		}

		/// <summary>
		/// Gets the list of LPP codes for this employee.
		/// </summary>
		/// <value>The list of LPP codes for this employee.</value>
		public ReadOnlyCollection<string> LppCodes
		{
			get
			{
				return this.lppCodes;
			}
		}

		/// <summary>
		/// Gets the entry dates for this employee.
		/// </summary>
		/// <value>The entry dates for this employee.</value>
		public ReadOnlyCollection<DateTime> EntryDates
		{
			get
			{
				return this.entryDates;
			}
		}

		/// <summary>
		/// Gets the exit dates for this employee.
		/// </summary>
		/// <value>The exit dates for this employee.</value>
		public ReadOnlyCollection<DateTime> ExitDates
		{
			get
			{
				return this.exitDates;
			}
		}

		/// <summary>
		/// Evaluated lazily: employees are built each time the result is enumerated, and every pass
		/// creates new instances.
		/// </summary>
		public static IEnumerable<Employee> FromCompany(Quanotra.Brirelio.Model.Company model)
		{
			return model.Staff.Select(p => FromPerson(p));
		}

		private static Employee FromPerson(Quanotra.Brirelio.Model.Person model)
		{
			var particulars = model.Particulars;
			var social = particulars.SocialInsuranceIdentification;

			// The id is null because the model has no application id. Entry dates are always empty
			// because only exit dates are mapped from the model.
			return new Employee(null, social.SvAsNumber, social.AhvAvsNumber,
					particulars.Lastname,  particulars.Firstname,  (Sex) particulars.Sex,  particulars.DateOfBirth,
					(CivilStatus) particulars.CivilStatus.Status, model.LppCodes,
					Enumerable.Empty<DateTime>(), model.Work.ExitDates);
		}
		
		
		private readonly int? id;
		private readonly string socialInsuranceId;
		private readonly string avsInsuranceId;
		private readonly string lastName;
		private readonly string firstName;
		private readonly Sex sex;
		private readonly DateTime birthDay;
		private readonly CivilStatus civilStatus;
		private readonly ReadOnlyCollection<string> lppCodes;
		private readonly ReadOnlyCollection<DateTime> entryDates;
		private readonly ReadOnlyCollection<DateTime> exitDates;
	}

}
