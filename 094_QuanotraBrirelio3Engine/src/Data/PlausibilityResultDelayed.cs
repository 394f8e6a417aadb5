/*
 * Plausibility outcome with Type fixed to Delayed, keeping the end receiver and the free-text
 * information given by the caller.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class PlausibilityResultDelayed : PlausibilityResult
	{
		public PlausibilityResultDelayed(EndReceiver endReceiver, string information)
			: base(endReceiver)
		{
			this.information = information;
		}

		public override PlausibilityResultType Type
		{
			get
			{
				return PlausibilityResultType.Delayed;
			}
		}

		public string Information
		{
			get
			{
				return this.information;
			}
		}

		private readonly string information;
	}
}
