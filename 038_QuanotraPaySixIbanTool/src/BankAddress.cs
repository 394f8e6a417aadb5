/*
 * Builds an immutable bank address from raw fields, splitting the single address string into a
 * street name and a building number. The number-first or name-first regular expression is chosen
 * by whether the string begins with a digit. Country code falls back to "CH" when null or empty.
 */
namespace Quanotra.Pay.SixIbanTool
{
    using System;
    using System.Text.RegularExpressions;

    public class BankAddress : IBankAddress
    {
        public BankAddress(string address, string poAddress, string zip, string town, string countryCode)
        {
            string street;
            string building;

            BankAddress.DecomposeAddress(address, out street, out building);

            this.Street = street;
            this.BuildingNumber = building;
            this.POBox = poAddress;
            this.Zip = zip;
            this.Town = town;
            this.CountryCode = string.IsNullOrEmpty(countryCode)
                ? "CH"
                : countryCode;
        }

        public string Street { get; }

        public string BuildingNumber { get; }

        public string POBox { get; }

        public string Zip { get; }

        public string Town { get; }

        public string CountryCode { get; }

        private static void DecomposeAddress(string address, out string name, out string num)
        {
            //  Adresse au format :
            //    Bellevue                  => pas de numéro
            //    Av. de la gare 23b        => Av. de la gare;23b
            //    5, Rue du Marché          => Rue du Marché;5
            //    230 route de Malagnou     => route de Malagnou;230

            Match match;

            // A leading digit selects the number-first pattern: "5, Rue du Marché" gives num "5"
            // and name "Rue du Marché", after the ", " separator is consumed. This branch does not
            // check coherence.
            if (address.Length > 0 && char.IsDigit(address[0]) == true)
            {
                match = BankAddress.DecomposeRegexNumName.Match(address);
                name = match.Groups["name"].Value;
                num = match.Groups["num"].Value;
            }
            else
            {
                match = BankAddress.DecomposeRegexNameNum.Match(address);
                name = match.Groups["name"].Value;
                num = match.Groups["num"].Value;

                // Rebuilding name, one space and number must give back the input exactly. "Av. de
                // la gare 23b" gives "Av. de la gare" and "23b" and passes, but with two spaces
                // before "23b" the rebuilt string differs and this throws.
                if (((name + " " + num).TrimEnd()) != address)
                {
                    throw new Exception("Incoherent address");
                }
            }
        }

        /// <summary>
        /// A lazy name, optional spaces, then a number made of a digit, further digits, spaces,
        /// slashes or hyphens, and up to three word characters. The empty alternative lets a street
        /// with no number match as name only.
        /// </summary>
        private static Regex DecomposeRegexNameNum = new Regex(@"(?<name>.*?) *(?<num>(|\d(([\d /\-])*( *\w{0,3}))))$");
        /// <summary>
        /// Digits or hyphens, then commas or spaces, then the rest as name. This pattern is not
        /// anchored at the start.
        /// </summary>
        private static Regex DecomposeRegexNumName = new Regex(@"(?<num>[\d\-]+)([, ]+)(?<name>.*)$");
    }
}
