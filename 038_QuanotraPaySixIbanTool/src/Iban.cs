using System.Globalization;
using System.Linq;

namespace Quanotra.Pay.SixIbanTool
{
    /// <summary>
    /// Swiss IBAN helpers: institution id, QR-IID range and check digits (ISO 13616, mod 97).
    /// </summary>
    public static class Iban
    {
        /// <summary>
        /// Characters 5 to 9 of a CH/LI IBAN hold the institution id.
        /// </summary>
        public static string GetIid(string iban)
        {
            return iban.Substring(4, 5);
        }

        /// <summary>
        /// QR-IIDs are reserved for QR-IBANs and run from 30000 to 31999.
        /// </summary>
        public static bool IsQRIid(string iid)
        {
            return int.TryParse(iid, NumberStyles.None, CultureInfo.InvariantCulture, out var value) && value >= 30000 && value <= 31999;
        }

        /// <summary>
        /// Replaces characters 3 and 4 of the IBAN by its computed check digits.
        /// </summary>
        public static string SynthesizeIban(string iban)
        {
            var rearranged = iban.Substring(4) + iban.Substring(0, 2) + "00";
            var remainder = rearranged.Aggregate(0, (rest, c) => char.IsDigit(c) ? (rest * 10 + (c - '0')) % 97 : (rest * 100 + (char.ToUpperInvariant(c) - 'A' + 10)) % 97);

            return iban.Substring(0, 2) + (98 - remainder).ToString("00", CultureInfo.InvariantCulture) + iban.Substring(4);
        }
    }
}
