/*
 * Turns the model's LPP contribution entries into engine contribution objects, each either valid
 * or invalid. The public FromModel passes every entry through a private overload. That overload
 * builds a valid contribution when the entry has a Valid part and an invalid one when it has an
 * Invalid part. Entries with neither part become null and are filtered out. The result is a lazy
 * sequence, so conversion and any exception happen only when it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public abstract class LppContribution
	{
		public LppContribution(LppCodeData lppCode)
		{
			this.lppCode = lppCode;
		}

		public LppCodeData LppCode
		{
			get
			{
				return this.lppCode;
			}
		}

		public abstract LppContributionType Type { get; }


		public static IEnumerable<LppContribution> FromModel(Sb.BvgLppContributions source)
		{
			// Nothing runs here; each enumeration repeats the mapping and builds new contribution
			// objects.
			return source.
				Select(x => LppContribution.FromModel(x)).
				Where(x => x != null);
		}

		private static LppContribution FromModel(Sb.BvgLppContribution source)
		{
			// Valid is checked first, so an entry carrying both parts yields a valid contribution.
			if (source.Valid != null)
			{
				return LppContribution.FromModel(source.Valid);
			}
			else if (source.Invalid != null)
			{
				return LppContribution.FromModel(source.Invalid);
			}
			else
			{
				return null;
			}
		}

		private static LppContribution FromModel(Sb.BvgLppContribution.ValidType source)
		{
			return new LppValidContribution
			(
				LppCodeData.FromModel(source.BvgLppCode),
				source.EmployeeContribution,
				source.EmployerContribution,
				source.ThirdPartyContribution,
				source.ValidAsOf
			);
		}

		private static LppContribution FromModel(Sb.BvgLppContribution.InvalidType source)
		{
			return new LppInvalidContribution
			(
				LppCodeData.FromModel(source.BvgLppCode),
				LppContribution.ToKind(source)
			);
		}

		private static LppInvalidContributionKind ToKind(Sb.BvgLppContribution.InvalidType source)
		{
			// The first flag that is set wins: Unknown, then Missing, then
			// NoContributionsAvailable.
			if (source.Unknown)
			{
				return LppInvalidContributionKind.LppCodeUnknown;
			}
			else if (source.Missing)
			{
				return LppInvalidContributionKind.LppCodeMissing;
			}
			else if (source.NoContributionsAvailable)
			{
				return LppInvalidContributionKind.NoContributionsAvailable;
			}
			else
			{
				// An invalid part with no flag set throws only when the lazy sequence is
				// enumerated.
				throw new InvalidOperationException();
			}
		}

		private readonly LppCodeData lppCode;
	}
}
