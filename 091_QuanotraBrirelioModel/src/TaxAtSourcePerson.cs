/*
 * Read-only view of one person element in a tax-at-source result. Each property reads a child
 * element on demand, and child groups come back as new wrappers that carry this person's version.
 * Civil status depends on the version: before V4 it is read from the person element itself, and
 * from V4 on from a separate CivilStatus child.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Person
	/// 
	/// ATypes.xsd:
	/// [top] Person
    /// </summary>
    public class TaxAtSourcePerson : SdNotificationsGroup, INotificationsGroup
    {
        public TaxAtSourcePerson(XElement element) : base(element) { }
        public TaxAtSourcePerson(XElement element, BrirelioVersion version) : base(element, version) { }

        public SocialInsuranceIdentification SocialInsuranceIdentification
        {
            get
            {
                // Returns null when the child is missing. The civil status getter (from V4 on) and
                // the salary group getter use the same pattern.
                XElement node = this.Element(SdTag.SocialInsuranceIdentification);
                if (node != null)
                {
                    return new SocialInsuranceIdentification(node, this.Version);
                }
                return null;
            }
        }

        public string EmployeeNumber
        {
            get { return (string)this.Element(SdTag.EmployeeNumber); }
        }

        public string Lastname
        {
            get { return (string)this.Element(SdTag.Lastname); }
        }

        public string Firstname
        {
            get { return (string)this.Element(SdTag.Firstname); }
        }

        public Sex Sex
        {
            get
            {
                string value = (string)this.Element(SdTag.Sex);
                // Enum.Parse is case-sensitive here. It throws ArgumentNullException when the Sex
                // element is missing, and ArgumentException when the text matches no Sex member.
                return (Sex)Enum.Parse(typeof(Sex), value);
            }
        }

        public DateTime? DateOfBirth
        {
            get { return (DateTime?)this.Element(SdTag.DateOfBirth); }
        }

        public ICivilStatusAndDate CivilStatus
        {
            get
            {
                if (this.Version < BrirelioVersion.V4)
                {
                    // Wraps the whole person rather than a child, so for versions before V4 this
                    // never returns null.
                    return new CivilStatusAndDateV3(this);
                }
                XElement node = this.Element(SdTag.CivilStatus);
                if (node != null)
                {
                    return new CivilStatusAndDateV4(node, this.Version);
                }
                return null;
            }
        }

        public TaxAtSourceSalaryGroup TaxAtSourceSalaryGroup
        {
            get
            {
                XElement node = this.Element(SdTag.TaxAtSourceSalaries);
                if (node != null)
                {
                    return new TaxAtSourceSalaryGroup(node, this.Version);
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
