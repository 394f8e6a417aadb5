/*
 * Immutable result of an IBAN lookup: the IBAN, three bank entries exposed through IBankEntry, and
 * the ISO information that applies.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public class IbanEntry : IIbanEntry
    {
        public IbanEntry(string iban, BankEntry bank, BankEntry mainBank, BankEntry bankBranch, IIsoInformation isoInformation)
        {
            Iban = iban;

            Bank = bank;
            MainBank = mainBank;
            BankBranch = bankBranch;

            IsoInformation = isoInformation;
        }

        public string Iban { get; }

        public IBankEntry Bank { get; }

        public IBankEntry MainBank { get; }

        public IBankEntry BankBranch { get; }

        public IIsoInformation IsoInformation { get; }

        /// <summary>
        /// With no version the ISO information is null; otherwise it is that version's shared
        /// default. Versions outside 1 to 5 throw ArgumentException.
        /// </summary>
        public static IbanEntry Empty(int? formatVersion = null)
        {
            return new IbanEntry(null, null, null, null, formatVersion?.DefaultIsoInformation());
        }
    }
}
