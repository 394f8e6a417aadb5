/*
 * Lists the salary declaration attributes, each tagged through RTag with its XML attribute name;
 * XmlTag's extension methods resolve a member to that name for a given version.
 */
using Quanotra.ComponentModel;

namespace Quanotra.Brirelio
{
	public enum SdAttribute : int
	{
		[RTag("automaticMutationPossibleFrom")]
		AutomaticMutationPossibleFrom = 0,

		[RTag("automaticMutationProcessedFrom")]
		AutomaticMutationProcessedFrom = 1,

		[RTag("canton")]
		Canton = 2,

		[RTag("institutionID")]
		InstitutionId = 3,

		[RTag("institutionIDRef")]
		InstitutionIdRef = 4,

		[RTag("mappingFrom")]
		MappingFrom = 5,

		[RTag("manualMutationRequiredFrom")]
		ManualMutationRequiredFrom = 6,

		[RTag("schemaVersion")]
		SchemaVersion = 7,
	}
}
