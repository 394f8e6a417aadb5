/*
 * Turns institution states into identifications, optionally wrapped as domain identifications;
 * both sequences are lazy and rerun the lookups on every enumeration.
 */
using Quanotra.Brirelio.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra
{
	public static class InstitutionStateExtensions
	{
		public static IEnumerable<DomainIdentification> CreateDomainIdentifications(
			this IEnumerable<IInstitutionState> source,
			Institutions institutions)
		{
			return source
				.CreateIdentifications(institutions)
				.Select(x => new DomainIdentification(x));
		}

		public static IEnumerable<IInstitutionIdentification> CreateIdentifications(
			this IEnumerable<IInstitutionState> source,
			Institutions institutions)
		{
			// States without success are skipped, since CreateIdentification would throw for them;
			// null results, such as before 4.0.3, are dropped.
			foreach (var state in source.Where(x => x.Success != null))
			{
				var identification = state.CreateIdentification(institutions);

				if (identification != null)
				{
					yield return identification;
				}
			}
		}
	}
}
