/*
 * Holds one bank record. The constructor strips a leading "*" from the PC and records it as a
 * shared PC, turns an empty new IID into null so IsOutdated reflects its presence, and builds the
 * address from the raw fields.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public class BankEntry : IBankEntry
    {
        public BankEntry
        (
            string iid,
            string pc,
            string mainIid,
            string newIid,
            string shortName,
            string fullName,
            string address,
            string poAddress,
            string zip,
            string town,
            string countryCode,
            string swift
        )
        {
            this.Iid = iid;
            // For example, "*01-1234-5" gives PC "01-1234-5" with IsSharedPC true, and "01-1234-5"
            // keeps the PC unchanged with IsSharedPC false.
            this.PC = pc.StartsWith("*") ? pc.Substring(1) : pc;
            this.IsSharedPC = pc.StartsWith("*");

            this.MainIid = mainIid;
            this.NewIid = string.IsNullOrEmpty(newIid)
                ? null
                : newIid;
            this.ShortName = shortName;
            this.FullName = fullName;
            // BankAddress throws "Incoherent address" when a name-first address cannot be rebuilt,
            // so construction fails with it.
            this.Address = new BankAddress(address, poAddress, zip, town, countryCode);
            this.Swift = swift;
        }

        public string Iid { get; }

        public string PC { get; }

        public string Name => this.FullName;

        public IBankAddress Address { get; }

        public bool IsSharedPC { get; }

        public bool IsOutdated => (this.NewIid != null);

        public bool IsQriid => Iban.IsQRIid(this.Iid);

        public string MainIid { get; }

        public string NewIid { get; }

        public string ShortName { get; }

        public string FullName { get; }

        public string Swift { get; }
    }
}
