/*
 * Reads the #OUTFILE entries of a short index file into EcxInfo objects, the reverse of the
 * #OUTFILE lines that ShortFileWriter.WriteText emits. Each entry has a tab-separated index, then
 * ';'-separated start date, end date, quoted file name, code and an optional lock value. A line
 * whose dates cannot be read is logged and skipped instead of failing the whole read.
 */
using System.Collections.Generic;
using NLog;
using System;
using System.Globalization;
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;

namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public class ShortFileReader
	{
		public static List<EcxInfo> ExtractCrps(string[] lines)
		{
			var crpInfo = new List<EcxInfo>();

			foreach (var line in lines)
			{
				if (line.StartsWith("#OUTFILE"))
				{
					var info = ParseInfo(line);

					if (info != null)
					{
						crpInfo.Add(info);
					}
				}
			}

			return crpInfo;
		}

		private static EcxInfo ParseInfo(string str)
		{
			var splitted = str.Split(';');

			// Index and code are parsed before the dates, so a malformed index or code throws
			// instead of giving null. Example: "#OUTFILE\t3; 1.4.2023; 31.3.2024; "a.crp"; 42; 1"
			// gives index 3, file a.crp, code 42 and lock 1.
			var index = int.Parse(splitted[0].Split('\t')[1], CultureInfo.InvariantCulture);

			var firstDateParseResult = DateTime.TryParseExact(
			    splitted[1].Trim(),
			    "d.M.yyyy",
			    CultureInfo.InvariantCulture,
				DateTimeStyles.None,
				out var firstDate);

			var lastDateParseResult = DateTime.TryParseExact(
			    splitted[2].Trim(),
			    "d.M.yyyy",
			    CultureInfo.InvariantCulture,
			    DateTimeStyles.None,
			    out var lastDate);

			var fileName = splitted[3].Trim();

			var code = long.Parse(splitted[4], CultureInfo.InvariantCulture);

			if (firstDateParseResult && lastDateParseResult)
			{
				var first = new Date(firstDate);
				var last  = new Date(lastDate);

				var range = new DateRange(first, last);
				
				var lock_value = 0;
				if (splitted.Length >= 6)
				{
					lock_value = int.Parse(splitted[5], CultureInfo.InvariantCulture);
				}

				// Substring strips the first and last characters, which are the quotes around the
				// file name; a missing sixth field means lock 0.
				return new EcxInfo(fileName.Substring(1, fileName.Length - 2), code, range, index: index , lockValue: lock_value);
			}
			else
			{
				logger.Info("Fail to parse Date on --$"+str+"--");
				// The fallback parses the dates with the current culture, and in this branch the
				// lock value is always read from the sixth field.
				var firstParse = DateTime.TryParse(
				                                   splitted[1].Trim(),
				                                   out var firstD);

				var lastParse = DateTime.TryParse(
				                                  splitted[2].Trim(),
				                                  out var lastD);

				if (firstParse && lastParse)
				{
					var first = new Date(firstD);
					var last = new Date(lastD);

					var range = new DateRange(first, last);

					var lock_value = int.Parse(splitted[5], CultureInfo.InvariantCulture);


					return new EcxInfo(fileName.Substring(1, fileName.Length - 2), code, range, lockValue:lock_value,index:index);
				}
			}

			return null;
		}
		
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
	}
}
