namespace Quanotra.Brirelio3.Engine.Data
{
	/// <summary>
	/// Processing result, but Type reports Ignored, so callers that switch on Type cannot tell the
	/// two apart.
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
				return PlausibilityResultType.Ignored;
			}
		}
	}
}
