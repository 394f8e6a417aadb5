/*
 * Result for a receiver whose plausibility check was postponed. It keeps the end-user information
 * text from the delayed status, and Type always reports Delayed.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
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
