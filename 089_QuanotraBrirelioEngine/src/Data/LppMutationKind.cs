using Quanotra;
using Quanotra.Brirelio.Engine.Data;

namespace Quanotra.Brirelio.Engine.Data
{
    public enum LppMutationKind
	{
		/// <summary>
		/// LPP mutyation is based on a mapping
		/// </summary>
		MappingFrom,

		/// <summary>
		/// LPP mutation must be processed manually
		/// </summary>
		ManualMutationRequiredFrom,

		/// <summary>
		/// LPP mutation can be processed automatically as soon as the employee's AHV number is confirmed
		/// </summary>
		AutomaticMutationPossibleFrom,

		/// <summary>
		/// LPP mutation has been processed automatically.
		/// </summary>
		AutomaticMutationProcessedFrom,
	}
}
