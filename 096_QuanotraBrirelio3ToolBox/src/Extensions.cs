using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Quanotra.Brirelio3.ToolBox
{
	public static class Extensions
	{
		public static void Save(this XmlDocument document, FileInfo file)
		{
			document.Save(file.FullName);
		}

		/// <summary>
		/// Rounds to cents and gives the value exactly two decimals, so 5 becomes 5.00.
		/// </summary>
		public static decimal Ensure2Decimals(this decimal value)
		{
			return decimal.Round(value, 2, MidpointRounding.AwayFromZero) + 0.00m;
		}

		public static Uri AppendParametersToQueryString(this Uri uri, IDictionary<string, string> parameters)
		{
			var builder = new UriBuilder(uri);
			var added = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
			var query = builder.Query.TrimStart('?');
			builder.Query = query.Length == 0 ? added : query + "&" + added;
			return builder.Uri;
		}
	}
}
