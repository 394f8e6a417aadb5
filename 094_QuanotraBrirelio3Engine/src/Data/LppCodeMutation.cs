/*
 * Immutable pair of a code string and a mutation kind, held by LppCodeData as its Mutation.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class LppCodeMutation
	{
		public LppCodeMutation(string code, LppMutationKind kind)
		{
			this.code = code;
			this.kind = kind;
		}

		public string Code
		{
			get
			{
				return this.code;
			}
		}

		public LppMutationKind Kind
		{
			get
			{
				return this.kind;
			}
		}

		private readonly string code;
		private readonly LppMutationKind kind;
	}
}
