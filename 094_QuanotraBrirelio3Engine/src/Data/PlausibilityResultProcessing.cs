namespace Quanotra.Brirelio3.Engine.Data
{
	/// <summary>
	/// End receiver whose plausibility check is still in progress.
	/// </summary>
	public class PlausibilityResultProcessing : PlausibilityResult
	{
		public PlausibilityResultProcessing(EndReceiver endReceiver)
			: base(endReceiver)
		{
		}

		public override PlausibilityResultType Type
		{
			get
			{
				return PlausibilityResultType.Processing;
			}
		}
	}
}
