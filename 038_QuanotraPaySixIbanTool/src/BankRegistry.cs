namespace Quanotra.Pay.SixIbanTool
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Immutable lookup tables over bank, postal-account, remapping and ISO data, with indexes
    /// built once in the constructor.
    /// </summary>
    public class BankRegistry : IIbanResolver
    {
        public BankRegistry
        (
            IEnumerable<BankEntry> bankEntries,
            Dictionary<int, IEnumerable<IsoInformation>> isoEntries,
            IEnumerable<BankPCEntry> bankPCEntries,
            IEnumerable<BankRemapping> bankRemappings
        )
        {
            this.bankEntries = bankEntries.ToImmutableList();
            this.isoEntries = isoEntries.ToImmutableDictionary(pair => pair.Key, pair => pair.Value.ToImmutableList());
            this.bankPCEntries = bankPCEntries.ToImmutableList();
            this.bankRemappings = bankRemappings.ToImmutableList();

            this.mapByIid = BankRegistry.CreateMap(this.bankEntries, entry => entry.Iid);
            this.mapByPC = BankRegistry.CreateMap(this.bankEntries, entry => entry.PC);
            // ToDictionary throws on duplicate formatted PCs, so the postal-account list must not
            // repeat a PC.
            this.mapToBankPC = this.bankPCEntries.ToDictionary((x) => x.FormattedPC);

            var mapping = new Dictionary<string, BankRemapping>();
            // The first remapping for a given FromIid wins; later lines with the same FromIid are
            // ignored.
            foreach (var remapping in this.bankRemappings)
            {
                if (mapping.ContainsKey(remapping.FromIid))
                {
                    if (mapping[remapping.FromIid].ToIid != remapping.ToIid)
                    {
                        // Conflict. This should never happen. Check the content of
                        // pc-bank-list.txt if that happens
                    }
                }
                else
                {
                    mapping[remapping.FromIid] = remapping;
                }
            }
            this.mapToCurrentIid = mapping;
        }

        

        private readonly System.Collections.Immutable.ImmutableList<BankEntry> bankEntries;
        private readonly System.Collections.Immutable.ImmutableDictionary<int, System.Collections.Immutable.ImmutableList<IsoInformation>> isoEntries;
        private readonly System.Collections.Immutable.ImmutableList<BankPCEntry> bankPCEntries;
        private readonly System.Collections.Immutable.ImmutableList<BankRemapping> bankRemappings;

        private readonly Dictionary<string, List<BankEntry>> mapByIid;
        private readonly Dictionary<string, List<BankEntry>> mapByPC;
        private readonly Dictionary<string, BankPCEntry> mapToBankPC;
        private readonly Dictionary<string, BankRemapping> mapToCurrentIid;



        /// <summary>
        /// Falls back to the highest loaded version when the requested one is absent; throws if no
        /// ISO file was loaded at all.
        /// </summary>
        public int GetAvailableFormatVersion(int formatVersion)
        {
            if (this.isoEntries.ContainsKey (formatVersion))
            {
                return formatVersion;
            }
            return this.isoEntries.Keys.Max();
        }

        /// <summary>
        /// Gets the list of bank entries.
        /// </summary>
        /// <value>The bank entries list.</value>
        public IReadOnlyList<BankEntry> BankEntries => this.bankEntries;


        /// <summary>
        /// Gets information about the ISO preprocesing side-tasks.
        /// </summary>
        public IReadOnlyDictionary<int, ImmutableList<IsoInformation>> IsoEntries => this.isoEntries;

        public IReadOnlyList<BankEntry> FindByIid(string iid)
        {
            // Canonicalizing makes "03077" and "3077" hit the same key; non-numeric input throws
            // FormatException.
            iid = CanonicalizeIid(iid);

            if (string.IsNullOrEmpty(iid))
            {
                return ImmutableList<BankEntry>.Empty;
            }

            if (this.mapByIid.TryGetValue(iid, out var entries))
            {
                return entries;
            }

            return ImmutableList<BankEntry>.Empty;
        }

        

        /// <summary>
        /// Finds the mapping to the current institution identification number.
        /// </summary>
        /// <remarks>
        /// Many bank changed their institution identification number when they
        /// grouped or reorganized. This codes keeps track of all these changes
        /// and provides a way to map the past to the present.
        /// </remarks>
        /// <param name="iid">The institution identification number.</param>
        /// <returns></returns>
        public BankRemapping FindRemapping(string iid)
        {
            // An empty IID is still looked up, and since no key is empty it simply returns null.
            iid = CanonicalizeIid(iid);

            if (this.mapToCurrentIid.TryGetValue(iid, out var mapping))
            {
                return mapping;
            }

            return null;
        }

        public IReadOnlyList<BankEntry> FindByPC(string pc)
        {
            // Keys are the stripped PC values from the master data, without the shared "*" marker.
            if (this.mapByPC.TryGetValue(pc, out var entries))
            {
                return entries;
            }

            return ImmutableList<BankEntry>.Empty;
        }

        /// <summary>
        /// A supplied complement skips preprocessing; otherwise an IBAN yields its IID as
        /// complement, and a postal account yields a formatted PC and sets account to null.
        /// </summary>
        public IbanResolution Resolve(string account, string complement)
        {
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }

            if (string.IsNullOrEmpty(complement) && (
                PreprocessIban(ref account, out complement) ||
                PreprocessPCCode(ref account, out complement)))
            {
                // A complement that reads as a postal account but is not in the postal list is
                // reported as unknown rather than being passed to the kernel.
                if (complement != null)
                {
                    if (this.mapToBankPC.TryGetValue(complement, out var pcEntry))
                    {
                        var pcBank = this.FindMainBankEntryByIid(pcEntry.Iid);
                        var bankBranch = this.FindBankEntryByIid(pcEntry.Iid);
                        var entry = new IbanEntry(null, pcBank, pcBank, bankBranch, null);
                        return new IbanResolution(entry, IbanResolutionStatus.BankResolvedByPC);
                    }
                    if (BankRegistry.ConvertToPCCode(complement) != null)
                    {
                        var entry = IbanEntry.Empty();
                        return new IbanResolution(entry, IbanResolutionStatus.BankPCCodeUnknown);
                    }
                }
            }

            IbanKernel kernel = BankRegistry.GetIbanKernel(account, complement);

            //  The changes made to the kernels in 2018 have introduced strange
            //  ResultCode values that need to be converted here.
            BankEntry bank;
            var status = BankResolver.ToStatus(kernel.ResultCode);

            if (status.IsValid())
            {
                // A PC-based match is tried first because it points at the specific institution
                // holding the postal account; the IID is the fallback.
                if (!string.IsNullOrEmpty(kernel.PC))
                {
                    bank = this.FindMainBankEntryByPC(kernel.PC) ?? this.FindMainBankEntryByIid(kernel.Iid);
                }
                else
                {
                    bank = this.FindMainBankEntryByIid(kernel.Iid);
                }

                var mainBank = this.FindMainBankEntryByIid(kernel.Iid);
                var bankBranch = this.FindBankEntryByIid(kernel.Iid);

                // Strict structured results whose IID is in the QR range are reported as QR-IBAN.
                if (status == IbanResolutionStatus.IbanStructuredStrictQR && Iban.IsQRIid(kernel.Iid))
                {
                    status = IbanResolutionStatus.QrIban;
                }

                return CreateIbanResolution (kernel.Iban, status, bank, mainBank, bankBranch, null);
            }
            if (status == IbanResolutionStatus.BankUnknown || status == IbanResolutionStatus.BankAccountUnknown)
            {
                // Check if account or complement is a QR-IBAN and return corresponding Bank (if known)
                if (account != null && account.Length == 21 && account.StartsWith ("CH", StringComparison.Ordinal) && char.IsDigit (account[2]) && char.IsDigit (account[3]) && account.Substring (4, 5) == complement)
                {
                    bank = this.ResolveMappedIid (complement) ?? this.FindMainBankEntryByIid (complement);
                    var bankBranch = this.ResolveMappedIid(complement) ?? this.FindBankEntryByIid(complement);

                    if (bank != null && bankBranch != null && Iban.IsQRIid (Iban.GetIid (account)))
                    {
                        status = IbanResolutionStatus.QrIban;
                    }

                    return CreateIbanResolution (kernel.Iban, status, bank, bank, bankBranch, null);
                }
            }

            return new IbanResolution(IbanEntry.Empty(), status);
        }




        /// <summary>
        /// Resolves a bank entry from the PC code provided.
        /// </summary>
        /// <param name="bankPC">The bank PC code.</param>
        public IBankEntry ResolveBankByPC(string bankPC)
        {
            return this.FindByPC(bankPC).FirstOrDefault();
        }




        public IbanResolution GetBankUpdates(string iid, int formatVersion)
        {
            iid = CanonicalizeIid(iid);

            var actualFormatVersion = GetAvailableFormatVersion (formatVersion);
            var bank = this.FindMainBankEntryByIid(iid);
            var mainBank = this.FindMainBankEntryByIid(iid);
            var bankBranch = this.FindBankEntryByIid(iid);
            var isoInfo = this.FindIsoEntryByIid(iid, actualFormatVersion);

            return CreateIbanResolution (null, IbanResolutionStatus.EmptyResult, bank, mainBank, bankBranch, isoInfo);
        }

        public static string CanonicalizeIid(string iid)
        {
            //	Some IIDs have preceding zeroes (ex. '03077' for 'BCV').
            //	The new format eliminates these zeroes. This tool only deals
            //	with canonical IIDs to ensure proper API compatibility.

            if (string.IsNullOrEmpty(iid))
            {
                return "";
            }

            // Parsing to an integer drops leading zeroes, so "03077" becomes "3077".
            return int.Parse (iid, CultureInfo.InvariantCulture).ToString (CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pads the middle part to six digits, so "01-234-5" becomes "01-000234-5". Exactly two
        /// dashes are required, and the one before the last character is checked explicitly.
        /// </summary>
        public static string ConvertToPCCode(string account)
        {
            //	Convert an account to a swiss PC code
            //
            //	An account must begin by "01-" and can have only one other "-"
            //	All chars of the account must be digits or "-" and the last one
            //	can't be a "-" obviously
            //
            //	example : 01-234-5

            if (account == null)
            {
                return null;
            }
            if (account.Length <= 5)
            {
                return null;
            }
            if (!account.StartsWith ("01-", StringComparison.Ordinal))
            {
                return null;
            }
            if (account[account.Length - 2] != '-')
            {
                return null;
            }
            if (account.All (c => c == '-' || char.IsDigit (c)) == false)
            {
                return null;
            }
            if (account.Count (c => c == '-') != 2)
            {
                return null;
            }

            var parts = account.Split ('-');
            if (parts[1].Length > 6)
            {
                return null;
            }
            var pcNum1 = "000000".Substring(0, 6 - parts[1].Length) + parts[1];

            return parts[0] + "-" + pcNum1 + "-" + parts[2];
        }
        /// <summary>
        /// Takes characters 4 to 8 of a CH or LI IBAN as the IID; the account itself is left
        /// untouched.
        /// </summary>
        private static bool PreprocessIban(ref string account, out string complement)
        {
            // Checks if the submitted account is an IBAN and returns the raw account number and IID as a complement

            if (account == null)
            {
                complement = null;
                return false;
            }
            if ((account.StartsWith ("CH", StringComparison.Ordinal) || account.StartsWith ("LI", StringComparison.Ordinal)) && account.Length >= 9)
            {
                complement = account.Substring (4, 5);
                return true;
            }
            complement = null;
            return false;
        }
        /// <summary>
        /// Ten characters ending in "&gt;" are read as nine digits plus a marker, for example
        /// "012345678&gt;" becomes "01-234567-8".
        /// </summary>
        private static bool PreprocessPCCode(ref string account, out string complement)
        {
            // Checks if the submitted account is a PC code and returns the raw PC code as
            // account number (index pos 1) and bank PC as a complement (e.g. 01-12345-6)
            
            if (account != null && account.EndsWith (">", StringComparison.Ordinal) && account.Length == 10)
            {
                // PC code with mandatory checksum number at the end (">")
                if (account.Substring (0, 9).All (c => char.IsDigit (c)))
                {
                    // We are ignoring the checksum, should be fine.
                    complement = account.Substring (0, 2) + "-" + account.Substring (2, 6) + "-" + account.Substring (8, 1);
                    account = null;
                    return true;
                }
            }
            // Convert account number to PC code and return the correct values
            var complement2 = BankRegistry.ConvertToPCCode (account);
            
            if (complement2 == null)
            {
                complement = null;
                return false;
            }
            complement = complement2;
            account = null;
            return true;
        }

        /// <summary>
        /// If the first call fails and there is no complement, the account is passed again as the
        /// second argument, and the better of the two results is returned.
        /// </summary>
        private static IbanKernel GetIbanKernel (string account, string complement)
        {
            var kernel = new IbanKernel(account ?? "", complement ?? "");

            if (BankResolver.ToStatus (kernel.ResultCode).IsValid())
            {
                return kernel;
            }
            if (!string.IsNullOrEmpty(account) && string.IsNullOrEmpty (complement))
            {
                // Second try - divide IBAN into two parts
                var kernel2 = new IbanKernel("", account);

                if (BankResolver.ToStatus (kernel2.ResultCode).IsValid())
                {
                    return kernel2;
                }
            }
            return kernel; // If check fails
        }

        private static IbanResolution CreateIbanResolution (string iban, IbanResolutionStatus status, BankEntry bank, BankEntry mainBank, BankEntry bankBranch, IsoInformation isoInfo)
        {
            var ibanEntry = new IbanEntry(iban, bank, mainBank, bankBranch, isoInfo);
            
            return new IbanResolution (ibanEntry, status);
        }

        /// <summary>
        /// Groups entries under a shared key, because IIDs and PCs can occur on several rows.
        /// </summary>
        private static Dictionary<string, List<BankEntry>> CreateMap(IEnumerable<BankEntry> entries, Func<BankEntry, string> selector)
        {
            var tempMap = new Dictionary<string, List<BankEntry>>();

            foreach (var entry in entries)
            {
                var key = selector(entry);

                if (!tempMap.TryGetValue (key, out var items))
                {
                    items = new List<BankEntry>();
                    tempMap[key] = items;
                }

                items.Add(entry);
            }

            return tempMap;
        }
    }
}
