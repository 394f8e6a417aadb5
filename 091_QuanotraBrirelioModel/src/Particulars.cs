/*
 * Gives typed access to a particulars XML element. Each property reads one child by tag and
 * converts its text to a string, enum, date or integer, or wraps a sub-element in a model that
 * carries this object's Version. The private setters write values back through the base helpers.
 * The version decides how civil status is read and whether the V4-only tags appear in the write
 * order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model {
    public class Particulars : SdModel {

        public Particulars(XElement element) : base(element) { }
        public Particulars(XElement element, BrirelioVersion version) : base(element, version) { }

        /// <summary>
        /// Wraps the child in a model with this object's Version, or returns null when the child is
        /// missing.
        /// </summary>
        public SocialInsuranceIdentification SocialInsuranceIdentification {
            get {
                var element = Element(SdTag.SocialInsuranceIdentification);
                return element == null ? null : new SocialInsuranceIdentification(element, Version);
            }
            private set {
                SetElement(SdTag.SocialInsuranceIdentification, value);
            }
        }

        /// <summary>
        /// Text properties like this one return null when their element is missing, through the
        /// string cast.
        /// </summary>
        public string EmployeeNumber {
            get {
                return (string)Element(SdTag.EmployeeNumber);
            }
            private set {
                SetValue(SdTag.EmployeeNumber, value);
            }
        }

        public string Lastname {
            get {
                return (string)Element(SdTag.Lastname);
            }
            private set {
                SetValue(SdTag.Lastname, value);
            }
        }

        public string Firstname {
            get {
                return (string)Element(SdTag.Firstname);
            }
            private set {
                SetValue(SdTag.Firstname, value);
            }
        }

        public Sex Sex {
            get {
                string value = (string)Element(SdTag.Sex);
                // Unlike civil status, this parse is case-sensitive. A missing Sex element passes
                // null to Enum.Parse, which throws.
                return (Sex)Enum.Parse(typeof(Sex), value);
            }
            private set {
                SetValue(SdTag.Sex, value.ToString());
            }
        }

        public DateTime DateOfBirth {
            get {
                // The non-nullable cast throws when DateOfBirth is missing, so this property never
                // yields an empty result.
                return (DateTime)Element(SdTag.DateOfBirth);
            }
            private set {
                SetValue(SdTag.DateOfBirth, value);
            }
        }

        public string Nationality {
            get {
                return (string)Element(SdTag.Nationality);
            }
            private set {
                SetValue(SdTag.Nationality, value);
            }
        }

        /// <summary>
        /// Below V4 it always returns a V3 view over this element, never null. From V4 it returns
        /// null when the element is missing.
        /// </summary>
        public ICivilStatusAndDate CivilStatus {
            get {
                // Below V4 no separate element is looked up, because the view reads the status
                // straight from this particulars element.
                if (Version < BrirelioVersion.V4) {
                    return new CivilStatusAndDateV3(this);
                } else {
                    var element = Element(SdTag.CivilStatus);
                    return element == null ? null : new CivilStatusAndDateV4(element, Version);
                }
            }
            // A null value is ignored, so this setter cannot remove an existing civil status
            // element.
            private set {
                if (value != null) {
                    SetElement(SdTag.CivilStatus, value.Root);
                }
            }
        }

        /// <summary>
        /// True whenever a SingleParent element exists, whatever its content; false only when it is
        /// absent.
        /// </summary>
        public bool SingleParent {
            get {
                return Element(SdTag.SingleParent) != null;
            }
            private set {
                ToggleElement(SdTag.SingleParent, value);
            }
        }

        public Address Address {
            get {
                var element = Element(SdTag.Address);
                return element == null ? null : new Address(element, Version);
            }
            private set {
                SetElement(SdTag.Address, value);
            }
        }

        public string EmailAddress {
            get {
                return (string)Element(SdTag.EmailAddress);
            }
            private set {
                SetValue(SdTag.EmailAddress, value);
            }
        }

        public string PhoneNumber {
            get {
                return (string)Element(SdTag.PhoneNumber);
            }
            private set {
                SetValue(SdTag.PhoneNumber, value);
            }
        }

        public string ResidenceCanton {
            get {
                return (string)Element(SdTag.ResidenceCanton);
            }
            private set {
                SetValue(SdTag.ResidenceCanton, value);
            }
        }

        public int? MunicipalityId {
            get {
                // Returns null when the element is absent. The nullable cast throws if the text is
                // not an integer.
                return (int?)Element(SdTag.MunicipalityId);
            }
            private set {
                SetValue(SdTag.MunicipalityId, value);
            }
        }

        public string ResidenceCategory {
            get {
                return (string)Element(SdTag.ResidenceCategory);
            }
            private set {
                SetValue(SdTag.ResidenceCategory, value);
            }
        }

        public string DegreeOfRelationship {
            get {
                return (string)Element(SdTag.DegreeOfRelationship);
            }
            private set {
                SetValue(SdTag.DegreeOfRelationship, value);
            }
        }

        public string LanguageCode {
            get {
                return (string)Element(SdTag.LanguageCode);
            }
            private set {
                SetValue(SdTag.LanguageCode, value);
            }
        }
        
        public override void AssertValid() { var v = Version; }

        /// <summary>
        /// Only a Particulars element is accepted as the root of this model.
        /// </summary>
        protected override IEnumerable<SdTag> AllowedSdRootTags {
            get {
                yield return SdTag.Particulars;
            }
        }

        /// <summary>
        /// The order in which child elements are written. Email, phone, municipality and language
        /// only exist from V4, so older documents never get those slots.
        /// </summary>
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
                // For V3, for example, the list runs from Address straight to ResidenceCanton,
                // then ResidenceCategory and DegreeOfRelationship.
                if (Version >= BrirelioVersion.V4) {
                    yield return SdTag.EmailAddress;
                    yield return SdTag.PhoneNumber;
                }
                yield return SdTag.ResidenceCanton;
                if (Version >= BrirelioVersion.V4) {
                    yield return SdTag.MunicipalityId;
                }
                yield return SdTag.ResidenceCategory;
                yield return SdTag.DegreeOfRelationship;
                if (Version >= BrirelioVersion.V4) {
                    yield return SdTag.LanguageCode;
                }
            }
        }
    }
}
