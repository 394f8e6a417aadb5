/*
 * A result still being processed, with an optional expected availability time.
 */
using System;

namespace Quanotra.Brirelio.Model
{
	public interface IResultProcessing : IResultStatus, IProcessing
	{
		DateTime? ExpectedAvailability
		{
			get;
		}
	}
}
