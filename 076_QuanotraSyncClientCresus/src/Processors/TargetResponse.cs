/*
 * Wraps the shared state returned by a target sync; its constructor sets only Shared.
 */
using System.Collections.Generic;

using Quanotra.Mandate.Model.Structure;

namespace Quanotra.Sync.Client.Cresus.Processors
{
	public class TargetResponse : IProcessorResponse
	{
		public TargetResponse(SharedInfo shared)
		{
			this.Shared = shared;
		}

		public SharedInfo Shared { get; }
		public Dictionary<string, string> Items { get; }
	}
}
