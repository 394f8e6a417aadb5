using System.Text.Json.Serialization;
using Quanotra.Bacchus.Serialization;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Number of an account of the accounting plan.
	/// </summary>
	[JsonConverter(typeof(AccountIdTextConverter))]
	public readonly record struct AccountId(string Value)
	{
		public override string ToString()
		{
			return this.Value ?? "";
		}
	}
}
