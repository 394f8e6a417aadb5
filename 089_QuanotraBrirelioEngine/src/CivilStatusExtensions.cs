/*
 * Converts civil status values between their camel-case text form and the Data.CivilStatus enum,
 * with one extension method for each direction. Both switch statements hold the same ten pairs, so
 * ToText(ToCivilStatus(s)) gives back s for each of those strings. A new enum member needs a case
 * in both methods.
 */
using System;

namespace Quanotra.Brirelio.Engine
{
	public static class CivilStatusExtensions
	{
		
		/// <summary>
		/// Matching is exact and case-sensitive, so "Married" or " married" falls to the default
		/// and throws. A null string matches no case and also throws.
		/// </summary>
		public static Data.CivilStatus ToCivilStatus(this string text)
		{
			switch (text)
			{
				case "divorced":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.Divorced;
				case "married":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.Married;
				case "partnershipDissolvedByDeath":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.PartnershipDissolvedByDeath;
				case "partnershipDissolvedByDeclarationOfLost":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.PartnershipDissolvedByDeclarationOfLost;
				case "partnershipDissolvedByLaw":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.PartnershipDissolvedByLaw;
				case "registeredPartnership":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.RegisteredPartnership;
				case "separated":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.Separated;
				case "single":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.Single;
				case "unknown":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.Unknown;
				case "widowed":
					return Quanotra.Brirelio.Engine.Data.CivilStatus.Widowed;
				// The exception message includes the rejected text, so callers can see the
				// offending value.
				default:
					throw new System.FormatException("Invalid civil status: " + text);
			}
		}

		
		/// <summary>
		/// Gives the same camel-case spelling that ToCivilStatus accepts.
		/// </summary>
		public static String ToText(this Data.CivilStatus civilStatus)
		{
			switch (civilStatus)
			{
				case Quanotra.Brirelio.Engine.Data.CivilStatus.Divorced:
					return "divorced";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.Married:
					return "married";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.PartnershipDissolvedByDeath:
					return "partnershipDissolvedByDeath";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.PartnershipDissolvedByDeclarationOfLost:
					return "partnershipDissolvedByDeclarationOfLost";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.PartnershipDissolvedByLaw:
					return "partnershipDissolvedByLaw";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.RegisteredPartnership:
					return "registeredPartnership";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.Separated:
					return "separated";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.Single:
					return "single";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.Unknown:
					return "unknown";
				case Quanotra.Brirelio.Engine.Data.CivilStatus.Widowed:
					return "widowed";
				// Any value outside the ten named members, such as an integer cast to the enum,
				// ends here with NotImplementedException rather than FormatException.
				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
