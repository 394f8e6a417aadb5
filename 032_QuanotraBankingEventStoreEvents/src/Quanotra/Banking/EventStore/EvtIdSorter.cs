/*
 * Comparer that orders event id strings numerically through CompareToEventId;
 * ComputeMinimalCommonEventId sorts with it.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore
{
	internal class EvtIdSorter : IComparer<string>
	{
		public int Compare(string evtId1, string evtId2)
		{
			return evtId1.CompareToEventId(evtId2);
		}
	}
}
