/*
 * Civil states with explicit values, so the numbers stay fixed if members are reordered; Unknown
 * is zero and so is the default.
 */
using System;
using Quanotra.Brirelio;


namespace Quanotra.Brirelio.Engine.Model
{
	#region CivilStatus enumerations
		
	public enum CivilStatus
	{
		Unknown = 0,
		
		Single = 1,
		Married = 2,
		Widowed = 3,
		Divorced = 4,
		Separated = 5,
		
		RegisteredPartnership = 6,
		
		PartnershipDissolvedByLaw = 7,
		PartnershipDissolvedByDeath = 8,
		PartnershipDissolvedByDeclarationOfLost = 9,
	}
	
	#endregion
	
}
