/*
 * Converts between the one-letter codes F and M and the Sex enum in both directions. Matching is
 * exact and case sensitive. Any other text, null included, throws FormatException. A Sex value
 * other than F or M throws NotImplementedException.
 */
using System;
using Quanotra.Brirelio.Engine.Data;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine
{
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

				default:
					// For null input the message ends after the colon, since concatenating null
					// adds nothing.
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
