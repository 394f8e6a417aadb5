using System.Text.Json.Serialization;
using Quanotra.Bacchus.Serialization;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Identifies the source (e.g. a bank transaction) an accounting entry was made from.
	/// </summary>
	[JsonConverter(typeof(CorrelationIdTextConverter))]
	public readonly record struct CorrelationId(string Value)
	{
		public bool IsEmpty()
		{
			return string.IsNullOrEmpty(this.Value);
		}

		public override string ToString()
		{
			return this.Value ?? "";
		}
	}
}
