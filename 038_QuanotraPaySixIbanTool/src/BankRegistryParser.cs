/*
 * Maps one fixed-width line of the bank master file to a BankEntry by cutting fields at fixed
 * offsets and trimming each. The last field ends at offset 298, so a shorter line makes Substring
 * throw ArgumentOutOfRangeException. A row whose location starts with "+" yields null and is
 * skipped by the loader.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public static class BankRegistryParser
    {
        public static BankEntry Parse(string line)
        {
            var actionCode = line.Substring(0, 2).Trim();
            var institutionIdentificationNumber = line.Substring(2, 5).Trim();
            var nummeric = line.Substring(7, 4).Trim();
            var mainInstitutionNumber = line.Substring(11, 5).Trim();
            var branchInstitutionNumber = line.Substring(16, 6).Trim();
            var migrationInstitutionNumber = line.Substring(22, 5).Trim();
            var institutionChangeCode = line.Substring(27, 1).Trim();
            var stifteAddDate = line.Substring(28, 8).Trim();
            var stifteModDate = line.Substring(36, 1).Trim();
            var stifteChangeCode = line.Substring(37, 1).Trim();
            var stifteStatusCode = line.Substring(38, 1).Trim();
            var shortName = line.Substring(39, 15).Trim();
            var location = line.Substring(54, 60).Trim();
            var communicationCode = line.Substring(114, 35).Trim();
            var postalAddressFirstRow = line.Substring(149, 35).Trim();
            var postalCode = line.Substring(184, 10).Trim();
            var postalAddressLastRow = line.Substring(194, 34).Trim();
            var institutionSicTax = line.Substring(229, 18).Trim();
            var institutionVatTax = line.Substring(247, 18).Trim();
            var iso = line.Substring(265, 5).Trim();
            var countrycode = line.Substring(270, 2).Trim();
            var pcCode = line.Substring(272, 12).Trim();
            var swift = line.Substring(284, 14).Trim(); 

            // A "+" prefix marks a row that is excluded from the registry.
            if (location.StartsWith("+"))
            {
                return null;
            }

            // Arguments are passed by position. The field at offset 22 becomes MainIid, and the
            // field at offset 11 becomes NewIid, so a non-empty value there marks the entry
            // outdated. The communication code is used as the street address, the first postal row
            // as PO box, and the last postal row as town.
            return new BankEntry(institutionIdentificationNumber,
                                 pcCode,
                                 migrationInstitutionNumber,
                                 mainInstitutionNumber,
                                 shortName,
                                 location,
                                 communicationCode,
                                 postalAddressFirstRow,
                                 postalCode,
                                 postalAddressLastRow,
                                 countrycode,
                                 swift);
        }
    }
}
