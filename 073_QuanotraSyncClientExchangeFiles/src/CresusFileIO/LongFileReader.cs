/*
 * Scans a text file line by line for #-prefixed tags. ReadLongFileValues takes a timestamp from
 * #FILE and a number from #UNIQUE, and it needs both before #BACKUP. ReadExchangeCodeValue returns
 * the code from the first #EXCHANGE line, provided it comes before any #SERIE line. Both methods
 * report a malformed file with the same localized ArgumentException.
 */
using Alririo.Localization;
using Quanotra.Sync.Common;
using NGettext;
using System;
using System.Globalization;
using System.IO;

namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public class LongFileReader
	{
		public static void ReadLongFileValues(string longFile, out long uniqueValue, out DateTime dateTime)
		{
			var lignes = File.ReadLines(longFile);
			dateTime = DateTime.Now;
			uniqueValue = 0;

			var fileFound = false;
			var uniqueFound = false;

			foreach (var line in lignes)
			{
				if (line.StartsWith("#FILE"))
				{
					var arrFile = line.Split(new[] {';'}, StringSplitOptions.None);
					// The timestamp is the second ';' field; for example "#FILE;3/7/2023 14:05:00"
					// gives 3 July 2023 at 14:05:00, and any other format throws FormatException.
					dateTime = DateTime.ParseExact(arrFile[1].Trim(), "d/M/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
					fileFound = true;
				}

				if (line.StartsWith("#UNIQUE"))
				{
					uniqueValue = long.Parse(line.Substring(7));
					uniqueFound = true;
				}

				if (line.StartsWith("#BACKUP"))
				{
					if (fileFound && uniqueFound)
					{
						return;
					}

					// Reaching #BACKUP without both tags throws. A file with no #BACKUP line
					// returns whatever was found, with DateTime.Now and 0 as the defaults.
					throw ThrowException(longFile);
				}
			}
		}

		public static long ReadExchangeCodeValue(string longFile)
		{
			var lignes = File.ReadLines(longFile);

			foreach (var line in lignes)
			{
				if (line.StartsWith("#EXCHANGE"))
				{
					// The third ';' field holds the code; for example #EXCHANGE<tab>4; "a.ecf"; 42
					// gives 42.
					return long.Parse(line.Split(new[]{';'}, StringSplitOptions.None)[2].Trim());
				}

				if (line.StartsWith("#SERIE"))
				{
					throw ThrowException(longFile);
				}
			}

			throw ThrowException(longFile);
		}
		
		private static ArgumentException ThrowException(string filePath)
		{
			return new ArgumentException(Catalog.GetString("Long file {0} .ecs /.ecf / .ecb corrupted", filePath));
		}

		private static ICatalog Catalog
			=> CatalogRepository.Default.GetCatalog<LongFileReader>(SyncConfiguration.Current.Culture);
	}
}
