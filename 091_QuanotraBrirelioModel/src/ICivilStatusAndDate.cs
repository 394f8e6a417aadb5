/*
 * Pairs a civil status with an optional date it holds from.
 */
using System;

namespace Quanotra.Brirelio.Model
{
	public interface ICivilStatusAndDate : ISdModel
	{
		CivilStatus Status
		{
			get;
		}

		DateTime? ValidAsOf
		{
			get;
		}
	}
}
