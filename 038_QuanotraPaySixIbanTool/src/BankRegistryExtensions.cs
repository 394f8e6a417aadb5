/*
 * Adds lookups on top of the registry's IID and PC indexes. Each IID is canonicalized first. Each
 * method returns the first element of a sequence in which preferred entries, such as main banks or
 * non-shared PCs, are placed before the plain matches, so a fallback applies when no preferred
 * entry exists.
 */
namespace Quanotra.Pay.SixIbanTool
{
    using System.Linq;


    public static class BankRegistryExtensions
    {
        public static BankEntry ResolveMappedIid(this BankRegistry registry, string iid)
        {
            iid = BankRegistry.CanonicalizeIid (iid);

            // A direct IID match wins over the remapped target. With no remapping, null is passed
            // on, which canonicalizes to "" and yields an empty list.
            return registry.FindByIid (iid)
                           .Concat (registry.FindByIid (registry.FindRemapping (iid)?.ToIid))
                           .FirstOrDefault();
        }


        public static BankEntry FindMainBankEntryByIid(this BankRegistry registry, string iid)
        {
            iid = BankRegistry.CanonicalizeIid (iid);

            var bankEntries = registry.FindByIid (iid);

            // Entries naming a main IID contribute that main bank's entries first. For example, a
            // branch with MainIid "100" returns the entry for 100, and an empty MainIid falls back
            // to the entry itself.
            return bankEntries.Where(x => x.MainIid.Length > 0)
                              .SelectMany(x => registry.FindByIid(x.MainIid))
                              .Concat(bankEntries).FirstOrDefault();
        }

        public static BankEntry FindMainBankEntryByQriid(this BankRegistry registry, string iid)
        {
            iid = BankRegistry.CanonicalizeIid(iid);

            var bankEntries = registry.FindByIid(iid);

            // Only entries flagged as QR-IID are redirected to their main IID.
            return bankEntries.Where(x => x.IsQriid)
                              .SelectMany(x => registry.FindByIid(x.MainIid))
                              .Concat(bankEntries).FirstOrDefault();
        }


        public static BankEntry FindMainBankEntryByPC(this BankRegistry registry, string pc)
        {

            if (string.IsNullOrEmpty(pc))
            {
                return null;
            }

            var entries = registry.FindByPC(pc);

            // Non-shared entries come first. If every match is shared, the first shared one is
            // returned.
            return entries.Where(x => x.IsSharedPC == false).Concat(entries).FirstOrDefault();
        }

        public static BankEntry FindBankEntryByIid(this BankRegistry registry, string iid)
        {
            iid = BankRegistry.CanonicalizeIid(iid);

            return registry.FindByIid(iid).FirstOrDefault();
        }

        public static IsoInformation FindIsoEntryByIid(this BankRegistry registry, string iid, int formatVersion)
        {
            iid = BankRegistry.CanonicalizeIid(iid);

            var entry = registry.FindMainBankEntryByIid(iid);

            if (entry == null)
            {
                // An IID with no bank entry gets the default ISO information for the format
                // version.
                return IsoInformationExtensions.DefaultIsoInformation(formatVersion);
            }

            iid = entry.Iid;

            // The match uses the main bank's IID. The indexer throws if the format version is
            // absent, which is why GetBankUpdates passes the version through
            // GetAvailableFormatVersion first.
            return registry.IsoEntries[formatVersion].FirstOrDefault(x => x.Match(iid)) ??
                   IsoInformationExtensions.DefaultIsoInformation(formatVersion);
        }
    }
}
