/*
 * Contribution variant with Type fixed to Invalid; it carries the code and a kind of invalidity,
 * and no amounts.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class LppInvalidContribution : LppContribution
	{
		public LppInvalidContribution(LppCodeData lppCode, LppInvalidContributionKind kind)
			: base(lppCode)
		{
			this.kind = kind;
		}

		public override LppContributionType Type
		{
			get
			{
				return LppContributionType.Invalid;
			}
		}

		public LppInvalidContributionKind Kind
		{
			get
			{
				return this.kind;
			}
		}

		private readonly LppInvalidContributionKind kind;
	}
}
