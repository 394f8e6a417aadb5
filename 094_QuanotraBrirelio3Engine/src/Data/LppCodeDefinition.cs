/*
 * Immutable pair of a code and its description, the kind of entry listed in LppCodeDescriptions of
 * a successful salary result.
 */
namespace Quanotra.Brirelio3.Engine.Data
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

		private readonly string code;
		private readonly string description;
	}
}
