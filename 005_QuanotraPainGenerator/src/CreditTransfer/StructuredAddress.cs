/*
 * Holds a structured postal address and turns it into pain.001 address child elements. The shorter
 * constructors pass null for the optional street name and building number, and the longest one
 * checks the required parts and stores all five values. BuildXElementsChidren writes only those
 * optional parts that are set, then the postcode and town, and finally the country, after
 * normalizing a country prefix found in the postcode.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Common.Support.Extensions;
    using Tools;
    using System;

    public sealed class StructuredAddress : Address
    {
        public StructuredAddress(CountryCode country, ExtendedSwiftString1To16 postcode, ExtendedSwiftString1To35 townName)
            : this(country, postcode, townName, null, null)
        {
        }

        public StructuredAddress(CountryCode country, ExtendedSwiftString1To16 postcode, ExtendedSwiftString1To35 townName, ExtendedSwiftString1To70 streetName)
            : this(country, postcode, townName, streetName, null)
        {
        }

        /// <summary>
        /// Postcode, town name and country are required; street name and building number may be
        /// null.
        /// </summary>
        public StructuredAddress(CountryCode country, ExtendedSwiftString1To16 postcode, ExtendedSwiftString1To35 townName, ExtendedSwiftString1To70 streetName, ExtendedSwiftString1To16 buildingNumber)
        {
            postcode.ThrowIfNull(nameof(postcode));
            townName.ThrowIfNull(nameof(townName));
            country.ThrowIfNull(nameof(country));

            if (buildingNumber != null)
            {
                //	BuildingNumber requires the StreetName to be set.
                streetName.ThrowIfNull(nameof(streetName));
            }

            this.streetName = streetName;
            this.buildingNumber = buildingNumber;
            this.postcode = postcode;
            this.townName = townName;
            this.country = country;
        }

        public ExtendedSwiftString1To70 StreetName
        {
            get
            {
                return this.streetName;
            }
        }

        public ExtendedSwiftString1To16 BuildingNumber
        {
            get
            {
                return this.buildingNumber;
            }
        }

        public ExtendedSwiftString1To16 Postcode
        {
            get
            {
                return this.postcode;
            }
        }

        public ExtendedSwiftString1To35 TownName
        {
            get
            {
                return this.townName;
            }
        }

        public CountryCode Country
        {
            get
            {
                return this.country;
            }
        }

        /// <summary>
        /// Elements are yielded in the fixed order street, building number, postcode, town,
        /// country; a null StreetName or BuildingNumber produces no element.
        /// </summary>
        protected override IEnumerable<XElement> BuildXElementsChidren()
        {
            if (this.StreetName != null)
            {
                yield return XmlPain001.GetXElement("StrtNm", this.StreetName.Value);
            }

            if (this.BuildingNumber != null)
            {
                yield return XmlPain001.GetXElement("BldgNb", this.BuildingNumber.Value);
            }

            // Null values become empty strings so the prefix and length checks below cannot throw.
            string postcode = this.Postcode.Value ?? "";
            string country = this.Country.Value ?? "";

            if (country.Length == 2)
            {
                // A postcode that repeats its country, e.g. country CH with postcode CH-8000,
                // loses the three-character prefix and becomes 8000.
                if (postcode.StartsWith(country + "-"))
                {
                    postcode = postcode.Substring(3);
                }
            }

            // The placeholder country "__" takes its real code from the postcode when that starts
            // with two letters and a hyphen: DE-10115 gives country DE and postcode 10115.
            if (country == "__")
            {
                // A postcode of three characters or fewer, or one like 1234 whose third character
                // is not a hyphen, clears the country, so no Ctry element is written.
                if (postcode.Length > 3)
                {
                    if (postcode[2] == '-' && char.IsLetter(postcode[0]) && char.IsLetter(postcode[1]))
                    {
                        country = postcode.Substring(0, 2);
                        postcode = postcode.Substring(3);
                    }
                    else
                    {
                        country = "";
                    }
                }
                else
                {
                    country = "";
                }
            }

            yield return XmlPain001.GetXElement("PstCd", postcode);
            yield return XmlPain001.GetXElement("TwnNm", this.TownName.Value);

            // Ctry is left out when the country ended up empty.
            if (!string.IsNullOrEmpty(country))
            {
                yield return XmlPain001.GetXElement("Ctry", country);
            }
        }

        private readonly ExtendedSwiftString1To70 streetName;
        private readonly ExtendedSwiftString1To16 buildingNumber;
        private readonly ExtendedSwiftString1To16 postcode;
        private readonly ExtendedSwiftString1To35 townName;
        private readonly CountryCode country;
    }
}
