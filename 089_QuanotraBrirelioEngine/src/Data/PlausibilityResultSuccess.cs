/*
 * Result for a receiver whose plausibility check succeeded. It holds the data-release login, the
 * success code and the notifications group, and Type always reports Success.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class PlausibilityResultSuccess : PlausibilityResult
	{
		/// <summary>
		/// The success code passed in comes from the same notifications group that is passed in
		/// alongside it.
		/// </summary>
		public PlausibilityResultSuccess(EndReceiver endReceiver, LoginData dataReleaseLogin, Sb.SuccessCode successCode, Sb.INotificationsGroup notifications)
			: base(endReceiver)
		{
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

		public Sb.SuccessCode SuccessCode
		{
			get
			{
				return this.successCode;
			}
		}

		public Sb.INotificationsGroup Notifications
		{
			get
			{
				return this.notifications;
			}
		}

		private readonly LoginData dataReleaseLogin;
		private readonly Sb.SuccessCode successCode;
		private readonly Sb.INotificationsGroup notifications;
	}
}
