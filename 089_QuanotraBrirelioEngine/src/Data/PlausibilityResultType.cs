/*
 * States of a plausibility result; Delayed, listed first, is the default value.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;

namespace Quanotra.Brirelio.Engine.Data
{
    public enum PlausibilityResultType
	{
		Delayed,
		Error,
		Ignored,
		Processing,
		Success,
	}

}
