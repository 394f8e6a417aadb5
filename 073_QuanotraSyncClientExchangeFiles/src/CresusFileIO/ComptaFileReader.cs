/*
 * Pulls setup values from a line-based text file: the text after LOCALCHANGEFILE= and the
 * DATEBEG=/DATEEND= period as a DateRange. GetTcc returns the first such value from the whole
 * file. ExtractSetupInformation reads all three in one pass that stops at BEGIN=JOURNAUX, and it
 * throws a localized SyncException when either date is missing.
 */
using Alririo.Localization;
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Utility;
using NGettext;
using System;
using System.Globalization;

namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public class ComptaFileReader
	{
		public static string GetTcc(string crpPath)
		{
			foreach (var line in TextFile.ReadAllLines(crpPath))
			{
				if (line.StartsWith("LOCALCHANGEFILE="))
				{
					// 16 is the length of "LOCALCHANGEFILE=", so "LOCALCHANGEFILE=rates.tcc  "
					// yields "rates.tcc"; the first match wins, and null means no such line
					// exists.
					return line.Substring(16).TrimEnd();
				}
			}

			return null;
		}

		public static void ExtractSetupInformation(string filePath, out DateRange range, out string tcc)
		{
			var lignes = TextFile.ReadAllLines(filePath);

			var dateStart = Date.Empty;
			var dateEnd   = Date.Empty;

			tcc = null;

			foreach (var line in lignes)
			{
				if (line.StartsWith("DATEBEG="))
				{
					// ParseExact throws FormatException unless the text after the 8-character
					// prefix is exactly dd.MM.yyyy; for example "DATEBEG= 01.04.2023" gives 1
					// April 2023. A repeated tag overwrites the earlier value.
					var dotNetDate = DateTime.ParseExact(line.Substring(8).Trim(), "dd.MM.yyyy", CultureInfo.InvariantCulture);

					dateStart = new Date(dotNetDate);
				}

				if (line.StartsWith("DATEEND="))
				{
					var dotNetDate = DateTime.ParseExact(line.Substring(8).Trim(), "dd.MM.yyyy", CultureInfo.InvariantCulture);

					dateEnd = new Date(dotNetDate);
				}

				if (line.StartsWith("LOCALCHANGEFILE="))
				{
					tcc = line.Substring(16).TrimEnd();
				}

				// Tags that appear after this line are never read.
				if (line.StartsWith("BEGIN=JOURNAUX"))
				{
					break;
				}
			}

			// Both dates are required, while a missing LOCALCHANGEFILE line only leaves tcc null.
			if (dateStart.Equals(Date.Empty) || dateEnd.Equals(Date.Empty))
			{
				throw new SyncException(Catalog.GetString("{0} : Your file .crp is compromised", filePath),
				                        ErrorCode.RequiredTagsNotFound);
			}

			range = new DateRange(dateStart, dateEnd);
		}

		/// <summary>
		/// Resolved once when the type is initialized, so a later change to
		/// SyncConfiguration.Current.Culture does not affect these messages.
		/// </summary>
		private static readonly ICatalog Catalog
			= CatalogRepository.Default.GetCatalog<ComptaFileReader>(SyncConfiguration.Current.Culture);
	}
}
