/*
 * Holds a postal address as seven immutable strings that are set once in the constructor. No value
 * is validated, so any of them may be null.
 */
using System;

namespace Quanotra.Brirelio3.Engine.Data
{
    public sealed class Address
    {
        /// <summary>
        /// All parameters are strings in a fixed order: complementary, street, post box, locality,
        /// zip code, city, country. Swapping two arguments still compiles. The zip code is a
        /// string, so leading zeros survive.
        /// </summary>
        public Address(String complementaryLine, String streetLine, String postBoxLine, String localityLine, String zipCode,
                       String city, String country)
        {
            this.complementaryLine = complementaryLine;
            this.streetLine = streetLine;
            this.postBoxLine = postBoxLine;
            this.localityLine = localityLine;
            this.zipCode = zipCode;
            this.city = city;
            this.country = country;
        }

        public String ComplementaryLine
        {
            get
            {
                return this.complementaryLine;
            }
        }

        public String StreetLine
        {
            get
            {
                return this.streetLine;
            }
        }

        public String PostBoxLine
        {
            get
            {
                return this.postBoxLine;
            }
        }

        public String LocalityLine
        {
            get
            {
                return this.localityLine;
            }
        }

        public String ZipCode
        {
            get
            {
                return this.zipCode;
            }
        }

        public String City
        {
            get
            {
                return this.city;
            }
        }

        public String Country
        {
            get
            {
                return this.country;
            }
        }

        private readonly String complementaryLine;
        private readonly String streetLine;
        private readonly String postBoxLine;
        private readonly String localityLine;
        private readonly String zipCode;
        private readonly String city;
        private readonly String country;
    }
}
