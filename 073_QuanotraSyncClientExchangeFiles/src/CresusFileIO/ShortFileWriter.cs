/*
 * Rewrites a short index file. UpdateEcx reads its lines, parses the existing #OUTFILE entries and
 * merges them with the new entries through MergeEcxInfo.Merge. It then replaces the old
 * #EXCHANGE/#OUTFILE block with a block from WriteText and copies the other lines around it.
 * WriteText emits a pair of lines per entry and numbers entries that have no index yet. GetInRange
 * keeps, in order, the entries whose period overlaps a given range.
 */
using System.Collections.Generic;
using System.Globalization;
using Quanotra.Utility;
using System.IO;
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;

namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public class ShortFileWriter
	{
		public static void UpdateEcx(Stream ecxStream, string ecxPath, string ecxFile, IReadOnlyList<EcxInfo> crpInfo, string extension)
		{
			var textValue    = TextFile.ReadAllLines(ecxStream);
			var oldCrpInfo   = ShortFileReader.ExtractCrps(textValue);
			var maxOldIndex  = GetMaxIndex(oldCrpInfo);


			var updatedCrpList = MergeEcxInfo.Merge(oldCrpInfo, crpInfo, maxOldIndex);

			var lines = new List<string>();
			var first = true;

			foreach (var line in textValue)
			{
				// && binds tighter than ||, so #UNIQUE and #SORT lines trigger only while first is
				// true. The new block is written once, at the first trigger, and all existing
				// #EXCHANGE and #OUTFILE lines are dropped. Later #UNIQUE or #SORT lines are
				// copied as ordinary lines.
				if (line.StartsWith("#EXCHANGE") ||
					line.StartsWith("#OUTFILE") ||
					line.StartsWith("#UNIQUE") && first ||
					line.StartsWith("#SORT") && first)
				{
					if (first)
					{
						lines.AddRange(WriteText(ecxFile, updatedCrpList, extension));

						if (line.StartsWith("#UNIQUE"))
						{
							lines.Add(line);
						}

						if (line.StartsWith("#SORT"))
						{
							lines.Add(line);
						}

						first = false;
					}
					continue;
				}

				// Lines after #END are discarded; if the file has no #END line, nothing is added
				// at the end.
				if (line.StartsWith("#END"))
				{
					lines.Add("#END");
					break;
				}

				lines.Add(line);
			}

			TextFile.ManageFile(ecxPath, lines);
		}
		
		public static IEnumerable<string> WriteText(string fileName, List<EcxInfo> all, string extension)
		{
			var maxIndex = GetMaxIndex(all);

			foreach (var crp in all)
			{
				var code  = crp.Code;
				var index = crp.Index;

				if (index == -1)
				{
					 // Unindexed entries continue after the highest index; for example, with
					 // indexes 1 and 3 present, two new entries get 4 and 5, and both lines of an
					 // entry share that index and code.
					 index=maxIndex + 1;
					 maxIndex=index;
				}
				yield return string.Format(CultureInfo.InvariantCulture,
				                "#EXCHANGE\t{0}; \"{1} ({2} ~ {3}).{4}\"; {5}",
				                index,
				                fileName,
				                crp.Range.First.ToStringDayMonthYear('-'),
				                crp.Range.Last.ToStringDayMonthYear('-'),
				                extension,
				                code);

				yield return string.Format(CultureInfo.InvariantCulture,
				                            "#OUTFILE\t{0}; {1}; {2}; \"{3}\"; {4}; {5}",
				                            index,
				                            crp.Range.First.ToStringDayMonthYear('.'),
				                            crp.Range.Last.ToStringDayMonthYear('.'),
				                            crp.FileName,
				                            code,
				                            crp.LockValue);
			}
		}

		public static IReadOnlyList<EcxInfo> GetInRange(IReadOnlyList<EcxInfo> ecxInfo, DateRange mainRange)
		{
			var result = new List<EcxInfo>();

			foreach (var info in ecxInfo)
			{
				if (DateRange.Overlap(info.Range, mainRange))
				{
					result.Add(info);
				}
			}

			return result;
		}

		
		private static int GetMaxIndex(IEnumerable<EcxInfo> items)
		{
			// Because the count starts at 0, an empty or negative-index list yields 0, so the
			// first index assigned is 1.
			var maxIndex = 0;

			foreach (var crpInfo in items)
			{
				if (crpInfo.Index > maxIndex)
				{
					maxIndex = crpInfo.Index;
				}
			}

			return maxIndex;
		}
	}
}
