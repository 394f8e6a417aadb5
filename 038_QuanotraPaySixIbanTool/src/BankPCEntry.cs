/*
 * Splits a fixed-width line into PC, SIC and IID substrings and exposes the PC in dashed form for
 * lookup.
 */
namespace Quanotra.Pay.SixIbanTool
{
    using Quanotra.Pay.SixIbanTool;

    public class BankPCEntry
    {
        private BankPCEntry(string raw)
        {
            // FromRaw admits lines of 18 or more characters, so the IID takes whatever follows
            // index 15. An 18-character line leaves only 3 characters for it.
            this.PC = raw.Substring(0, 9);
            this.Sic = raw.Substring(9, 6);
            this.Iid = raw.Substring(15);
        }


        public static BankPCEntry FromRaw(string value)
        {
            //	Remarks: Format of the string is:
            //	         PC (9 chars) + SIC (6 chars) + IID (5 chars)

            if (string.IsNullOrEmpty (value) || value.Length < 18)
            {
                return null;
            }

            return new BankPCEntry (value);
        }


        public string PC { get; }
        public string Sic { get; }
        public string Iid { get; }

        public string FormattedPC
        {
            get
            {
                // For example, "011234567" becomes "01-123456-7".
                return this.PC.Substring(0, 2) + "-" + this.PC.Substring(2, 6) + "-" + this.PC.Substring(8, 1);
            }
        }
    }
}
