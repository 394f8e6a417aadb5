/*
 * End receiver with no state of its own: Type is fixed, and equality only adds a type check to the
 * base comparison.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class EndReceiverSwissFederalStatisticalOffice : EndReceiver
	{
		public EndReceiverSwissFederalStatisticalOffice()
		{
		}

		public override EndReceiverType Type
		{
			get
			{
				return EndReceiverType.SwissFederalStatisticalOffice;
			}
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) &&
			       obj is EndReceiverSwissFederalStatisticalOffice;
		}

		/// <summary>
		/// A constant hash keeps equal instances hashing alike, because the class has no fields to
		/// mix in.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}
	}
}
