/*
 * A free-text postal address of one or two lines plus a country code. It writes an optional Ctry
 * element followed by one or two AdrLine elements. Each line is trimmed and stripped of a leading
 * country prefix such as "CH-", so the country is not repeated inside the line text.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Collections.Generic;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;
    using System.Xml.Linq;

    public sealed class UnstructuredAddress : Address
    {
        public UnstructuredAddress(CountryCode country, ExtendedSwiftString1To70 line1)
                : this(country, line1, null)
        {
        }

        /// <summary>
        /// Only line1 is checked for null; line2 may be null and is then omitted from the XML.
        /// </summary>
        public UnstructuredAddress(CountryCode country, ExtendedSwiftString1To70 line1, ExtendedSwiftString1To70 line2)
        {
            ExceptionThrower.ThrowIfNull(line1, "line1");
            this.country = country;
            this.line1 = line1;
            this.line2 = line2;
        }

        public ExtendedSwiftString1To70 Line1
        {
            get
            {
                return this.line1;
            }
        }

        public ExtendedSwiftString1To70 Line2
        {
            get
            {
                return this.line2;
            }
        }

        public CountryCode Country
        {
            get
            {
                return this.country;
            }
        }


        protected override IEnumerable<XElement> BuildXElementsChidren()
        {
            // The value "__" suppresses the Ctry element while the address lines are still
            // written.
            if (this.Country.Value != "__")
            {
                yield return XmlPain001.GetXElement("Ctry", this.Country.Value);
            }
            yield return XmlPain001.GetXElement("AdrLine", this.RemoveCountry(this.Line1.Value));
            if (this.Line2 != null)
            {
                yield return XmlPain001.GetXElement("AdrLine",this.RemoveCountry(this.Line2.Value));
            }
        }

        private readonly ExtendedSwiftString1To70 line1;
        private readonly ExtendedSwiftString1To70 line2;
        private readonly CountryCode country;

        /// <summary>
        /// With country "CH", the line "  CH-8000 Zurich " is trimmed and then loses its first
        /// three characters, the code and the dash, giving "8000 Zurich". A country code that is
        /// not two letters leaves the trimmed line unchanged, and the prefix match is
        /// case-sensitive.
        /// </summary>
        private string RemoveCountry(string address)
        {
            address = address.Trim();
            if(country != null && country.Value.Length == 2)
            {
                string check = country.Value + "-";
                if (address.StartsWith(check)) address = address.Substring(3);
            }
            return address;
        }
    }
}
