/*
 * Immutable set of seven integer counters that describe the contributions in a successful salary
 * result. The constructor copies each argument into its field, and the getters return them
 * unchanged.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class SalaryResultSuccessContributionTotals
	{
		/// <summary>
		/// All seven parameters are ints in a fixed order, so swapping two arguments compiles
		/// silently. There is no sign or range check, so negative counts are kept as given, and
		/// nothing checks that the counters add up to any total.
		/// </summary>
		public SalaryResultSuccessContributionTotals(
			int nbAutomaticMutationPossibleFrom, int nbAutomaticMutationProcessedFrom, int nbIdentical,
			int nbManualMutationRequired, int nbMappedFrom, int nbMissing, int nbUnknown)
		{
			this.nbAutomaticMutationPossibleFrom = nbAutomaticMutationPossibleFrom;
			this.nbAutomaticMutationProcessedFrom = nbAutomaticMutationProcessedFrom;
			this.nbIdentical = nbIdentical;
			this.nbManualMutationRequired = nbManualMutationRequired;
			this.nbMappedFrom = nbMappedFrom;
			this.nbMissing = nbMissing;
			this.nbUnknown = nbUnknown;
		}

		public int NbAutomaticMutationPossibleFrom
		{
			get
			{
				return this.nbAutomaticMutationPossibleFrom;
			}
		}

		public int NbAutomaticMutationProcessedFrom
		{
			get
			{
				return this.nbAutomaticMutationProcessedFrom;
			}
		}

		public int NbIdentical
		{
			get
			{
				return this.nbIdentical;
			}
		}

		public int NbManualMutationRequired
		{
			get
			{
				return this.nbManualMutationRequired;
			}
		}

		public int NbMappedFrom
		{
			get
			{
				return this.nbMappedFrom;
			}
		}

		public int NbMissing
		{
			get
			{
				return this.nbMissing;
			}
		}

		public int NbUnknown
		{
			get
			{
				return this.nbUnknown;
			}
		}

		private readonly int nbAutomaticMutationPossibleFrom;
		private readonly int nbAutomaticMutationProcessedFrom;
		private readonly int nbIdentical;
		private readonly int nbManualMutationRequired;
		private readonly int nbMappedFrom;
		private readonly int nbMissing;
		private readonly int nbUnknown;
	}
}
