/*
 * Result for a receiver whose status was ignored. It carries only the end receiver, and Type
 * reports Ignored.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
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
