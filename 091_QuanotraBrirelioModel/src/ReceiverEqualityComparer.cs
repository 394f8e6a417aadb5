/*
 * Compares receivers only by their ReceiverId. Default and Strict forward to the
 * ReceiverIdEqualityComparer instance of the same name.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public class ReceiverEqualityComparer : IEqualityComparer<IReceiver>
	{
		public bool Equals(IReceiver x, IReceiver y)
		{
			// Both receivers must be non-null, because ReceiverId is read from each. Receivers of
			// different classes are equal whenever their ids match.
			return ((IEqualityComparer<ReceiverId>) ReceiverIdEqualityComparer.Default).Equals(x.ReceiverId, y.ReceiverId);
		}

		public int GetHashCode(IReceiver obj)
		{
			return ((IEqualityComparer<ReceiverId>) ReceiverIdEqualityComparer.Default).GetHashCode(obj.ReceiverId);
		}

		public static readonly IEqualityComparer<IReceiver> Default = new ReceiverEqualityComparer();

		public class StrictComparer : IEqualityComparer<IReceiver>
		{
			public bool Equals(IReceiver x, IReceiver y)
			{
				return ((IEqualityComparer<ReceiverId>) ReceiverIdEqualityComparer.Strict).Equals(x.ReceiverId, y.ReceiverId);
			}

			public int GetHashCode(IReceiver obj)
			{
				return ((IEqualityComparer<ReceiverId>) ReceiverIdEqualityComparer.Strict).GetHashCode(obj.ReceiverId);
			}
		}

		public static readonly IEqualityComparer<IReceiver> Strict = new StrictComparer();
	}
}
