/*
 * Plausibility outcome with Type fixed to Ignored, carrying only the end receiver and no further
 * data.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class PlausibilityResultIgnored : PlausibilityResult
	{
		public PlausibilityResultIgnored(EndReceiver endReceiver)
			: base(endReceiver)
		{
		}

		public override PlausibilityResultType Type
		{
			get
			{
				return PlausibilityResultType.Ignored;
			}
		}
	}
}
