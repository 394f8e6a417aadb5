/*
 * Combines the entries already in an index file with newly supplied ones. Both overloads first
 * decide, for each old entry, whether a new entry replaces it, removes it or leaves it alone. They
 * then append new entries that match nothing yet; a new entry with Remove set never enters the
 * result. The dictionary overload matches by Code, while the list overload matches by name,
 * timestamp or overlapping period and numbers new entries after maxIndex.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
	public class MergeEcxInfo
	{
		public static Dictionary<EcxInfo, string> Merge(Dictionary<EcxInfo,string> oldInfo, Dictionary<EcxInfo,string> newInfo, int maxIndex)
		{
			var result = new Dictionary<EcxInfo, string>();

			foreach (var old in oldInfo)
			{
				var foundOld = false;

				// Sent entries whose name contains .crsync are dropped here; only a new entry with
				// the same code can take their place in the second loop.
				if (old.Key.Status == FileStatus.Sent && old.Key.FileName.Contains(".crsync"))
				{
					foundOld = true;
				}
				else
				{
					foreach (var current in newInfo)
					{
						if (current.Key.Code == old.Key.Code)
						{
							if (!current.Key.Remove)
							{
								// The new key replaces the old one but inherits its value, and the
								// first new entry with that code wins.
								result[current.Key] = old.Value;
							}

							foundOld = true;
							break;
						}
					}
				}

				if (!foundOld)
				{
					result[old.Key] = old.Value;
				}
			}

			foreach (var current in newInfo)
			{
				if (!current.Key.Remove)
				{
					var foundCurrent = false;

					foreach (var old in result)
					{
						if (old.Key.Code == current.Key.Code)
						{
							foundCurrent = true;
						}
					}

					if (!foundCurrent)
					{
						// Index stays -1 here, since the copy only ensures Remove is false; a new
						// entry that has an index but code 0 is not added.
						if (current.Key.Index == -1)
						{
							var ecxInfo = new EcxInfo(
							    current.Key.FileName,
							    current.Key.Code,
							    current.Key.Range,
							    current.Key.DateTime,
							    current.Key.Index,
							    current.Key.LockValue,
							    current.Key.Status,
							    false);

							result[ecxInfo] = current.Value;
						}
						else if (current.Key.Index != -1 && current.Key.Code != 0)
						{
							result[current.Key] = current.Value;
						}
					}
				}
			}

			return result;
		}

		public static List<EcxInfo> Merge(List<EcxInfo> oldInfo, IReadOnlyList<EcxInfo> newInfo, int maxIndex)
		{
			var result = new List<EcxInfo>();

			foreach (var old in oldInfo)
			{
				var foundOld = false;

				foreach (var current in newInfo)
				{
					// An exact, case-insensitive name match keeps the old entry itself, so its
					// code and index are preserved.
					if (string.Equals(old.FileName, current.FileName, System.StringComparison.OrdinalIgnoreCase))
					{
						if (!current.Remove)
						{
							result.Add(old);
						}

						foundOld = true;
						break;
					}
				}

				foreach (var current in newInfo)
				{
					if (foundOld)
					{
						break;
					}

					// For each new entry in turn, three tests run in order, and the first to hold
					// settles the old entry: name containment with an equal DateTime, then reverse
					// containment with overlapping periods, then overlap alone. Example: old
					// "dir\b.crp" contains new "b.crp"; if their DateTime values are equal, the
					// result gets "b.crp" with the old code, period and index.
					if (old.FileName.ToLowerInvariant().Contains(current.FileName.ToLowerInvariant()))
					{
						if (old.DateTime.Equals(current.DateTime))
						{
							if (!current.Remove)
							{
								var ecxInfo = new EcxInfo(
								    current.FileName,
								    old.Code,
								    old.Range,
								    old.DateTime,
								    old.Index,
								    0,
								    FileStatus.Sent,
								    false
								);
								result.Add(ecxInfo);
							}

							foundOld = true;

							break;
						}
					}

					if (current.FileName.ToLowerInvariant().Contains(old.FileName.ToLowerInvariant()))
					{
						if (DateRange.Overlap(current.Range, old.Range))
						{
							if (!current.Remove)
							{
								var ecxInfo = new EcxInfo(
								    current.FileName,
								    old.Code,
								    old.Range,
								    old.DateTime,
								    old.Index,
								    0,
								    FileStatus.Sent,
								    false

								);

								result.Add(ecxInfo);
							}

							foundOld = true;

							break;
						}
					}

					if (DateRange.Overlap(current.Range, old.Range))
					{
						if (!current.Remove && !result.Contains(current))
						{
							result.Add(current);
						}

						foundOld = true;
						break;
					}
				}

				// Unmatched old entries are kept unless their name contains a .crsync\ folder,
				// compared case-insensitively.
				if (!foundOld && !old.FileName.ToLowerInvariant().Contains(".crsync\\"))
				{
					result.Add(old);
				}
			}

			foreach (var current in newInfo)
			{
				if (!current.Remove)
				{
					var foundCurrent = false;

					foreach (var old in result)
					{
						if (string.Equals(current.FileName, old.FileName, System.StringComparison.OrdinalIgnoreCase))
						{
							foundCurrent = true;
						}
					}

					if (!foundCurrent)
					{
						if (current.Index == -1)
						{
							// Unindexed new entries are numbered after maxIndex; for example,
							// maxIndex 5 gives 6 and then 7.
							var newMaxIndex = maxIndex+1;
							var ecxInfo     = new EcxInfo(
							    current.FileName,
							    current.Code,
							    current.Range,
							    current.DateTime,
							    newMaxIndex,
							    0,
							    FileStatus.Sent,
							    false
							);

							result.Add(ecxInfo);
							maxIndex = newMaxIndex;
						}
						else
						{
							result.Add(current);
						}
					}
				}
			}

			return result;
		}
	}
}
