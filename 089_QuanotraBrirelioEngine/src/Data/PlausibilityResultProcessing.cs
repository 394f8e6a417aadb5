/*
 * Result for a receiver whose check is still running. It carries only the end receiver, and Type
 * reports Processing.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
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
