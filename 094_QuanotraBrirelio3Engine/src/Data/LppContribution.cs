namespace Quanotra.Brirelio3.Engine.Data
{
	/// <summary>
	/// Base for per-code contributions: it stores the LPP code, and each subclass names its variant
	/// through Type.
	/// </summary>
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

		private readonly LppCodeData lppCode;
	}
}
