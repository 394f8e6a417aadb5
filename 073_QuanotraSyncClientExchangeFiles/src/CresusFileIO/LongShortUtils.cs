/*
 * Recognises and parses long file names, which add a period in parentheses to a base name, as in
 * "Compta (01-04-2023 ~ 31-03-2024).crp". IsCompatibleLongName checks that a path is such a name
 * for a given base. GetShortName and GetLongNameParameter split a name at its last '(' and the
 * next ')'. ExtractDate turns the parameter into a DateRange, and IsLongFile is a looser pattern
 * test on the whole file name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.Exception;
using Quanotra.Utility;

namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public static class LongShortUtils
	{
		public static bool IsCompatibleLongName(string path, string baseName)
		{
			var name = Path.GetFileNameWithoutExtension(path);

			if (name.EndsWith(")"))
			{
				var start = name.LastIndexOf('(');

				// start > 0 rejects names that begin with '('. The text before it and baseName are
				// both trimmed of trailing spaces and then compared by
				// FileAndDirectory.AreSameFile.
				if (start > 0 && FileAndDirectory.AreSameFile(name.Substring(0, start).TrimEnd(), baseName.TrimEnd(), path))
				{
					var param = GetLongNameParameter(name);

					var rx = new Regex(LongNameRegex);

					if (rx.IsMatch(param))
					{
						return true;
					}
				}
			}

			return false;
		}

		public static string GetShortName(string name)
		{
			var start = name.LastIndexOf('(');
			// With no '(' start is -1 and the search begins at 0, but the check below still
			// throws.
			var end   = name.IndexOf(')', start + 1);

			if (start < 0 || end < 0)
			{
				throw new SyncException("Cannot get short name: provided name is not a long file name (" + name + ")");
			}

			return name.Substring(0, start).TrimEnd();
		}

		public static string GetLongNameParameter(string name)
		{
			var start = name.LastIndexOf('(');
			var end   = name.IndexOf(')', start + 1);

			if (start < 0 || end < 0)
			{
				throw new SyncException("Cannot get long name parameter: provided name is not a long file name (" + name + ")");
			}

			return name.Substring(start + 1, end - start - 1);
		}

		public static DateRange ExtractDate(this string fileName)
		{
			var dateRange = GetLongNameParameter(fileName);

			var r = new Regex(LongNameRegex);

			if (!r.IsMatch(dateRange))
			{
				throw new SyncException("Invalid date range specified in file name " + fileName);
			}

			// The regex fixes the shape, so "01-04-2023 ~ 31-03-2024" splits into "01-04-2023 "
			// and " 31-03-2024". int.Parse accepts the leftover spaces, which gives 1 April 2023
			// to 31 March 2024.
			var fullDate  = dateRange.Split('~');
			var startDate = fullDate[0].Split('-');
			var endDate   = fullDate[1].Split('-');

			var startY = int.Parse(startDate[2], CultureInfo.InvariantCulture);
			var startM = int.Parse(startDate[1], CultureInfo.InvariantCulture);
			var startD = int.Parse(startDate[0], CultureInfo.InvariantCulture);
			var endY   = int.Parse(endDate[2], CultureInfo.InvariantCulture);
			var endM   = int.Parse(endDate[1], CultureInfo.InvariantCulture);
			var endD   = int.Parse(endDate[0], CultureInfo.InvariantCulture);


			var first = new Date(startY, startM, startD);
			var last  = new Date(endY, endM, endD);

			return new DateRange(first, last);
		}

		public static bool IsLongFile(this string filePath)

		{
			var longFile = Path.GetFileName(filePath);
			
			// Unlike LongNameRegex, this pattern is unanchored and also sees the extension, so the
			// period may appear anywhere in the file name.
			var longFileMatchRegEx = new Regex(@".*[(]\d\d-\d\d-\d\d\d\d ~ \d\d-\d\d-\d\d\d\d[)].*");

			return longFileMatchRegEx.IsMatch(longFile);

		}

		private const string LongNameRegex = @"^\d\d-\d\d-\d\d\d\d ~ \d\d-\d\d-\d\d\d\d$";
	}
}
