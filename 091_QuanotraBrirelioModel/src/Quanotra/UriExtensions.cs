using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra
{
	public static class UriExtensions
	{
		/// <summary>
		/// Appends the parameters, escaped, to the query string the URI already has.
		/// </summary>
		public static Uri AppendParametersToQueryString(this Uri source, IDictionary<string, string> parameters)
		{
			var query = string.Join ("&", parameters.Select (p => Uri.EscapeDataString (p.Key) + "=" + Uri.EscapeDataString (p.Value ?? string.Empty)));
			var builder = new UriBuilder (source);
			builder.Query = string.IsNullOrEmpty (builder.Query) ? query : builder.Query.Substring (1) + "&" + query;
			return builder.Uri;
		}
	}
}
