/*
 * Immutable employee record. The scalar fields are stored as given, and the LPP codes and the
 * entry and exit dates are copied into read-only lists. Id is nullable, so an employee can exist
 * without one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quanotra.Brirelio3.ToolBox;


namespace Quanotra.Brirelio3.Engine.Data
{
    public sealed class Employee
    {
        /// <summary>
        /// The three sequences are enumerated immediately, so lazy queries passed in run here,
        /// once. A null sequence makes ToList throw ArgumentNullException.
        /// </summary>
        public Employee(Int32? id, String socialInsuranceId, String avsInsuranceId, String lastName, String firstName, Sex sex,
                        DateTime birthDay, CivilStatus civilStatus, IEnumerable<String> lppCodes, IEnumerable<DateTime> entryDates,
                        IEnumerable<DateTime> exitDates)
        {
            this.id = id;
            this.socialInsuranceId = socialInsuranceId;
            this.avsInsuranceId = avsInsuranceId;
            this.lastName = lastName;
            this.firstName = firstName;
            this.sex = sex;
            this.birthDay = birthDay;
            this.civilStatus = civilStatus;
            // ToList takes a snapshot, so later changes to the caller's collections do not show
            // through these properties.
            this.lppCodes = lppCodes.ToList().AsReadOnly();
            this.entryDates = entryDates.ToList().AsReadOnly();
            this.exitDates = exitDates.ToList().AsReadOnly();
        }

        public Int32? Id
        {
            get
            {
                return this.id;
            }
        }

        public String SocialInsuranceId
        {
            get
            {
                return this.socialInsuranceId;
            }
        }

        public String AvsInsuranceId
        {
            get
            {
                return this.avsInsuranceId;
            }
        }

        public String LastName
        {
            get
            {
                return this.lastName;
            }
        }

        public String FirstName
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

        public ReadOnlyCollection<String> LppCodes
        {
            get
            {
                return this.lppCodes;
            }
        }

        public ReadOnlyCollection<DateTime> EntryDates
        {
            get
            {
                return this.entryDates;
            }
        }

        public ReadOnlyCollection<DateTime> ExitDates
        {
            get
            {
                return this.exitDates;
            }
        }

        readonly Int32? id;
        readonly String socialInsuranceId;
        readonly String avsInsuranceId;
        readonly String lastName;
        readonly String firstName;
        readonly Sex sex;
        readonly DateTime birthDay;
        readonly CivilStatus civilStatus;
        readonly ReadOnlyCollection<String> lppCodes;
        readonly ReadOnlyCollection<DateTime> entryDates;
        readonly ReadOnlyCollection<DateTime> exitDates;
    }
}
