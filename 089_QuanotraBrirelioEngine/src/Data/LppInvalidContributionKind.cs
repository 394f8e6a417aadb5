/*
 * Gives why an LPP contribution is invalid: unknown code, missing code, or none.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;

namespace Quanotra.Brirelio.Engine.Data
{
    public enum LppInvalidContributionKind
	{
		LppCodeUnknown,
		LppCodeMissing,
		NoContributionsAvailable,
	}
}
