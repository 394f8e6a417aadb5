/*
 * Models a person's civil status in two XML layouts behind one interface. Below V4 the status is a
 * plain child of the person or particulars element, so CivilStatusAndDateV3 wraps that parent
 * element itself and has no date. From V4 the status is its own element holding a status and a
 * valid-as-of date, and CivilStatusAndDateV4 wraps that element. Particulars.CivilStatus chooses
 * which one to build from the document version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model {
    public abstract class CivilStatusAndDate : SdModel, ICivilStatusAndDate {

        public CivilStatusAndDate(XElement element) : base(element) { }
        public CivilStatusAndDate(XElement element, BrirelioVersion version) : base(element, version) { }

        public abstract CivilStatus Status { get; protected set; }
        public abstract DateTime? ValidAsOf { get; protected set; }
    }

    /// <summary>
    /// Reads and writes the status directly in the enclosing element. Its tag list matches
    /// Particulars below V4, tag for tag and in the same order, and it accepts the particulars and
    /// person elements as its root.
    /// </summary>
    public sealed class CivilStatusAndDateV3 : CivilStatusAndDate {

        public CivilStatusAndDateV3(Particulars particulars) : base(particulars.Root, particulars.Version) { }
        public CivilStatusAndDateV3(ContributionsPerson person) : base(person.Root, person.Version) { }
        public CivilStatusAndDateV3(TaxAtSourcePerson person) : base(person.Root, person.Version) { }

        public override CivilStatus Status {
            get {
                string value = (string)Element(SdTag.CivilStatus);
                // Parsing ignores case, so "married" and "Married" give the same member. A missing
                // element yields null and an unknown name does not parse, and Enum.Parse throws in
                // both cases.
                return (CivilStatus)Enum.Parse(typeof(CivilStatus), value, true);
            }
            protected set {
                SetValue(SdTag.CivilStatus, value.ToString());
            }
        }

        public override DateTime? ValidAsOf {
            get {
                // This layout carries no date, so reading always yields null and writing throws.
                return null;
            }
            protected set {
                throw PropertyNotAvailableException(SdTag.ValidAsOf);
            }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags {
            get {
                yield return SdTag.Particulars;
                yield return SdTag.Person;
            }
        }

        protected override IEnumerable<SdTag> OrderedSdTags {
            get {
                yield return SdTag.SocialInsuranceIdentification;
                yield return SdTag.EmployeeNumber;
                yield return SdTag.Lastname;
                yield return SdTag.Firstname;
                yield return SdTag.Sex;
                yield return SdTag.DateOfBirth;
                yield return SdTag.Nationality;
                yield return SdTag.CivilStatus;
                yield return SdTag.SingleParent;
                yield return SdTag.Address;
                yield return SdTag.ResidenceCanton;
                yield return SdTag.ResidenceCategory;
                yield return SdTag.DegreeOfRelationship;
            }
        }
    }

    public sealed class CivilStatusAndDateV4 : CivilStatusAndDate {

        public CivilStatusAndDateV4(XElement element) : base(element) { }
        public CivilStatusAndDateV4(XElement element, BrirelioVersion version) : base(element, version) { }

        public override CivilStatus Status {
            get {
                // Here the value sits in a Status child of the civil status element, not in a
                // CivilStatus element as in V3.
                string value = (string)Element(SdTag.Status);
                return (CivilStatus)Enum.Parse(typeof(CivilStatus), value, true);
            }
            protected set {
                SetValue(SdTag.Status, value.ToString());
            }
        }

        public override DateTime? ValidAsOf {
            get {
                // The nullable cast returns null when ValidAsOf is absent instead of throwing.
                return (DateTime?)Element(SdTag.ValidAsOf);
            }
            protected set {
                SetValue(SdTag.ValidAsOf, value);
            }
        }

        public override void AssertValid() { }

        /// <summary>
        /// The root of this view is the CivilStatus element itself, not the person.
        /// </summary>
        protected override IEnumerable<SdTag> AllowedSdRootTags {
            get {
                yield return SdTag.CivilStatus;
            }
        }

        protected override IEnumerable<SdTag> OrderedSdTags {
            get {
                yield return SdTag.Status;
                yield return SdTag.ValidAsOf;
            }
        }
    }
}
