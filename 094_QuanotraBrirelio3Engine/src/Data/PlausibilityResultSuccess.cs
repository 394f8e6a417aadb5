/*
 * Plausibility outcome with Type fixed to Success for one end receiver, carrying the login for
 * data release, the response code and notifications.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class PlausibilityResultSuccess : PlausibilityResult
	{
		public PlausibilityResultSuccess(
			EndReceiver endReceiver, LoginData dataReleaseLogin, ResponseCode successCode, Notifications notifications)
			: base(endReceiver)
		{
			// All three values are stored unchecked. The login's GetFullUri puts the key and
			// password into the query string.
			this.dataReleaseLogin = dataReleaseLogin;
			this.successCode = successCode;
			this.notifications = notifications;
		}

		public override PlausibilityResultType Type
		{
			get
			{
				return PlausibilityResultType.Success;
			}
		}

		public LoginData DataReleaseLogin
		{
			get
			{
				return this.dataReleaseLogin;
			}
		}

		public ResponseCode SuccessCode
		{
			get
			{
				return this.successCode;
			}
		}

		public Notifications Notifications
		{
			get
			{
				return this.notifications;
			}
		}

		private readonly LoginData dataReleaseLogin;
		private readonly ResponseCode successCode;
		private readonly Notifications notifications;
	}
}
