/*
 * Converts in both directions between the letters F and M and the Sex enum; parsing is
 * case-sensitive.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;

	public static class SexExtensions
	{
		public static Sex ToSex(this string text)
		{
			switch (text)
			{
				case "F":
					return Sex.F;
				case "M":
					return Sex.M;
				// Unknown text throws FormatException, while an unmapped enum value in ToText
				// throws NotImplementedException.
				default:
					throw new FormatException("Invalid sex: " + text);
			}
		}

		public static string ToText(this Sex sex)
		{
			switch (sex)
			{
				case Sex.F:
					return "F";
				case Sex.M:
					return "M";
				default:
					throw new NotImplementedException();
			}
		}
	}
}
