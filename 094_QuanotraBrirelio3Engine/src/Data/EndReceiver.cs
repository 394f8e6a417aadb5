/*
 * Compares end receivers by type. The cantonal tax administration receiver also compares its
 * optional canton.
 */
using System;

namespace Quanotra.Brirelio3.Engine.Data
{
	public abstract class EndReceiver
	{
		public EndReceiver()
		{
		}

		public abstract EndReceiverType Type { get; }
		/// <summary>
		/// Subclasses must supply a hash code consistent with their own Equals.
		/// </summary>
		public override abstract int GetHashCode();

		public override bool Equals(Object obj)
		{
			var iRecv = obj as EndReceiver;
			return iRecv != null && this.Type.Equals(iRecv.Type);
		}
	}

	public sealed class EndReceiverCantonalTaxAdministration : EndReceiver
	{
		public EndReceiverCantonalTaxAdministration(Canton? canton)
		{
			this.canton = canton;
		}

		public override EndReceiverType Type
		{
			get { return EndReceiverType.CantonalTaxAdministration; }
		}

		public Canton? Canton
		{
			get { return this.canton; }
		}

		public override bool Equals(Object obj)
		{
			var iRecv = obj as EndReceiverCantonalTaxAdministration;
			// Requires the same type through the base Equals first, then compares the nullable
			// cantons. Two null cantons are equal.
			if (base.Equals(obj) && (iRecv != null))
			{
				return (this.Canton == iRecv.Canton);
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			// A constant hash means every instance hashes alike, so any two equal instances always
			// share a hash.
			return 1;
		}

		private readonly Canton? canton;
	}
}
