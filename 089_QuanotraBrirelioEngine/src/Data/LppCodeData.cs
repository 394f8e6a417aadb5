/*
 * Pairs an LPP code value with its mutation, both read from a model code diff. FromModel returns
 * null for a null diff instead of throwing, so callers must check the result.
 */
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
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


		public static LppCodeData FromModel(BvgLppAssuranceCategoryCodeDiff source)
		{
			if (source != null)
			{
				return new LppCodeData(source.Value, LppCodeMutation.FromModel(source));
			}

			return null;
		}


		private readonly string code;
		private readonly LppCodeMutation mutation;
	}
}
