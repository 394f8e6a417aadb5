/*
 * Result for a receiver whose plausibility check failed. It keeps the converted error for that
 * receiver, and Type always reports Error.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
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
