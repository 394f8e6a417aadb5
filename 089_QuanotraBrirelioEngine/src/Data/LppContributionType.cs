/*
 * Marks an LPP contribution as Valid or Invalid; Valid is the default.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;

namespace Quanotra.Brirelio.Engine.Data
{
    public enum LppContributionType
	{
		Valid,
		Invalid,
	}

}
