/*
 * Treats receivers as equal when their ReceiverIds are equal, delegating both equality and hashing
 * to ReceiverIdEqualityComparer so the two stay consistent.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	public class ReceiverEqualityComparer : IEqualityComparer<IReceiver>
	{
		/// <summary>
		/// Neither argument may be null, since ReceiverId is read from both.
		/// </summary>
		public bool Equals(IReceiver x, IReceiver y)
		{
			return ReceiverIdEqualityComparer.Default.Equals (x.ReceiverId, y.ReceiverId);
		}

		public int GetHashCode(IReceiver obj)
		{
			return ReceiverIdEqualityComparer.Default.GetHashCode (obj.ReceiverId);
		}


		public static readonly IEqualityComparer<IReceiver> Default = new ReceiverEqualityComparer ();
		/// <summary>
		/// Same approach, but ReceiverIdEqualityComparer.Strict decides both equality and hash.
		/// </summary>
		public static readonly IEqualityComparer<IReceiver> Strict = new StrictComparer ();

		public class StrictComparer : IEqualityComparer<IReceiver>
		{
			public bool Equals(IReceiver x, IReceiver y)
			{
				return ReceiverIdEqualityComparer.Strict.Equals (x.ReceiverId, y.ReceiverId);
			}

			public int GetHashCode(IReceiver obj)
			{
				return ReceiverIdEqualityComparer.Strict.GetHashCode (obj.ReceiverId);
			}
		}
	}
}
