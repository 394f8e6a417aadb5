/*
 * Plausibility outcome with Type fixed to Error; its Error carries the message, detail, optional
 * fault code and notifications for that receiver.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class PlausibilityResultError : PlausibilityResult
	{
		public PlausibilityResultError(EndReceiver endReceiver, Error error)
			: base(endReceiver)
		{
			this.error = error;
		}

		public override PlausibilityResultType Type
		{
			get
			{
				return PlausibilityResultType.Error;
			}
		}

		public Error Error
		{
			get
			{
				return this.error;
			}
		}

		private readonly Error error;
	}
}
