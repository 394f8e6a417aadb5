/*
 * States of a salary result; Processing, listed first, is the default value.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;

namespace Quanotra.Brirelio.Engine.Data
{
    public enum SalaryResultType
	{
		Processing,
		Error,
		Success,
		DataReleaseMissing,

	}

}
