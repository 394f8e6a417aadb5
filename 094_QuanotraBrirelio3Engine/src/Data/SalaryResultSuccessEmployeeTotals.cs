/*
 * Immutable set of six integer counters for employees in a successful salary result. Identified,
 * missing and unknown persons each have a count and a WithDetails counterpart.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class SalaryResultSuccessEmployeeTotals
	{
		/// <summary>
		/// Arguments are stored without checks, so a negative value, or a WithDetails count above
		/// its base count, is kept as given. All six share one type, so the argument order must
		/// match.
		/// </summary>
		public SalaryResultSuccessEmployeeTotals(
			int nbIdentified, int nbIdentifiedWithDetails, int nbMissing, int nbMissingWithDetails, int nbUnknown,
			int nbUnknownWithDetails)
		{
			this.nbIdentified = nbIdentified;
			this.nbIdentifiedWithDetails = nbIdentifiedWithDetails;
			this.nbMissing = nbMissing;
			this.nbMissingWithDetails = nbMissingWithDetails;
			this.nbUnknown = nbUnknown;
			this.nbUnknownWithDetails = nbUnknownWithDetails;
		}

		public int NbIdentified
		{
			get
			{
				return this.nbIdentified;
			}
		}

		public int NbIdentifiedWithDetails
		{
			get
			{
				return this.nbIdentifiedWithDetails;
			}
		}

		public int NbMissing
		{
			get
			{
				return this.nbMissing;
			}
		}

		public int NbMissingWithDetails
		{
			get
			{
				return this.nbMissingWithDetails;
			}
		}

		public int NbUnknown
		{
			get
			{
				return this.nbUnknown;
			}
		}

		public int NbUnknownWithDetails
		{
			get
			{
				return this.nbUnknownWithDetails;
			}
		}

		private readonly int nbIdentified;
		private readonly int nbIdentifiedWithDetails;
		private readonly int nbMissing;
		private readonly int nbMissingWithDetails;
		private readonly int nbUnknown;
		private readonly int nbUnknownWithDetails;
	}
}
