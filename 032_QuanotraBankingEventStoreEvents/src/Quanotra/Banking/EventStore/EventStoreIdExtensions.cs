/*
 * Helpers for event ids written as "<commitNo>-<evtNo>". They build ids, check and split them,
 * compare them numerically, and pick the earliest id shared by the event store and several
 * databases. Comparison goes through DecomposeEvtId, so a malformed id such as "12" or "a-3" makes
 * CompareToEventId and the methods built on it throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.EventStore
{
	public static class EventStoreIdExtensions
	{
		public static bool IsEvtIdValid(this string evtId)
		{
			try
			{
				// An id is valid only with exactly two dash-separated parts, each an invariant
				// int. "12-3" passes; "12" fails on the part count; "12-x" and "-3" fail because
				// parsing throws; and a null id fails through the catch.
				if (evtId.Split("-").Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToList().Count() != 2)
				{
					// checkpoint and event number are required
					return false;
				}

				return true;
			}
			catch (Exception)
			{
				// checkpoint or event number is not a number
				return false;
			}
		}

		public static string ComputeEvtId(this int commitNo, int evtNo)
		{
			return ComputeEvtId((long)commitNo, evtNo);
		}

		public static string ComputeEvtId(this long commitNo, int evtNo)
		{
			// Invariant culture keeps the digits free of culture formatting, so commit 12 with
			// event 3 gives "12-3".
			return $"{commitNo.ToString(CultureInfo.InvariantCulture)}-{evtNo.ToString(CultureInfo.InvariantCulture)}";
		}

		public static (long commitNo, int evtNo) DecomposeEvtId(this string evtId)
		{
			if (string.IsNullOrWhiteSpace(evtId) || !evtId.Contains('-'))
			{
				throw new ArgumentException("EvtId must have format <commitNo>-<eventNo>");
			}

			try
			{
				// Each part is parsed as an int, so a commit number beyond int range throws the
				// ArgumentException below, even though the result holds a long.
				var split = evtId.Split("-").Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToList();

				return (commitNo: split.First(), eventNo: split.Last());
			}
			catch (Exception)
			{
				throw new ArgumentException("EvtId components (commitNo and eventNo) must be integers");
			}
		}

		public static string ComputeMinimalCommonEventId(this string lastEventStoreEvtId, IEnumerable<string> databasesEvtIds)
		{
			if (string.IsNullOrWhiteSpace(lastEventStoreEvtId) || databasesEvtIds.Where(evtId => string.IsNullOrWhiteSpace(evtId)).Any())
			{
				return null;
			}

			// Any database id ahead of the store makes the result null; for example, "11-0"
			// against store "10-2".
			if (databasesEvtIds.Where(evtId => lastEventStoreEvtId.CompareToEventId(evtId) < 0).Any())
			{
				// The eventStore is before the database
				return null;
			}

			var evtIds = databasesEvtIds.Concat(new List<string> { lastEventStoreEvtId });

			// The order is numeric, not string order: store "10-2" with databases "9-5" and "10-0"
			// yields "9-5". With no database ids, the store id itself is returned.
			return evtIds.OrderBy(evtId => evtId, new EvtIdSorter()).First();
		}

		public static int CompareToEventId(this string baseEvtId, string evtIdToCompare)
		{
			var baseEvtIdComponents = baseEvtId.DecomposeEvtId();
			var evtIdToCompareComponents = evtIdToCompare.DecomposeEvtId();

			// The commit number decides first and the event number only breaks ties, so "9-5"
			// comes before "10-0" even though it sorts after it as text.
			if (baseEvtIdComponents.commitNo > evtIdToCompareComponents.commitNo)
			{
				return 1;
			}

			if (baseEvtIdComponents.commitNo < evtIdToCompareComponents.commitNo)
			{
				return -1;
			}

			if (baseEvtIdComponents.evtNo > evtIdToCompareComponents.evtNo)
			{
				return 1;
			}

			if (baseEvtIdComponents.evtNo < evtIdToCompareComponents.evtNo)
			{
				return -1;
			}

			return 0;
		}

		public static long ComputeCommitDifferenceFromEventId(this string baseEvtId, string evtIdToCompare)
		{
			if (baseEvtId.CompareToEventId(evtIdToCompare) == 0)
			{
				return 0;
			}

			var baseEvtIdComponents = baseEvtId.DecomposeEvtId();
			var evtIdToCompareComponents = evtIdToCompare.DecomposeEvtId();

			// Only commit numbers count: "10-2" against "7-9" gives 3, "10-2" against "10-0" gives
			// 0, and an earlier base gives a negative value.
			var difference = baseEvtIdComponents.commitNo - evtIdToCompareComponents.commitNo;

			return difference;
		}
	}
}
