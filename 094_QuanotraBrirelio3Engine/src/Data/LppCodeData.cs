/*
 * Pairs an LPP code string with its mutation object; both are stored as given, without checks.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public class LppCodeData
	{
		public LppCodeData(string code, LppCodeMutation mutation)
		{
			this.code = code;
			this.mutation = mutation;
		}

		public string Code
		{
			get
			{
				return this.code;
			}
		}

		public LppCodeMutation Mutation
		{
			get
			{
				return this.mutation;
			}
		}

		private readonly string code;
		private readonly LppCodeMutation mutation;
	}
}
