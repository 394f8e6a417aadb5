using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Writes the exchange text file (.ecb/.ecx): the header lines the synchro client reads
	/// (#FILE, #EXCHANGE, #UNIQUE), then one tab-separated line per exchange entry:
	/// date, number, piece, account, D/C, amount, label, VAT code, VAT rate, VAT amount,
	/// analytic code, group number, period.
	/// </summary>
	public static class AccountingExchangeSerializer
	{
		public static void Serialize(StringBuilder builder, AccountingExchangeFile file)
		{
			var kind = file.FileType == AccountingExchangeFileType.Banking ? "ECB" : "ECX";
			var date = file.GenerationDate;

			builder.Append("#FSC\t1.1\t").Append(kind).Append("\r\n");
			builder.Append(FormattableString.Invariant($"#FILE\t\"{Path.GetFileName(file.MasterFilePath)}\"; {date.Day}/{date.Month}/{date.Year} {date:HH:mm:ss}\r\n"));
			builder.Append(FormattableString.Invariant($"#EXCHANGE\t{file.ExchangeId}; \"{Path.GetFileName(file.ExchangeFilePath)}\"; {file.Entries.Count}\r\n"));
			builder.Append(FormattableString.Invariant($"#UNIQUE {file.UniqueFileId}\r\n"));
			builder.Append(FormattableString.Invariant($"#NEXT {file.Info.NextEntryId}\r\n"));

			foreach (var entry in file.Entries)
			{
				var line = entry.Line;
				var vat = line.VatDetails;

				builder.Append(string.Join("\t",
					entry.Date.ToString(),
					entry.Number.ToString(CultureInfo.InvariantCulture),
					Clean(entry.PieceNumber),
					line.Account.Value,
					line.Operation == AccountingEntryLineOperation.Debit ? "D" : "C",
					line.Amount.ToString(),
					Clean(line.Label),
					Clean(vat?.Code),
					vat?.Rate.ToString(CultureInfo.InvariantCulture) ?? "",
					vat?.Amount.ToString(CultureInfo.InvariantCulture) ?? "",
					Clean(line.AnalyticCode),
					Clean(line.GroupNumber),
					Clean(line.ImputationPeriod)));
				builder.Append("\r\n");
			}

			builder.Append("#END\r\n");
		}

		private static string Clean(string text)
		{
			return text?.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ') ?? "";
		}
	}
}
