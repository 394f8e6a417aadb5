/*
 * Maps each schema date segment in a brirelio namespace URI to its BrirelioVersion and back, so
 * the two dictionaries must stay exact inverses whenever a version is added.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio
{
	public static class BrirelioUri
	{
		public static readonly Dictionary<string, BrirelioVersion> ToVersion = new Dictionary<string, BrirelioVersion>()
			{
				{"20051002", BrirelioVersion.V2},
				{"20090803", BrirelioVersion.V3},
				{"20130514", BrirelioVersion.V4}
			};

		public static readonly Dictionary<BrirelioVersion, string> FromVersion = new Dictionary<BrirelioVersion, string> ()
			{
				{BrirelioVersion.V2, "20051002"},
				{BrirelioVersion.V3, "20090803"},
				{BrirelioVersion.V4, "20130514"}
			};
	}
}
