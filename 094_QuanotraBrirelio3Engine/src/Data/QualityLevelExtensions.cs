/*
 * Parses quality level text into the QualityLevel enum by exact, case-sensitive match; unknown
 * text or null throws NotImplementedException instead of returning a default.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;

	public static class QualityLevelExtensions
	{
		public static QualityLevel ToQualityLevel(this string text)
		{
			switch (text)
			{
				case "Acceptance":
					return QualityLevel.Acceptance;
				case "Plausibility":
					return QualityLevel.Plausibility;
				case "Validity":
					return QualityLevel.Validity;
				default:
					throw new NotImplementedException("Invalid quality level: " + text);
			}
		}
	}
}
