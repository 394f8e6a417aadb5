/*
 * Converts in both directions between camelCase text and the ten CivilStatus values. The two
 * switches are exact inverses, so ToText followed by ToCivilStatus returns the original value.
 */
using System;

namespace Quanotra.Brirelio3.Engine.Data
{
	public static class CivilStatusExtensions
	{
		public static CivilStatus ToCivilStatus(this String text)
		{
			switch (text)
			{
				case "divorced":
					return CivilStatus.Divorced;
				case "married":
					return CivilStatus.Married;
				case "partnershipDissolvedByDeath":
					return CivilStatus.PartnershipDissolvedByDeath;
				case "partnershipDissolvedByDeclarationOfLost":
					return CivilStatus.PartnershipDissolvedByDeclarationOfLost;
				case "partnershipDissolvedByLaw":
					return CivilStatus.PartnershipDissolvedByLaw;
				case "registeredPartnership":
					return CivilStatus.RegisteredPartnership;
				case "separated":
					return CivilStatus.Separated;
				case "single":
					return CivilStatus.Single;
				case "unknown":
					return CivilStatus.Unknown;
				case "widowed":
					return CivilStatus.Widowed;
				default:
					// Unknown or differently cased text, and null, throw a FormatException that
					// names the text.
					throw new FormatException("Invalid civil status: " + text);
			}
		}

		public static String ToText(this CivilStatus civilStatus)
		{
			switch (civilStatus)
			{
				case CivilStatus.Divorced:
					return "divorced";
				case CivilStatus.Married:
					return "married";
				case CivilStatus.PartnershipDissolvedByDeath:
					return "partnershipDissolvedByDeath";
				case CivilStatus.PartnershipDissolvedByDeclarationOfLost:
					return "partnershipDissolvedByDeclarationOfLost";
				case CivilStatus.PartnershipDissolvedByLaw:
					return "partnershipDissolvedByLaw";
				case CivilStatus.RegisteredPartnership:
					return "registeredPartnership";
				case CivilStatus.Separated:
					return "separated";
				case CivilStatus.Single:
					return "single";
				case CivilStatus.Unknown:
					return "unknown";
				case CivilStatus.Widowed:
					return "widowed";
				default:
					// Reached only for an enum value outside the ten named cases, such as a cast
					// integer.
					throw new NotImplementedException();
			}
		}
	}
}
