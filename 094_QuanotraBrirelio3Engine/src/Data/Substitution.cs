/*
 * Immutable pair of a request id and a response id, passed with an upload request and stored
 * without checks.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class Substitution
	{
		public Substitution(string requestId, string responseId)
		{
			this.requestId = requestId;
			this.responseId = responseId;
		}

		public string RequestId
		{
			get
			{
				return this.requestId;
			}
		}

		public string ResponseId
		{
			get
			{
				return this.responseId;
			}
		}

		private readonly string requestId;
		private readonly string responseId;
	}
}
