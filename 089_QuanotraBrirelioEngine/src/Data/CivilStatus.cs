/*
 * Lists the civil statuses of a person, with Unknown pinned to 0 so a default value means unknown.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;
using System;

namespace Quanotra.Brirelio.Engine.Data
{
	public enum CivilStatus
	{
		Unknown			= 0,
		Single,
		Married,
		Widowed,
		Divorced,
		Separated,
		RegisteredPartnership,
		PartnershipDissolvedByLaw,
		PartnershipDissolvedByDeath,
		PartnershipDissolvedByDeclarationOfLost,
		
	}
}
