/*
 * Lazily turns institution states into identifications. Only states with Success are tried, and
 * null identifications are dropped, such as those with no configured institution or pre-V4
 * non-BvgLpp states. Each remaining identification is wrapped as a DomainIdentification.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quanotra
{
	public static class InstitutionStateExtensions
	{
		public static IEnumerable<Quanotra.Brirelio.Model.DomainIdentification> CreateDomainIdentifications(this IEnumerable<Quanotra.Brirelio.Model.IInstitutionState> source, Quanotra.Brirelio.Model.Institutions institutions)
		{
			// Deferred: nothing is looked up until the result is enumerated, and enumerating again
			// repeats every lookup.
			return source.CreateIdentifications(institutions).Select(x => new Quanotra.Brirelio.Model.DomainIdentification(x));
		}

		public static IEnumerable<Quanotra.Brirelio.Model.IInstitutionIdentification> CreateIdentifications(this IEnumerable<Quanotra.Brirelio.Model.IInstitutionState> source, Quanotra.Brirelio.Model.Institutions institutions)
		{
			foreach (var state in source.Where(x => x.Success != null))
			{
				if (state.CreateIdentification(institutions) is Quanotra.Brirelio.Model.IInstitutionIdentification identification)
				{
					yield return identification;
				}
			}
		}
	}
}
