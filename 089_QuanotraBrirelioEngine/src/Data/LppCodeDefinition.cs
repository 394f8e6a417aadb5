/*
 * Code and description pair for one LPP code. FromModel maps the model descriptions lazily with
 * Select.
 */
using System.Collections.Generic;
using System.Linq;

using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class LppCodeDefinition
	{
		public LppCodeDefinition(string code, string description)
		{
			this.code = code;
			this.description = description;
		}
		
		public string Code
		{
			get
			{
				return this.code;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
		}



		public static IEnumerable<LppCodeDefinition> FromModel(BvgLppCodeDescriptions source)
		{
			// Nothing is read until the result is enumerated, and each enumeration builds new
			// LppCodeDefinition objects. Call ToList to get a fixed set.
			return source.Select(x => FromModel(x));
		}

		private static LppCodeDefinition FromModel (BvgLppCodeDescription source)
		{
			return new LppCodeDefinition(source.BvgLppCode, source.Description);
		}
		
		private readonly string code;
		private readonly string description;

	}
	
}
