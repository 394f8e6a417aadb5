using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Dta
{
    internal static class DtaExtensions
    {
        /// <summary>
        /// Starts a new group at every line typed "01", so each group holds one 01 line and the
        /// lines after it up to the next 01.
        /// </summary>
        public static IEnumerable<IEnumerable<string>> GroupAtomicPayments(this IEnumerable<string> lines)
        {
            var groups = new List<List<string>>();
            var group = new List<string>();
            
            foreach (var line in lines)
            {
                var lineType = line.ExtractLineType();
                if (lineType == "01")
                {
                    // The group closed here is empty when the input starts with an 01 line; the
                    // Count filter below drops it.
                    groups.Add(group);
                    group = new List<string>();
                }
                group.Add(line);
            }
            
            groups.Add(group);
            // Example: types 01,02,03,01,02 give groups [], [01,02,03] and [01,02], and the empty
            // one is removed. A group is also dropped when its first line holds "890" in columns
            // 48 to 50, the column ExtractTransactionType reads.
            return groups.Where(g => g.Count > 0 && g.ElementAt(0).Field(48, 3) != "890");
        }

        public static string ExtractIdentification(this IEnumerable<string> lines)
        {
            return lines.Line(1).Field(53, 16);
        }

        public static DateTime ExtractRequestedDate(this IEnumerable<string> lines)
        {
            // The six characters at columns 2 to 7 must match yyMMdd exactly, or ParseExact throws
            // a FormatException.
            return DateTime.ParseExact(lines.Line(1).Field(2, 6), "yyMMdd", CultureInfo.InvariantCulture);
        }

        public static string ExtractCurrency(this IEnumerable<string> lines)
        {
            return lines.Line(1).Field(99, 3);
        }

        public static decimal ExtractAmount(this IEnumerable<string> lines)
        {
            var length = 0;
            var transactionType = lines.ExtractTransactionType();
            // Transaction types 826 and 827 keep the amount in 12 characters; every other type
            // uses 15, both starting at column 102.
            if (transactionType == "826" || transactionType == "827") { length = 12; }
            else { length = 15; }
            // The comma is turned into a dot so that invariant-culture parsing accepts a decimal
            // comma, for example "1250,75" gives 1250.75.
            return decimal.Parse(lines.Line(1).Field(102, length).Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public static string ExtractReason(this IEnumerable<string> lines)
        {
            var code = lines.Line(1).Field(51, 1);
            if (code == "1") { return "Salary"; }
            else { return "Payment"; }
        }

        public static string ExtractChargeBearer(this IEnumerable<string> lines)
        {
            // The null-conditional lets a group without a 05 line fall through to the default case
            // and return null.
            var code = lines.Line(5)?.Field(108, 1);
            switch (code)
            {
                case "0":
                    return ChargeBearers.BorneByDebtor;
                case "1":
                    return ChargeBearers.BorneByCreditor;
                case "2":
                    return ChargeBearers.Shared;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each transaction type reads its free text from a different line and width. Type 826
        /// yields a structured reference number, while the other listed types yield communication
        /// text. Any other type returns null.
        /// </summary>
        public static IRemittanceInformation ExtractRemittanceInformation(this IEnumerable<string> lines)
        {
            var provider = InterfaceProvider.Provide<IRemittanceInformationFactory>();
            var reference = "";
            var transactionType = lines.ExtractTransactionType();
            if (transactionType == "826")
            {
                var referenceNumber = lines.Line(3).Field(94, 27);
                return provider.CreateFromReferenceNumber(referenceNumber);
            }
            else if (transactionType == "827")
            {
                reference = lines.Line(4)?.Substring(2, 112).ExtractUnstructured(4, 28);
            }
            else if (transactionType == "830")
            {
                reference = lines.Line(5)?.Substring(2, 120).ExtractUnstructured(4, 30);
            }
            else if (transactionType == "832")
            {
                reference = lines.Line(4)?.Substring(2, 120).ExtractUnstructured(4, 30);
            }
            else if (transactionType == "836")
            {
                // 105 characters in chunks of 35 give three text lines.
                reference = lines.Line(5).Substring(3, 105).ExtractUnstructured(3, 35);
                return provider.CreateFromCommunication(reference);
            }
            else
            {
                return null;
            }
            return provider.CreateFromCommunication(reference);

        }

        public static IParty ExtractDebtor(this IEnumerable<string> lines)
        {
            var provider = InterfaceProvider.Provide<IPartyFactory>();
            var address = lines.ExtractDebtorAddress();
            var account = lines.ExtractDebtorAccount();
            var financialInstitution = lines.ExtractDebtorFinancialInstitution();
            // When the transaction type is unknown the address tuple is null, so name and address
            // are passed as null while the account and institution are still set.
            return provider.Create(address?.Item1, address?.Item2, account, financialInstitution);
        }

        public static IParty ExtractCreditor(this IEnumerable<string> lines)
        {
            var provider = InterfaceProvider.Provide<IPartyFactory>();
            var address = lines.ExtractCreditorAddress();
            var account = lines.ExtractCreditorAccount();
            var financialInstitution = lines.ExtractCreditorFinancialInstitution();
            return provider.Create(address?.Item1, address?.Item2, account, financialInstitution);
        }

        public static string ExtractTransactionType(this IEnumerable<string> lines)
        {
            return lines.Line(1).Field(48, 3);
        }

        private static IAccount ExtractDebtorAccount(this IEnumerable<string> lines)
        {
            var provider = InterfaceProvider.Provide<IAccountFactory>();
            var number = lines.Line(1).Field(69, 24);
            // An account number is treated as an IBAN only when it begins with CH or LI; any other
            // prefix goes through CreateFromNumber.
            return IsIban(number) ? provider.CreateFromIban(number) : provider.CreateFromNumber(number);
        }

        private static IAccount ExtractCreditorAccount(this IEnumerable<string> lines)
        {
            var provider = InterfaceProvider.Provide<IAccountFactory>();
            var number = "";
            var transactionType = lines.ExtractTransactionType();
            // The creditor account sits on a different line, column and width for each type. Types
            // 832 and unknown types have none.
            switch (transactionType)
            {
                case "826":
                    number = lines.Line(3).Field(5, 9);
                    return provider.CreateFromNumber(number);
                case "827":
                    number = lines.Line(3).Field(5, 27);
                    return IsIban(number) ? provider.CreateFromIban(number) : provider.CreateFromNumber(number);
                case "830":
                    number = lines.Line(4).Field(5, 21);
                    return provider.CreateFromNumber(number);
                case "832":
                    return null;
                case "836":
                    number = lines.Line(3).Field(73, 34);
                    return provider.CreateFromIban(number);
                default:
                    return null;
            }
        }

        private static Tuple<string, IAddress> ExtractDebtorAddress(this IEnumerable<string> lines)
        {
            var transactionType = lines.ExtractTransactionType();
            switch (transactionType)
            {
                case "826":
                    // Example: 80 characters at width 20 give a 20-character name followed by
                    // three 20-character address lines.
                    return lines.Line(2).Substring(2, 80).ExtractAddress(4, 20);
                case "827":
                    return lines.Line(2).Substring(2, 96).ExtractAddress(4, 24);
                case "830":
                case "832":
                    return lines.Line(2).Substring(14, 96).ExtractAddress(4, 24);
                case "836":
                    return lines.Line(2).Substring(14, 105).ExtractAddress(3, 35);
                default:
                    return null;
            }
        }

        private static Tuple<string, IAddress> ExtractCreditorAddress(this IEnumerable<string> lines)
        {
            var transactionType = lines.ExtractTransactionType();
            switch (transactionType)
            {
                case "826":
                    return lines.Line(3).Substring(14, 80).ExtractAddress(4, 20);
                case "827":
                    return lines.Line(3).Substring(32, 96).ExtractAddress(4, 24);
                case "830":
                    return lines.Line(4).Substring(26, 96).ExtractAddress(4, 24);
                case "832":
                    return lines.Line(3).Substring(26, 96).ExtractAddress(4, 24);
                case "836":
                    return lines.Line(4).Substring(2, 105).ExtractAddress(3, 35);
                default:
                    return null;
            }
        }

        private static IFinancialInstitution ExtractDebtorFinancialInstitution(this IEnumerable<string> lines)
        {
            var provider = InterfaceProvider.Provide<IFinancialInstitutionFactory>();
            return provider.CreateFromBankCode(BankCodeTypes.CHBCC.ToString(), lines.Line(1).Field(31, 7));
        }

        private static IFinancialInstitution ExtractCreditorFinancialInstitution(this IEnumerable<string> lines)
        {
            var provider = InterfaceProvider.Provide<IFinancialInstitutionFactory>();
            var transactionType = lines.ExtractTransactionType();
            switch (transactionType)
            {
                case "826":
                    return null;
                case "827":
                    var clearingNumber = lines.Line(1).Field(8, 12);
                    // When the clearing number is blank, the bank code type is also null, so both
                    // reach the factory as null together.
                    var bankCodeType = clearingNumber == null ? null : BankCodeTypes.CHBCC.ToString();
                    return provider.CreateFromBankCode(bankCodeType, clearingNumber);
                case "830":
                    transactionType = lines.Line(3).Field(2, 1);
                    switch (transactionType)
                    {
                        case "A":
                            return provider.CreateFromBic(lines.Line(3).Field(27, 24));
                        case "D":
                            var address = lines.Line(3).Substring(27, 96).ExtractAddress(4, 24);
                            return provider.CreateFromGeneralities(address?.Item1, address?.Item2);
                        default:
                            return null;
                    }
                case "832":
                    return null;
                case "836":
                    transactionType = lines.Line(3).Field(2, 1);
                    switch (transactionType)
                    {
                        case "A":
                            return provider.CreateFromBic(lines.Line(3).Field(3, 35));
                        case "D":
                            // 70 characters at width 35 give the bank name and one address line.
                            var address = lines.Line(3).Substring(3, 70).ExtractAddress(2, 35);
                            return provider.CreateFromGeneralities(address?.Item1, address?.Item2);
                        default:
                            return null;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Splits a fixed-width block into a name taken from the first lineWidth characters and an
        /// unstructured address from the rest. The result is a tuple of name and address.
        /// </summary>
        private static Tuple<string, IAddress> ExtractAddress(this string line, int linesNumber, int lineWidth)
        {
            var addressProvider = InterfaceProvider.Provide<IAddressFactory>();
            var name = line.Field(0, lineWidth);
            // Because the first lineWidth characters are taken as the name, only the remaining
            // characters are cut into address lines.
            var unstructured = line.Substring(lineWidth).ExtractUnstructured(linesNumber - 1, lineWidth);
            var address = addressProvider.CreateUnstructured(unstructured, null);
            return Tuple.Create(name, address);
        }

        private static string ExtractUnstructured(this string line, int linesNumber, int lineWidth)
        {
            var lines = line.SplitIntoChunks(lineWidth);
            // Each chunk is trimmed by Field, and a blank chunk becomes null, which string.Join
            // writes as an empty string, so empty text lines stay between the newlines.
            return string.Join("\n", lines.Select(l => l.Field()));
        }

        private static string ExtractLineType(this string header)
        {
            return header.Field(0, 2);
        }

        private static string Line(this IEnumerable<string> lines, int lineNumber)
        {
            // The number is prefixed with one zero, so only 1 to 9 produce the two-character types
            // "01" to "09" that ExtractLineType returns.
            var lineNumberStr = string.Format(CultureInfo.InvariantCulture, "0{0}", lineNumber);
            var resultLines = lines.Where(line => line.ExtractLineType() == lineNumberStr).ToList();
            // A missing line yields null for the caller to handle. A duplicated line type throws,
            // which the parser turns into a ProcessingException.
            if (resultLines.Count() == 1)
            {
                return resultLines.ElementAt(0);
            }
            else if (resultLines.Count() == 0)
            {
                return null;
            }
            else
            {
                throw new ArgumentException("Cannot have more than one line with a specific line number");
            }
        }

        private static bool IsIban(this string account)
        {
            if (account.StartsWith("CH") || account.StartsWith("LI")) { return true; }
            else { return false; }
        }

        /// <summary>
        /// With the default count of -1, Field takes everything from startIndex to the end of the
        /// string. Substring throws when the range runs past the end of the line.
        /// </summary>
        private static string Field(this string input, int startIndex = 0, int count = -1)
        {
            var result = "";
            if (count == -1)
            {
                result = input.Substring(startIndex, input.Length - startIndex).Trim(' ');
            }
            else
            {
                result = input.Substring(startIndex, count).Trim(' ');
            }
            // Text that is blank after trimming is reported as null rather than an empty string.
            if (string.IsNullOrWhiteSpace(result)) { return null; }
            return result;
        }
    }
}
